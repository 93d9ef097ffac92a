/*
 * Changes a local Windows account's password through the Netapi32 NetUserSetInfo call at
 * information level 1003, which carries only the password. UserSetPassword copies the password
 * into unmanaged Unicode memory and passes its pointer in USER_INFO_1003. It then zeroes and frees
 * that memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.DirectoryServices;

namespace IIS_DB
{
    public static class UserCore
    {

        // 设置指定用户帐户的属性，如是否禁用帐户和修改密码等。
        [DllImport("Netapi32.dll", EntryPoint = "NetUserSetInfo")]
        public static extern int NetUserSetInfo(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            [MarshalAs(UnmanagedType.LPWStr)] string username,
            int level,
            ref USER_INFO_1003 buf, int error);

        #region 结构体
        /// <summary>
        /// 包含用户登陆帐户的密码
        /// </summary>
        public struct USER_INFO_1003
        {
            /// <summary>
            /// Pointer to the unmanaged Unicode password. UserSetPassword allocates and frees it.
            /// </summary>
            public IntPtr usri1003_password;
        }

        #endregion

        /// <summary>
        /// 修改windows用户密码
        /// </summary>
        /// <param name="strUser"></param>
        /// <param name="strPass"></param>
        /// <returns></returns>
        public static bool UserSetPassword(string strUser, string strPass)
        {
            // Built character by character so SecureStringToGlobalAllocUnicode can copy it into
            // unmanaged memory.
            System.Security.SecureString securePwd = new System.Security.SecureString();
            foreach (char a in strPass)
            {
                securePwd.AppendChar(a);
            }

            UserCore.USER_INFO_1003 passwordInfo = new UserCore.USER_INFO_1003();
            passwordInfo.usri1003_password = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(securePwd);
            // 服务器密码必须是非托管的 Unicode 字符串（LPWStr），因此通过 SecureStringToGlobalAllocUnicode 转换成 IntPtr 类型。
            int iRet;
            try
            {
                // A null server name targets the local computer. Level 1003 tells the API the
                // buffer is a USER_INFO_1003.
                iRet = NetUserSetInfo(null, strUser, 1003, ref passwordInfo, 0);
            }
            finally
            {
                // Runs even if the call throws, so the plaintext copy is zeroed before it is
                // freed.
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(passwordInfo.usri1003_password);
            }

            // NetUserSetInfo returns 0 on success. Any other code becomes false, and the code
            // itself is not reported.
            if (iRet == 0)
            {
                return true;
            }
            return false;
        }
    }
}
