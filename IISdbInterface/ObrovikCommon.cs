/*
 * Stateless static helpers for the IIS tooling: cryptographic random strings, path and substring
 * trimming, date and time formatting, input checks for IP addresses and web paths, Windows version
 * tests, and an IIS 6 IP restriction setter that works by reflection on a DirectoryEntry. A few
 * helpers build on others: GetHtmlData relies on GetRightSubstring and GetLeftSubstring, both
 * GetRandString overloads draw indexes from GetRandIndex, and IsIIS6 reads GetWindowsVersion. None
 * of them keeps data between calls, so they can be called in any order.
 */
using System.Diagnostics;
using System.Text;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Reflection;
using System.Security.Cryptography;

namespace IIS_DB
{
  public class ObrovikCommon
    {
        /// <summary>
        /// 打开指定url
        /// </summary>
        /// <param name="strUrl"></param>
        public static void ApiOpenUrl(string strUrl)
        {
            // An empty URL does nothing; a non-empty one is passed to Process.Start, which lets
            // the shell open it with its associated handler.
            if (strUrl.Length == 0) return;
            System.Diagnostics.Process.Start(strUrl);
        }
        /// <summary>
        /// 生成随机字符串，含符号
        /// </summary>
        /// <param name="iNum">随机字符串长度 默认6</param>
        /// <param name="bExt">是否包含符号 默认否</param>
        /// <returns></returns>
        public static string GetRandString(int iNum = 6, bool bExt = false)
        {
            // A length of 0 falls back to the default of 6; a negative length produces an empty
            // string because the loop never runs.
            if (iNum == 0) iNum = 6;

            string chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // With bExt the pool grows from 62 letters and digits to 94 by adding the 32 ASCII
            // punctuation marks.
            if (bExt) chars += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            
            StringBuilder sb = new StringBuilder();
            using (RNGCryptoServiceProvider r = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < iNum; i++)
                {
                    // Each position is drawn independently from the whole pool, so characters may
                    // repeat.
                    sb.Append(chars.Substring(GetRandIndex(r, chars.Length), 1));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Digits-only variant; a call with one int argument binds here rather than to the
        /// two-parameter overload, because this one needs no defaulted argument.
        /// </summary>
        public static string GetRandString(int iNum = 6)
        {
            if (iNum == 0) iNum = 6;

            string chars = "0123456789";

            StringBuilder sb = new StringBuilder();
            using (RNGCryptoServiceProvider r = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < iNum; i++)
                {
                    sb.Append(chars.Substring(GetRandIndex(r, chars.Length), 1));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获得 0 到 iMax（不含）之间的随机下标
        /// </summary>
        private static int GetRandIndex(RandomNumberGenerator r, int iMax)
        {
            // Reads 4 random bytes as an unsigned 32-bit value and reduces it modulo iMax, giving
            // 0 to iMax - 1; for example 100 with iMax 62 gives index 38.
            byte[] buf = new byte[4];
            r.GetBytes(buf);
            return (int)(BitConverter.ToUInt32(buf, 0) % (uint)iMax);
        }
        /// <summary>
        /// 获得指定路径的父目录
        /// </summary>
        /// <param name="strCheck"></param>
        /// <param name="chSplit"></param>
        /// <returns></returns>
        public static string GetParentPath(string strCheck, char chSplit = '/')
        {
            // A path with no separator at all has no parent, so "" is returned.
            if (strCheck.IndexOf(chSplit) == -1) return "";

            string strRet;


            string strTemp;
            strTemp = chSplit.ToString() + chSplit.ToString();
            /* 兼容替换为单“分隔符”的情况，比如“c:\\”优化为“c:\” */
            strCheck = strCheck.Replace(strTemp, chSplit.ToString());
            // Strips every trailing separator so that LastIndexOf below finds the separator before
            // the last segment.
            while (true)
            {
                /* 兼容末尾多余分隔符的情况，比如“c:\aaa\\”优化为“c:\aaa” */
                if (strCheck.Length == 0 || strCheck[strCheck.Length - 1] != chSplit) break;
                strCheck = strCheck.Substring(0, strCheck.Length - 1);
            }
            int iBack = strCheck.LastIndexOf(chSplit);
            if (iBack != -1)
            {
                // The result keeps its trailing separator: "c:/a/b/" is trimmed to "c:/a/b",
                // LastIndexOf gives 4, and Substring(0, 5) yields "c:/a/".
                strRet = strCheck.Substring(0, iBack + 1);
            }
            else
            {
                strRet = "";
            }
            return strRet;

        }
        /// <summary>
        /// 获得指定字符串右边指定长度的子字符串
        /// </summary>
        /// <param name="strBase">主字符串</param>
        /// <param name="iCount">截取长度</param>
        /// <returns>右边子字符串</returns>
        public static string GetRightSubstring(string strBase, int iCount)
        {
            /* 参数有效性检查 */
            if (iCount < 0) return strBase;
            // A count larger than the string returns the whole string, and a count of 0 returns
            // "".
            if (iCount > strBase.Length) return strBase;
            /* 截取 */
            string strRet = strBase.Substring(strBase.Length - iCount, iCount);
            return strRet;
        }
        /// <summary>
        /// 获得指定字符串左边指定长度的子字符串
        /// </summary>
        /// <param name="strBase">主字符串</param>
        /// <param name="iCount">截取长度</param>
        /// <returns>左边子字符串</returns>
        public static string GetLeftSubstring(string strBase, int iCount)
        {
            /* 参数有效性检查 */
            if (iCount < 0) return strBase;
            // Same bounds as GetRightSubstring, but the characters are taken from the start.
            if (iCount > strBase.Length) return strBase;
            /* 截取 */
            string strRet = strBase.Substring(0, iCount);
            return strRet;
        }

        /// <summary>
        /// 获取当前日期格式为2006-06-06
        /// </summary>
        /// <returns>当前日期字符串</returns>
        public static string GetCurrDate()
        {
            string strRet = System.DateTime.Now.ToString("yyyy-MM-dd");
            return strRet;

        }

        /// <summary>
        /// 获取当前日期时间格式为2006-06-06 11:11:11
        /// </summary>
        /// <returns></returns>
        public static string GetCurrDateTime()
        {
            string strRet = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return strRet;
        }

        /// <summary>
        /// 获得当前时间，秒数（不含日期）
        /// </summary>
        /// <returns></returns>
        public static long GetCurrSeconds()
        {
            System.DateTime dt = System.DateTime.Now;
            // Seconds since midnight, ignoring the date; for example 01:02:03 gives 3600 + 120 + 3
            // = 3723.
            long lRet = dt.Hour * 3600 + dt.Minute * 60 + dt.Second;
            return lRet;

        }

        /// <summary>
        /// 获得执行程序的目录
        /// </summary>
        /// <returns>可执行程序目录</returns>
        public static string GetCurrWorkingDir()
        {
            // Appends a backslash and then collapses doubled ones, so the result ends in exactly
            // one: "d:\app\" becomes "d:\app\\" and then "d:\app\".
            string strRet = AppDomain.CurrentDomain.BaseDirectory + "\\"; ;
            /* 把两个斜杠替换为一个字符 */
            strRet = strRet.Replace("\\\\", "\\");
            return strRet;
        }

        /// <summary>
        /// 获得两个时间段的时间差格式化读取
        /// </summary>
        /// <param name="dt0">基础</param>
        /// <param name="dt1">要相减的</param>
        /// <returns>时间差格式化读取</returns>
        public static string GetTimeSpanFormat(DateTime dt0, DateTime dt1)
        {
            // Subtracts dt0 from dt1, so passing the later time first gives a negative span and
            // negative parts.
            TimeSpan ts = dt1 - dt0;	/* 时间差 */

            string strRet = "";	/* 返回的字符串 */

            // Parts that are zero are skipped, so 1 day, 0 hours and 5 minutes gives "1天5分"; each
            // part is the TimeSpan component, such as hours 0 to 23, not a total.
            if (ts.Days != 0)
            {
                strRet += ts.Days.ToString() + "天";
            }
            if (ts.Hours != 0)
            {
                strRet += ts.Hours.ToString() + "小时";
            }
            if (ts.Minutes != 0)
            {
                strRet += ts.Minutes.ToString() + "分";
            }
            if (ts.Seconds != 0)
            {
                strRet += ts.Seconds.ToString() + "秒";
            }
            /* 当时间差不足1秒钟 */
            if (strRet.Length == 0)
            {
                // A span under one second, including exactly zero, is reported as one second.
                strRet = "1秒";
            }
            return strRet;
        }

        /// <summary>
        /// 判断是否是WOW64模式
        /// </summary>
        /// <returns></returns>
        public static bool IsWOW64()
        {
            bool bRet = false;

            return bRet;
        }


        /// <summary>
        /// 以指定字符串为起点和终点，获得字符串中间值
        /// 得到<>尖括号中间的字符串，用 GetHtmlData(strHtml,"<",">")
        /// </summary>
        /// <param name="strBase">基础字符串</param>
        /// <param name="strStart">起始字符串</param>
        /// <param name="strEnd">结束字符串</param>
        /// <returns>返回的中间值字符串</returns>
        public static string GetHtmlData(string strBase, string strStart, string strEnd)
        {
            string strRet = "";

            /* 定位起始字符串 */
            string strLeft = "";	/* 左边剩余部分 */
            int iStart = strBase.IndexOf(strStart);
            if (iStart == -1)
            {
                return strRet;
            }

            // Keeps the text after the first strStart: for "a<b>c" with "<" found at 1, it takes
            // the right 5 - 1 - 1 = 3 characters, "b>c".
            strLeft = ObrovikCommon.GetRightSubstring(strBase, strBase.Length - iStart  - strStart.Length);

            /* 在剩余部分查找结束字符串 */
            int iEnd = strLeft.IndexOf(strEnd);
            // Returns "" when no end marker follows the start; otherwise it takes the left iEnd
            // characters, so "b>c" with ">" at 1 gives "b".
            if (iEnd == -1)
            {
                return strRet;
            }
            /* Ret = 起点和终点中间的字符串 */
            strRet = ObrovikCommon.GetLeftSubstring(strLeft, iEnd);
            return strRet;
        }

        /// <summary>
        /// 检查IP地址是否合法
        /// </summary>
        /// <param name="ip">IP地址，用"."分割</param>
        /// <returns>合法返回true；非法返回false</returns>
        public static bool IsValidIP(string ip)
        {
            if (ip.Length == 0) return false;

            var ar_ip = ip.Split('.');
            if (ar_ip.Length == 4)
            {
                try
                {
                    if (uint.Parse(ar_ip[0]) < 256 && uint.Parse(ar_ip[1]) < 256 & uint.Parse(ar_ip[2]) < 256 & uint.Parse(ar_ip[3]) < 256)
                        return true;
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }

            }
            else
                return false;

        }
        /// <summary>
        /// 判断要操作的web是否超出了指定目录
        /// 
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static bool ApiIsSafePath(string strPath)
        {
            /* 统一小写 */
            strPath = strPath.ToLower();

            /* 如果为空的话 */
            if (strPath.Length == 0)
            {
                return false;
            }
            // The colon must be the second character, as in a drive path like "d:\web", so
            // relative paths and paths starting with "\\" are rejected.
            if (strPath.IndexOf(':') != 1)
            {
                return false;
            }
            /* 不能包含任何尝试进入的符号 */
            if (strPath.IndexOf('%') != -1 ||
                strPath.IndexOf("..") != -1 ||
                strPath.IndexOf("~") != -1)
            {
                return false;
            }

            /* 处理替换“/”为“\”的情况 */
            strPath = strPath.Replace("/", "\\");
            while (strPath.IndexOf("\\\\") != -1)
            {
                strPath = strPath.Replace("\\\\", "\\");
            }

            // Compares the lowercased path as a substring, so any path containing these system
            // locations is refused; "d:\site\data" passes.
            if (strPath.IndexOf("c:\\windows") != -1 ||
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
        /// <summary>
        /// 16进制字符串转为byte数组，sql连接字符串密码使用
        /// </summary>
        public static byte[] HexStringToByteArray(string s)
        {
            // Removes spaces, then turns each pair of hex digits into a byte: "0A ff" becomes
            // "0Aff" and then {0x0A, 0xFF}; an odd digit count makes the final Substring(i, 2)
            // throw.
            s = s.Replace(" ", "");
            //两个16进制的字符为一个byte byte数组的长度为字符串长度除以2
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                //每两个字符是一个byte Convert.ToByte(s.Substring(i, 2), 16)转为16进制数，存到byte数组
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        /// <summary>
        /// 以指定字符将字符串分割到List(c#间隔来分割字符串到list<string>)
        /// </summary>
        /// <param name="strSrc"></param>
        /// <param name="chDot"></param>
        /// <returns></returns>
        public static List<string> SplitSection(string strSrc, char chDot)
        {
            /* 待输出的数组 */
            List<string> strRetList = new List<string>();

            /* 如果不存在分隔符 */
            if (strSrc.IndexOf(chDot) < 0)
            {
                // With no separator present, the result is the whole string as one item, or an
                // empty list if the string is empty.
                if (strSrc.Length != 0)
                    strRetList.Add(strSrc);
                return strRetList;
            }

            /* 分割为数据 */
            string[] strTemp = strSrc.Split(chDot);
            // Empty pieces are dropped, so "a,,b," split on ',' gives [a, b].
            foreach (string s in strTemp)
            {
                /* 把不为空的加入 */
                if (s.Length != 0) strRetList.Add(s);
            }
            return strRetList;
        }

        /// <summary>
        /// 获得WinServer高低版本实际值
        /// </summary>
        /// <returns></returns>
        public static int GetWindowsVersion()
        {
            var os = System.Environment.OSVersion;
            // Packs the version as major * 10 + minor, so 6.0 gives 60 and 6.1 gives 61.
            int iRet = os.Version.Major * 10 + os.Version.Minor;
            return iRet;
        }
        /// <summary>
        /// 检查是否Windows 6.0及以下版本
        /// </summary>
        /// <returns></returns>
        public static bool IsIIS6()
        {
            // True for version 60 or lower, which covers 6.0 and everything before it.
            if(GetWindowsVersion() <= 60) return true;
            return false;
        }


        /// <summary>
        /// IIS6使用 ip设置
        /// </summary>
        /// <param name="directoryEntry"></param>
        /// <param name="bDefault"></param>
        /// <param name="newIPDenyList"></param>
        /// <returns></returns>
        public static bool ObrovikIis6SetIp(DirectoryEntry directoryEntry, bool bDefault, object[] newIPDenyList)
        {
            try
            {

                // IPSecurity's first value is a COM object with no static type here, so its
                // GrantByDefault, IPDeny and IPGrant properties are reached by InvokeMember; an
                // empty IPSecurity throws and the method returns false.
                Type t = directoryEntry.Properties["IPSecurity"][0].GetType();
                object o = directoryEntry.Properties["IPSecurity"][0];
                bool existing = (bool)t.InvokeMember("GrantByDefault",
                        BindingFlags.DeclaredOnly
                        | BindingFlags.Public | BindingFlags.NonPublic
                        | BindingFlags.Instance | BindingFlags.GetProperty, null, o, null);

                /* 如果 模式参数所规定的模式不是最初既定规范 */
                if (existing != bDefault)
                {
                    /* 设置模式 */
                    t.InvokeMember("GrantByDefault",
                        BindingFlags.DeclaredOnly
                        | BindingFlags.Public | BindingFlags.NonPublic
                        | BindingFlags.Instance | BindingFlags.SetProperty, null, o, new object[] { bDefault });
                }
                // When access is granted by default, the list is written as IPDeny; when access is
                // denied by default, it is written as IPGrant, so newIPDenyList always holds the
                // exceptions to the chosen default.
                string strType = bDefault ? "IPDeny" : "IPGrant";



                t.InvokeMember(strType,
                    BindingFlags.DeclaredOnly
                    | BindingFlags.Public | BindingFlags.NonPublic
                    | BindingFlags.Instance | BindingFlags.SetProperty, null, o, new object[] { newIPDenyList });



                // The changed object must be assigned back to the property and committed before
                // the change is saved; RefreshCache then reloads the entry's values.
                directoryEntry.Properties["IPSecurity"][0] = o;
                directoryEntry.CommitChanges();
                directoryEntry.RefreshCache();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

}
