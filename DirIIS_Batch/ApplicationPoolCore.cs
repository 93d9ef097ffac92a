/*
 * Creates, deletes, lists and reconfigures IIS application pools through one
 * Microsoft.Web.Administration ServerManager that the caller supplies. Every method reads or edits
 * the ApplicationPools collection of that shared manager. None of them calls CommitChanges, so
 * edits stay in memory until the manager is committed. Results are strings where empty means
 * success and other text is a message, except the existence check, which returns a bool.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Security.Permissions;
using Microsoft.Web.Administration;
namespace IIS_DB
{
    public class ApplicationPoolCore
    {
        private ServerManager iisManager;

        /// <summary>
        /// Leaves iisManager null, so the POOL_ methods need an instance built with the other
        /// constructor.
        /// </summary>
        public ApplicationPoolCore() { }

        public ApplicationPoolCore(ServerManager iisManager)
        {
            this.iisManager = iisManager;
        }

        /// <summary>
        /// 创建应用程序池
        /// </summary>
        /// <param name="name">应用程序池名称</param>
        public string POOL_Create(string name, string NETVersion = null, bool enable32BitAppOnWin64 = true)
        {
            // The indexer returns null for an unknown name, which is how an existing pool is
            // detected without throwing.
            if (iisManager.ApplicationPools[name] == null)
            {
                ApplicationPool pool = iisManager.ApplicationPools.Add(name);
                // New pools always get Classic pipeline mode. A null NETVersion leaves the runtime
                // version at the server default.
                pool.ManagedPipelineMode = ManagedPipelineMode.Classic;
                pool.Enable32BitAppOnWin64 = enable32BitAppOnWin64;
                if (NETVersion != null)
                {
                    pool.ManagedRuntimeVersion = NETVersion;
                }
                return "";
            }
            return "已经存在";
        }
        /// <summary>
        /// 删除应用程序池
        /// </summary>
        /// <param name="strPoolName">应用程序池名称</param>
        public string POOL_Delete(string strPoolName)
        {
            // DefaultAppPool, matched case-insensitively, is never removed. That case returns the
            // same empty result as a real delete, and so does a name that does not exist.
            if (strPoolName.ToLower().Equals("defaultapppool"))
            {
                return string.Empty;
            }

            if (iisManager.ApplicationPools[strPoolName] != null)
            {
                iisManager.ApplicationPools.Remove(iisManager.ApplicationPools[strPoolName]);
            }

            return "";
        }
        /// <summary>
        /// 检查应用程序池是否存在
        /// </summary>
        /// <param name="strPoolName">应用程序池名称</param>
        public bool POOL_CheckAppPoolExists(string strPoolName)
        {

            return iisManager.ApplicationPools[strPoolName] != null;
        }
        /// <summary>
        /// 列出所有应用程序池名称
        /// </summary>
        public string POOL_ListAppPools()
        {
            StringBuilder strB = new StringBuilder ();
            // Names are joined with '|' and no trailing separator, e.g. "DefaultAppPool|site1".
            // With no pools the result is empty.
            for (int i = 0; i < iisManager.ApplicationPools.Count; i++)
            {
                if (strB.Length > 0)
                {
                    strB.Append("|");
                }
                strB.Append(iisManager.ApplicationPools[i].Name);
            }

            return strB.ToString();
        }
        //启用32bit
        public string POOL_Enable32bit(string strPoolName, bool bEnable32)
        {
            ApplicationPool _pool = iisManager.ApplicationPools[strPoolName.ToLower()];
            // A missing pool gives a non-empty message and changes nothing.
            if (_pool == null)
            {
                return "程序池不存在";
            }

            _pool.Enable32BitAppOnWin64 = bEnable32;
            return string.Empty;
        }
        /// <summary>
        /// 设置应用程序池参数
        /// </summary>
        /// <param name="strPoolName">应用程序池名称</param>
        /// <param name="strAspxVer">.net版本(1：v1.0；2、3：v2.0；4、5：v4.0)</param>
        /// <param name="isClassicMode">使用经典模式</param>
        /// <param name="bSet32Bit">启用32位应用程序</param>
        /// <returns></returns>
        public string POOL_Set(string strPoolName, string strAspxVer, bool isClassicMode, bool bSet32Bit)
        {
            ApplicationPool _pool = iisManager.ApplicationPools[strPoolName.ToLower()];
            if (_pool == null)
            {
                return "程序池不存在";
            }

            _pool.Enable32BitAppOnWin64 = bSet32Bit;
            // Pipeline mode and the 32-bit flag are applied before the version code is checked, so
            // an unrecognised code still changes them.
            _pool.ManagedPipelineMode = isClassicMode ? ManagedPipelineMode.Classic : ManagedPipelineMode.Integrated;
            // Maps the version code to a runtime string, e.g. "3" becomes "v2.0" and "5" becomes
            // "v4.0". Any other code, such as "6" or "", becomes an empty runtime version.
            if (strAspxVer == "1")
            {
                strAspxVer = "v1.0";
            }
            else if (strAspxVer == "2" || strAspxVer == "3")
            {
                strAspxVer = "v2.0";
            }
            else if (strAspxVer == "4" || strAspxVer == "5")
            {
                strAspxVer = "v4.0";
            }
            else
            {
                strAspxVer = "";
            }
            _pool.ManagedRuntimeVersion = strAspxVer;
            return string.Empty;
        }
    }
}
