/*
 * Sets a local Windows account password through the NetUserSetInfo API at information level 1003,
 * which carries only the new password.
 */
using System.Security;
using System.Runtime.InteropServices;
using Microsoft.Web.Administration;
using System;
using System.DirectoryServices;

namespace IIS_DB
{
    public static class UserCore
    {
        #region 其他比较特殊的操作

        /// <summary>
        /// Layout of the level-1003 buffer: a single pointer to the Unicode password.
        /// </summary>
        public struct USER_INFO_1003
        {
            public IntPtr usri1003_password;
        }

        [DllImport("Netapi32.dll")]
        public static extern int NetUserSetInfo(
        [MarshalAs(UnmanagedType.LPWStr)] string servername,
        [MarshalAs(UnmanagedType.LPWStr)] string username,
        int level,ref USER_INFO_1003  buf,int error);


        public static bool UserSetPassword(string strUser,string strPass)
        {
            var secureText = new SecureString();
            for (int i = 0; i < strPass.Length; i++)
            {
                secureText.AppendChar(strPass[i]);
            }
            USER_INFO_1003 passwordInfo = new USER_INFO_1003();
            // The password is copied into a SecureString and then into unmanaged Unicode memory,
            // which is zeroed and freed right after the call.
            passwordInfo.usri1003_password = Marshal.SecureStringToGlobalAllocUnicode(secureText);
            // A null server name targets the local computer, and only a status of 0 counts as
            // success.
            int ret= NetUserSetInfo(null,strUser, 1003, ref passwordInfo, 0);
            Marshal.ZeroFreeGlobalAllocUnicode(passwordInfo.usri1003_password);
            if (ret == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion



    }//end class
}//end name space
