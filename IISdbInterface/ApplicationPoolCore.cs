/*
 * Creates, deletes, lists and reconfigures IIS application pools by name through one shared
 * ServerManager, and reports each outcome as a string where empty means success and non-empty
 * carries a message. Every public method reads iisManager, so the instance must be built with the
 * ServerManager constructor. None of these methods call CommitChanges on the manager.
 */
using System;

using System.Collections.Generic;
using Microsoft.Web.Administration;
using System.Text;

namespace IIS_DB
{
   public class ApplicationPoolCore
   {
        #region property

        /// <summary>
        /// Shared by every method; stays null when the parameterless constructor is used.
        /// </summary>
        private Microsoft.Web.Administration.ServerManager iisManager;

        #endregion

        #region construction&destruction

        /// <summary>
        /// Leaves iisManager null, so any public method called afterwards throws
        /// NullReferenceException.
        /// </summary>
        public ApplicationPoolCore() { }

        public ApplicationPoolCore(Microsoft.Web.Administration.ServerManager iisManager)
        {
            this.iisManager = iisManager;
        }

        #endregion

        #region public method

        /// <summary>
        /// Adds a pool only when the name is free, giving it Classic pipeline mode and the
        /// requested 32-bit flag. A null NETVersion leaves the runtime version at the server
        /// default. An existing name returns the already-exists message and changes nothing.
        /// </summary>
        public string POOL_Create(string name, string NETVersion = null, bool enable32BitAppOnWin64 = true)
        {
            Microsoft.Web.Administration.ApplicationPool myPool = null;
            if (iisManager.ApplicationPools[name] == null)
            {
                myPool = iisManager.ApplicationPools.Add(name);
                myPool.ManagedPipelineMode = ManagedPipelineMode.Classic;
                myPool.Enable32BitAppOnWin64= enable32BitAppOnWin64;
                if (NETVersion != null)
                {
                    myPool.ManagedRuntimeVersion = NETVersion;
                }
                return "";
            }
            else
            {
                return "已经存在";
            }
        }

        public string POOL_Delete(string strPoolName)
        {
            // The comparison is case-insensitive through ToLower, so "DefaultAppPool" is never
            // removed and the call still reports success with an empty string.
            if (strPoolName.ToLower().Equals("defaultapppool"))
            {
                return string.Empty;
            }
            // A missing pool is not treated as an error; the result is empty either way.
            if (iisManager.ApplicationPools[strPoolName] != null)
            {
                iisManager.ApplicationPools.Remove(iisManager.ApplicationPools[strPoolName]);
            }
            return "";
        }
        public bool POOL_CheckAppPoolExists(string strPoolName)
        {
            return (iisManager.ApplicationPools[strPoolName] != null);
        }
        /// <summary>
        /// Puts '|' before every name but the first. For example, pools A, B and C give "A|B|C",
        /// and no pools give an empty string.
        /// </summary>
        public String POOL_ListAppPools() {
            StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < iisManager.ApplicationPools.Count; i++) {
                if (sb.Length > 0) {
                    sb.Append("|");
                }
                sb.Append(iisManager.ApplicationPools[i].Name);
            }
            return sb.ToString();
            
        }

        public String POOL_Enable32bit(String strPoolName, Boolean bEnable32) {
            // The lookup uses the lowercased name, not the name as passed.
            ApplicationPool myPool = iisManager.ApplicationPools[strPoolName.ToLower()];
            if (myPool==null) {
                return "程序池不存在";
            }
            myPool.Enable32BitAppOnWin64 = bEnable32;
            return string.Empty;
        }

        public string POOL_Set(String strPoolName, String strAspxVer, Boolean isClassicMode, Boolean bSet32Bit  )
        {
            ApplicationPool myPool = iisManager.ApplicationPools[strPoolName.ToLower()];
            if (myPool == null)
            {
                return "程序池不存在";
            }
            myPool.Enable32BitAppOnWin64 = bSet32Bit;
            myPool.ManagedPipelineMode = isClassicMode ? ManagedPipelineMode.Classic : ManagedPipelineMode.Integrated;
            // Maps a short version digit to a runtime string: "1" gives v1.0, "2" or "3" give
            // v2.0, and "4" or "5" give v4.0. Any other value, null included, gives "", which IIS
            // treats as no managed code.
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
            myPool.ManagedRuntimeVersion = strAspxVer;

            return string.Empty;
        }
        #endregion

    }
}
