/*
 * Static helpers shared by the tool. They build random strings from a cryptographic generator,
 * slice strings and paths, format local time, check IP addresses and folder paths, decode hex
 * certificate hashes and detect the Windows version. One member edits IIS 6 IP restrictions
 * through ADSI. The methods hold no state; GetHtmlData builds on the left and right substring
 * helpers, and IsIIS6 builds on GetWindowsVersion.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.DirectoryServices;



namespace IIS_DB
{
    public class ObrovikCommon
    {
        //使用默认浏览器打开网页
        public static void ApiOpenUrl(string strUrl)
        {
            // Process.Start with a non-empty URL hands it to the shell, which opens it with the
            // registered handler. An empty string does nothing.
            if (strUrl.Length != 0)
            {
                System.Diagnostics.Process.Start(strUrl);
            }
        }
        public static string GetRandString(int iNum = 6, bool bExt = false)
        {
            // Zero falls back to six characters. A negative count skips the loop and gives an
            // empty string.
            if (iNum == 0)
            {
                iNum = 6;
            }

            string strBase = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (bExt)
            {
                // Adds the 32 ASCII punctuation marks, taking the alphabet from 62 to 94
                // characters.
                strBase += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            }

            StringBuilder strRnd = new StringBuilder();
            using (RNGCryptoServiceProvider rd = new RNGCryptoServiceProvider())
            {
                byte[] buf = new byte[4];
                for (int i = 0; i < iNum; i++)
                {
                    rd.GetBytes(buf);
                    // Four random bytes are read as an unsigned int and reduced modulo the
                    // alphabet size. For example, 1000 % 62 = 8 selects '8'.
                    int idx = (int)(BitConverter.ToUInt32(buf, 0) % (uint)strBase.Length);
                    strRnd.Append(strBase.Substring(idx, 1));
                }
            }
            return strRnd.ToString();
        }
        /// <summary>
        /// A call with one int argument binds to this overload rather than the one above, because
        /// C# prefers the candidate that needs no default filled in. Such a call yields digits
        /// only; the letter alphabet is reached only by passing bExt.
        /// </summary>
        public static string GetRandString(int iNum = 6)
        {
            if (iNum == 0)
            {
                iNum = 6;
            }

            string strBase = "0123456789";

            StringBuilder strRnd = new StringBuilder();
            using (RNGCryptoServiceProvider rd = new RNGCryptoServiceProvider())
            {
                byte[] buf = new byte[4];
                for (int i = 0; i < iNum; i++)
                {
                    rd.GetBytes(buf);
                    int idx = (int)(BitConverter.ToUInt32(buf, 0) % (uint)strBase.Length);
                    strRnd.Append(strBase.Substring(idx, 1));
                }
            }
            return strRnd.ToString();
        }
        /// <summary>
        /// 获取父级路径
        /// </summary>
        /// <param name="strCheck"></param>
        /// <param name="chSplit"></param>
        /// <returns></returns>
        public static string GetParentPath(string strCheck, char chSplit = '/')
        {
            // With no separator at all there is no parent, and the result is empty.
            if (strCheck.IndexOf(chSplit) == -1)
            {
                return "";
            }

            string strTmp = "";

            string strReplace = chSplit.ToString() + chSplit.ToString();

            //去除//等情况
            strCheck = strCheck.Replace(strReplace, chSplit.ToString());
            // Trailing separators are stripped so that "a/b/" yields the parent of b, not of an
            // empty last segment.
            bool bCon=true;
            while (bCon)
            {
                if (strCheck.Length > 0 && strCheck[strCheck.Length - 1] == chSplit)
                {
                    strCheck = strCheck.Substring(0, strCheck.Length - 1);
                    continue;
                }
                break;
            }

            // Example: "a//b/c/" collapses to "a/b/c/", trims to "a/b/c", and the last '/' at
            // index 3 gives "a/b/" with the separator kept. "/" alone trims to "" and gives "".
            int idx = strCheck.LastIndexOf(chSplit);
            if (idx != -1)
            {
                strTmp = strCheck.Substring(0, idx + 1);
            }
            else
            {
                strTmp = "";
            }

            return strTmp;
        }
        /// <summary>
        /// 获取右侧字符串
        /// </summary>
        /// <returns></returns>
        public static string GetRightSubstring(string strBase, int iCount)
        {
            // Negative or too-large counts return the whole string unchanged, and a count of 0
            // gives "". For example, ("abcdef", 2) gives "ef".
            if (iCount < 0)
            {
                return strBase;
            }

            if (iCount > strBase.Length)
            {
                return strBase;
            }

            string strTmp = strBase.Substring(strBase.Length - iCount, iCount);
            return strTmp;
        }
        public static string GetLeftSubstring(string strBase, int iCount)
        {
            // Same bounds rules as GetRightSubstring but taken from the start: ("abcdef", 2) gives
            // "ab".
            if (iCount < 0)
            {
                return strBase;
            }

            if (iCount > strBase.Length)
            {
                return strBase;
            }

            string strTmp = strBase.Substring(0, iCount);
            return strTmp;
        }
        //获取当前日期
        public static string GetCurrDate()
        {
            return System.DateTime.Now.ToString("yyyy-MM-dd");
        }
        //获取当前时间
        public static string GetCurrDateTime()
        {
            return System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        //获取当前时间的当天秒数
        public static long GetCurrSeconds()
        {
            DateTime dtCurr;
            dtCurr = DateTime.Now;
            // Seconds since local midnight, from 0 to 86399; 01:02:03 gives 3723.
            Int64 iTotalSecond = dtCurr.Hour * 3600 + dtCurr.Minute * 60 + dtCurr.Second;
            return iTotalSecond;
        }

        /// <summary>
        /// 获取当前程序执行目录带\结尾如：c:\project\
        /// </summary>
        /// <returns></returns>
        public static string GetCurrWorkingDir()
        {
            string strDir;
            // The added backslash is collapsed again when BaseDirectory already ends in one, so
            // the result ends in exactly one.
            strDir = AppDomain.CurrentDomain.BaseDirectory + "\\";
            strDir = strDir.Replace("\\\\", "\\");
            return strDir;
        }

        public static string GetTimeSpanFormat(DateTime dt0, DateTime dt1)
        {

            TimeSpan ts1 = dt1 - dt0;

            string str1 = "";
            // Only non-zero parts are written, so one day and five minutes gives days then minutes
            // with no hours. Days is the whole-day part, and each later part is the remainder
            // within it.
            if (ts1.Days != 0)
            {
                str1 = str1 + ts1.Days.ToString() + "天";
            }
            if (ts1.Hours != 0)
            {
                str1 = str1 + ts1.Hours.ToString() + "小时";
            }
            if (ts1.Minutes != 0)
            {
                str1 = str1 + ts1.Minutes.ToString() + "分";
            }
            if (ts1.Seconds != 0)
            {
                str1 = str1 + ts1.Seconds.ToString() + "秒";
            }

            // A zero span, or one under a second, would otherwise be empty, so it is reported as
            // one second.
            if (str1.Length == 0)
            {
                str1 = "1秒";
            }
            return str1;
        }

        public static bool IsWOW64()
        {
            return false;
        }
        //取网页中间文本
        public static string GetHtmlData(string strBase, string strStart, string strEnd)
        {
            string strTmp = "";
            string str1 = "";
            // Only the first start marker counts. For "<b>x</b>" with "<b>" and "</b>": idx is 0,
            // the right part of length 8-0-3=5 is "x</b>", the end marker is at 1, and the result
            // is "x". If either marker is missing the result is "".
            int idx = strBase.IndexOf(strStart);
            if (idx == -1)
            {
                return strTmp;
            }
            str1 = GetRightSubstring(strBase, strBase.Length - idx - strStart.Length);
            int idx1 = str1.IndexOf(strEnd);
            if (idx1 == -1)
            {
                return strTmp;
            }
            strTmp = GetLeftSubstring(str1, idx1);

            return strTmp;
        }
        public static bool IsValidIP(string ip)
        {
            if (ip.Length == 0)
            {
                return false;
            }
            bool iv;
            String[] IPs = ip.Split('.');

            if (IPs.Length == 4)
            {
                try
                {
                    if ((uint.Parse(IPs[0]) < 256) && (uint.Parse(IPs[1]) < 256) & (uint.Parse(IPs[2]) < 256) & (uint.Parse(IPs[3]) < 256))
                    {
                        iv = true;
                    }
                    else iv = false;
                }
                catch (Exception)
                {

                    iv = false;
                }
            }
            else iv = false;
            return iv;
        }
        //安全路径检查
        public static bool ApiIsSafePath(string strPath)
        {
            strPath = strPath.ToLower();
            if (strPath.Length == 0)
            {
                return false;
            }

            // The colon must sit at index 1, so only drive-letter paths pass; relative and UNC
            // paths are rejected.
            if (strPath.IndexOf(':') != 1)
            {
                return false;
            }
            if (strPath.IndexOf('%') != -1 || strPath.IndexOf("..") != -1 || strPath.IndexOf("~") != -1)
            {
                return false;
            }

            // Slashes are unified and repeated backslashes collapsed so that forms like
            // "c:/windows" still match the blocked folders below.
            strPath = strPath.Replace("/", "\\");
            while (strPath.IndexOf("\\\\") != -1)
            {
                strPath = strPath.Replace("\\\\", "\\");
            }
            // Blocked folders match anywhere in the lowered path. For example, "d:/web//site"
            // becomes "d:\web\site" and passes.
            if (
                strPath.IndexOf("c:\\windows") != -1 ||
                strPath.IndexOf("c:\\program files") != -1 ||
                strPath.IndexOf("c:\\program files (x86)") != -1 ||
                strPath.IndexOf("c:\\users") != -1 ||
                strPath.IndexOf("c:\\programdata") != -1
                )
            {
                return false;
            }
            return true;
        }


        //去除16进制显示字符串中的空格，以及将其转化成字符数组形式：
        public static  byte[] HexStringToByteArray(String s)
        {
            // Spaces are dropped, then each pair of hex digits becomes one byte: "0A FF" gives
            // {0x0A, 0xFF}. The digit count must be even, because an odd count makes the last
            // Substring throw. Non-hex digits make Convert.ToByte throw.
            s = s.Replace(" ", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);

            return buffer;
        }

        public static List<string> SplitSection(string strSrc, char chDot)
        {
            List<string> arryTmp = new List<string>();
            // Empty pieces are dropped: "a,,b" with ',' gives [a, b], and an empty source gives an
            // empty list.
            if (strSrc.IndexOf(chDot) < 0)
            {
                if (strSrc.Length != 0)
                {
                    arryTmp.Add(strSrc);
                }
            }
            else
            {
                foreach (string lp in strSrc.Split(chDot))
                {
                    if (lp.Length != 0)
                    {
                        arryTmp.Add(lp);
                    }
                }
            }
            return arryTmp;
        }




        //获取当前操作系统版本号(主版本*10+次版本)，如：62 即windows 8

        public static int GetWindowsVersion()
        {
            OperatingSystem osInfo = Environment.OSVersion;
            // Major*10+minor, so 6.1 gives 61 and 6.3 gives 63.
            int iOsVer = osInfo.Version.Major * 10 + osInfo.Version.Minor;

            return iOsVer;
        }
        public static bool IsIIS6()
        {
            // True for 6.0 and earlier; 5.2, for example, gives 52.
            if (GetWindowsVersion() <= 60)//Window2003
            {
                return true;
            }
            return false;
        }

        public static bool ObrovikIis6SetIp(DirectoryEntry directoryEntry, bool bDefault,
           object[] newIPDenyList)
        {
            try
            {
                // IPSecurity is a late-bound ADSI object, so its members are reached through
                // reflection by name.
                Type typeIS = directoryEntry.Properties["IPSecurity"][0].GetType();
                object ipobj = directoryEntry.Properties["IPSecurity"][0];
                bool bGrantByDefault = (bool)typeIS.InvokeMember("GrantByDefault",
                   BindingFlags.GetProperty |
                   System.Reflection.BindingFlags.Instance |
                   System.Reflection.BindingFlags.NonPublic |
                   System.Reflection.BindingFlags.DeclaredOnly |
                   System.Reflection.BindingFlags.Public,
                   null, ipobj, null);

                // GrantByDefault is written only when it differs from the requested default.
                if (bGrantByDefault != bDefault)
                {
                    typeIS.InvokeMember("GrantByDefault",
                   BindingFlags.SetProperty |
                   System.Reflection.BindingFlags.Instance |
                   System.Reflection.BindingFlags.NonPublic |
                   System.Reflection.BindingFlags.DeclaredOnly |
                   System.Reflection.BindingFlags.Public
                   , null, ipobj, new object[] { bDefault });
                }

                // With default grant the list becomes the denied addresses; with default deny it
                // becomes the granted ones.
                string strIpSet = bDefault ? "IPDeny" : "IPGrant";
                typeIS.InvokeMember(strIpSet,
                  BindingFlags.SetProperty |
                  System.Reflection.BindingFlags.Instance |
                  System.Reflection.BindingFlags.NonPublic |
                  System.Reflection.BindingFlags.DeclaredOnly |
                  System.Reflection.BindingFlags.Public
                  , null, ipobj, new object[] { newIPDenyList });

                // The edited object is stored back, committed and the cache refreshed. Any
                // exception along the way returns false.
                directoryEntry.Properties["IPSecurity"][0] = ipobj;
                directoryEntry.CommitChanges();
                directoryEntry.RefreshCache();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }//end of class
}//end of name space
