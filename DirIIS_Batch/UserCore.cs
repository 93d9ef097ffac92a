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
            string theChar;
            for (int i = 0; i < strPass.Length; i++)
            {
                theChar = strPass[i].ToString();
                secureText.AppendChar(char.Parse(theChar));
            }
            USER_INFO_1003 inputI = new USER_INFO_1003();
            inputI.usri1003_password = Marshal.SecureStringToGlobalAllocUnicode(secureText);
            int ret= NetUserSetInfo(null,strUser, 1003, ref inputI, 0);
            Marshal.ZeroFreeGlobalAllocUnicode(inputI.usri1003_password);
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
