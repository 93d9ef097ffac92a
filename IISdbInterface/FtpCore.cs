using System;
using System.IO;
using System.Collections.Generic;
using System.Security;
using Microsoft.Web.Administration;
using System.DirectoryServices; //DirectoryEntry 需要添加此引用

using System.Net.NetworkInformation;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;
using IIS_DB;


namespace IIS_DB
{
    /// <summary>
    /// Stateless, so the methods can be called in any order; the only ordering is inside each
    /// method, where create runs delete first and edit runs create first.
    /// </summary>
    public class FtpCore
    {
        /////////////////////// FTP ///////////////////////////////
        public string FtpCreateVdirIIS7(string strFtpUser, string strFtpPass, string strFtpPath, string strFtpSite)
        {
            // A null argument throws a NullReferenceException here, before the try block, instead
            // of returning the parameter-error string.
            if (strFtpUser.Length == 0 || strFtpPass.Length == 0 || strFtpPath.Length == 0)
            {
                return "参数错误";
            }
            if (strFtpSite.Length == 0)
            {
                strFtpSite = "FTP_OBROVIK";
            }

            //如果目录存在先删除
            FtpDeleteVdirIIS7(strFtpUser, strFtpSite);

            // Only the catch block sets strRet, and every path inside the try returns its own
            // value directly.
            string strRet = "";
            try
            {
                using (ServerManager serverManager = ServerManager.OpenRemote("localhost"))
                {
                    // The user's directory is looked up under the site's root application "/" at
                    // the path "/" + user name, the same layout used by the delete and exists
                    // methods.
                    ApplicationCollection appList = serverManager.Sites[strFtpSite].Applications;
                    if (appList == null)
                    {
                        return "";//指定站点未找到。
                    }
                    Application app = appList["/"];
                    if (app == null)
                    {
                        return "";
                    }
                    // The result of the earlier delete is ignored, so if that delete failed to
                    // remove an existing entry, this lookup finds it and the method reports
                    // "already exists" instead of overwriting it.
                    VirtualDirectory virtDir = app.VirtualDirectories["/" + strFtpUser];
                    if (virtDir == null)
                    {
                        VirtualDirectory newVirtDir = app.VirtualDirectories.CreateElement();
                        // The credentials are stored on the virtual directory element itself,
                        // which IIS uses as the account for reaching PhysicalPath.
                        newVirtDir.UserName = strFtpUser;
                        newVirtDir.Password = strFtpPass;
                        newVirtDir.Path = "/" + strFtpUser;
                        newVirtDir.PhysicalPath = strFtpPath;
                        app.VirtualDirectories.Add(newVirtDir);
                        // Without CommitChanges the new element is lost when serverManager is
                        // disposed, because ServerManager edits only a copy of
                        // applicationHost.config.
                        serverManager.CommitChanges();
                        return "";
                    }
                    else
                    {
                        return "已经存在该虚拟目录";
                    }
                }

            }
            catch (Exception ex)
            {

                strRet = "创建FTP目录出错：" + ex.Message.ToString() + " 失败";
            }
            return strRet;
        }

        /// <summary>
        /// The create result is discarded, so only the IP and authorization outcome is returned.
        /// Unlike create, FtpSetIpSecurityIIS7 does not replace an empty site name with the
        /// default.
        /// </summary>
        public string FtpEditVdirIIS7(string strFtpUser, string strFtpPass, string strFtpPath, string strIpContent, string strIpAllowAll, string strFtpSite)
        {
            FtpCreateVdirIIS7(strFtpUser, strFtpPass, strFtpPath, strFtpSite);
            return FtpSetIpSecurityIIS7(strFtpUser, strIpContent, strIpAllowAll, strFtpSite);
        }
        /// <summary>
        /// Rewrites two sections at the location "site/user": the ipSecurity list and the
        /// authorization rules. The two blocks run one after the other, and the second runs even if
        /// the first fails.
        /// </summary>
        public string FtpSetIpSecurityIIS7(string strFtpUser, string strIpContent, string strIpAllowAll, string strFtpSite)
        {
            string strRet = "";

            // whiteList always ends up as the opposite of allowUnlisted. "true" or "1" lets every
            // address in and writes the listed addresses as deny entries; any other value denies
            // unlisted addresses and writes the listed ones as allow entries.
            string whiteList = "true";

            if (strIpAllowAll == "true" || strIpAllowAll == "1")
            {
                strIpAllowAll = "true";

                whiteList = "false";
            }
            else
            {
                strIpAllowAll = "false";
                whiteList = "true";
            }

            strIpContent = strIpContent.Replace(" ", "");
            strIpContent = strIpContent.Replace(",", "|");
            strIpContent = strIpContent.Replace("，", "|");
            strIpContent = strIpContent.Replace("||", "|");

            List<string> ipList = ObrovikCommon.SplitSection(strIpContent, '|');

            string ip = "";
            string subnetmask = "";
            try
            {
                //白名单设置-------
                using (ServerManager serverManager = ServerManager.OpenRemote("localhost"))
                {
                    Configuration config = serverManager.GetApplicationHostConfiguration();
                    // The location path "site/user" limits these rules to this user's virtual
                    // directory instead of the whole site.
                    ConfigurationSection ipSecuritySection = config.GetSection("system.ftpServer/security/ipSecurity", strFtpSite + "/" + strFtpUser);
                    ConfigurationElementCollection ipSecurityCollection = ipSecuritySection.GetCollection();

                    //清除原来的IP列表
                    ipSecurityCollection.Clear();

                    for (int i = 0; i < ipList.Count; i++)
                    {
                        // Each entry is either "ip" or "ip:mask".
                        int iLoc = ipList[i].IndexOf(':');

                        ip = "";
                        subnetmask = "";
                        if (iLoc == -1)
                        {
                            ip = ipList[i];
                        }
                        else
                        {
                            ip = ObrovikCommon.GetLeftSubstring(ipList[i], iLoc);
                            subnetmask = ObrovikCommon.GetRightSubstring(ipList[i], ipList[i].Length - iLoc - 1);

                            // A mask is kept only if it contains a dot, is longer than 6 chars and
                            // passes IsValidIP. Otherwise it is dropped and the address is added
                            // on its own.
                            if (subnetmask.IndexOf('.') != -1 && subnetmask.Length > 6)
                            {
                                if (ObrovikCommon.IsValidIP(subnetmask) == false)
                                {
                                    subnetmask = "";
                                }
                            }
                            else
                            {
                                subnetmask = "";
                            }
                        }

                        // An address that fails these checks is skipped without any message.
                        if (ip.IndexOf('.') != -1 && ip.Length > 6)
                        {
                            //验证一下IP 
                            if (ObrovikCommon.IsValidIP(ip) == true)
                            {
                                //添加
                                try
                                {
                                    ConfigurationElement elemNew = ipSecurityCollection.CreateElement("add");
                                    elemNew["ipAddress"] = ip;
                                    elemNew["allowed"] = whiteList;

                                    if (subnetmask.Length != 0)
                                    {
                                        elemNew["subnetMask"] = subnetmask;
                                    }


                                    ipSecurityCollection.Add(elemNew);
                                }
                                catch (Exception ee)
                                { }
                            }

                        }
                    }

                    // allowUnlisted is written as the string "true" or "false" that was normalized
                    // above.
                    ipSecurityCollection["allowUnlisted"] = strIpAllowAll;

                    //保存
                    serverManager.CommitChanges();

                }
            }
            catch (Exception ex)
            {
                // If the authorization block below also fails, its message overwrites this one.
                strRet = "设置FTP出错：" + ex.Message.ToString();
            }

            //登录设置权限
            try
            {
                using (ServerManager serverManager = ServerManager.OpenRemote("localhost"))
                {
                    Configuration config = serverManager.GetApplicationHostConfiguration();
                    ConfigurationSection authorizationSection = config.GetSection("system.ftpServer/security/authorization", strFtpSite + "/" + strFtpUser);
                    ConfigurationElementCollection authorizationCollection = authorizationSection.GetCollection();

                    //清除原来的
                    authorizationCollection.Clear();

                    //匿名用户
                    ConfigurationElement authoRemove = authorizationCollection.CreateElement("remove");
                    // This remove element drops the inherited rule that gives all users ("*") Read
                    // access, so the add rule below leaves only the named account with access.
                    authoRemove["users"] = "*";
                    authoRemove["roles"] = "";
                    authoRemove["permissions"] = "Read";
                    authorizationCollection.Add(authoRemove);

                    ConfigurationElement authoNew = authorizationCollection.CreateElement("add");
                    authoNew["accessType"] = "Allow";
                    authoNew["users"] = strFtpUser;
                    // The named FTP account gets both download and upload rights on its directory.
                    authoNew["permissions"] = "Read, Write";
                    authorizationCollection.Add(authoNew);


                    //保存
                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                strRet = "设置FTP出错：" + ex.Message.ToString();
            }




            // An empty result means both blocks committed without an exception.
            return strRet;
        }

        //删除FTP
        public string FtpDeleteVdirIIS7(string strFtpUser, string strFtpSite)
        {
            // A directory that does not exist is not treated as an error and returns empty, so
            // create can call this method unconditionally.
            if (strFtpUser.Length == 0)
            {
                return "参数错误";
            }
            if (strFtpSite.Length == 0)
            {
                strFtpSite = "FTP_OBROVIK";
            }

            try
            {
                using (ServerManager serverManager = ServerManager.OpenRemote("localhost"))
                {
                    ApplicationCollection appList = serverManager.Sites[strFtpSite].Applications;
                    if (appList == null)
                    {
                        return "";//指定站点未找到。
                    }
                    Application app = appList["/"];
                    if (app == null)
                    {
                        return "";
                    }
                    VirtualDirectory virtDir = app.VirtualDirectories["/" + strFtpUser];
                    if (virtDir == null)
                    {
                        return "";
                    }
                    else
                    {

                        app.VirtualDirectories.Remove(virtDir);
                        serverManager.CommitChanges();
                        return "";
                    }
                }

            }
            catch (Exception ex)
            {
            }

            // This line is reached only when an exception was thrown; the exception details are
            // dropped.
            return "删除FTP目录" + strFtpUser + "出错";
        }


        //防火墙
        public string FtpSetFirewallIIS7(string strPort)
        {
            // These defaults are written when the parsed range fails validation.
            string startport = "5000";
            string endport = "6000";
            try
            {
                //6000 - 6010
                strPort = strPort.Replace(" ", "");
                // The input must be "start-end". For example, "6000 - 6010" becomes "6000-6010",
                // iLoc is 4, the start is Substring(0,4) = "6000" and the end is Substring(5,4) =
                // "6010". Without '-', Substring(0,-1) throws and the exception message is
                // returned; non-numeric parts throw a FormatException.
                int iLoc = strPort.IndexOf("-");

                int iStartPort;
                int iEndPort = 0;
                //第一个
                iStartPort = Convert.ToInt32(strPort.Substring(0, iLoc));
                iEndPort = Convert.ToInt32(strPort.Substring(iLoc + 1, strPort.Length - iLoc - 1));

                //判断一下，第二个必须大于第一个，必须小于65536

                if (iStartPort < iEndPort && iEndPort < 65536)
                {
                    startport = iStartPort.ToString();
                    endport = iEndPort.ToString();
                }
                using (ServerManager serverManager = ServerManager.OpenRemote("localhost"))
                {
                    Configuration config = serverManager.GetApplicationHostConfiguration();
                    // firewallSupport is a server-wide section opened without a location path, so
                    // the data-channel range applies to every FTP site.
                    ConfigurationSection ftpFirewallSection = config.GetSection("system.ftpServer/firewallSupport");
                    ftpFirewallSection["lowDataChannelPort"] = startport;
                    ftpFirewallSection["highDataChannelPort"] = endport;
                    //保存
                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                return ex.Message.ToString();
            }
            return "";
        }

        /// <summary>
        /// Every failure, including a missing site or an exception, collapses to "0".
        /// </summary>
        public string FtpExistsVdirIIS7(string strFtpUser, string strFtpSite)
        {
            if (strFtpUser.Length == 0)
            {
                return "0";
            }
            if (strFtpSite.Length == 0)
            {
                strFtpSite = "FTP_OBROVIK";
            }

            try
            {
                using (ServerManager serverManager = ServerManager.OpenRemote("localhost"))
                {
                    ApplicationCollection appList = serverManager.Sites[strFtpSite].Applications;
                    if (appList == null)
                    {
                        return "0";//指定站点未找到。
                    }
                    Application app = appList["/"];
                    if (app == null)
                    {
                        return "0";
                    }
                    VirtualDirectory virtDir = app.VirtualDirectories["/" + strFtpUser];
                    if (virtDir == null)
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }

            }
            catch (Exception ex)
            {
            }

            return "0";
        }

        public string FtpGetPortIIS7(string strFtpSite = "FTP_OBROVIK")
        {
            try
            {
                using (ServerManager serverManager = ServerManager.OpenRemote("localhost"))
                {
                    BindingCollection bindList = serverManager.Sites[strFtpSite].Bindings;
                    if (bindList == null)
                    {
                        return "";//指定站点未找到。
                    }
                    string strInfo = "";
                    int i = 0;
                    for (i = 0; i < bindList.Count; i++)
                    {
                        // Only the first binding whose protocol is "ftp" (compared
                        // case-insensitively) is used.
                        if (bindList[i].Protocol.ToLower() == "ftp")
                        {
                            strInfo = bindList[i].BindingInformation;
                            break;
                        }
                    }
                    if (strInfo.Length == 0)
                    {
                        return "";//未绑定其它端口
                    }
                    // Binding information has the form "address:port:host", for example "*:21:",
                    // so the second segment is the port.
                    List<string> listValue = ObrovikCommon.SplitSection(strInfo, ':');
                    if (listValue.Count < 2)
                    {
                        return "";
                    }
                    string strPort = listValue[1];
                    return strPort;
                }

            }
            catch (Exception ex)
            {
            }

            return "";
        }

        public  string FtpSetPortIIS7(string strFtpSite, string strPort = "21")
        {
            try
            {
                // Non-numeric input throws a FormatException, which is returned as a "设置失败"
                // message. Values outside 1..65534 are silently replaced by 21.
                int iTemp = Convert.ToInt32(strPort);
                if (iTemp < 1 || iTemp > 65534)
                {
                    iTemp = 21;
                }

                using (ServerManager serverManager = ServerManager.OpenRemote("localhost"))
                {
                    BindingCollection bindList = serverManager.Sites[strFtpSite].Bindings;
                    if (bindList == null)
                    {
                        return "";//指定站点未找到。
                    }
                    string strInfo = "";
                    int iFind = -1;
                    int i = 0;
                    for (i = 0; i < bindList.Count; i++)
                    {
                        if (bindList[i].Protocol.ToLower() == "ftp")
                        {
                            strInfo = bindList[i].BindingInformation;
                            iFind = i;
                            break;
                        }
                    }
                    if (strInfo.Length == 0)
                    {
                        return "";//未绑定其它端口
                    }

                    if (iFind != -1)
                    {
                        // Rewrites the binding only when ":port:" is not already present. For
                        // example, "*:21:" with port 2121 becomes "*:2121:", and a host segment is
                        // appended if there is a third part.
                        if (strInfo.IndexOf(":" + iTemp.ToString() + ":") == -1)
                        {
                            List<string> listValue = ObrovikCommon.SplitSection(strInfo, ':');
                            if (listValue.Count >= 2)
                            {
                                strInfo = listValue[0] + ":" + iTemp.ToString() + ":";
                                if (listValue.Count >= 3)
                                {
                                    strInfo = strInfo + listValue[2];
                                }
                            }
                            // The change is committed right away and the method returns empty
                            // whether or not a rewrite was needed.
                            bindList[iFind].BindingInformation = strInfo;
                            serverManager.CommitChanges();
                        }
                        return "";
                    }

                    return strPort;
                }
            }
            catch (Exception ex)
            {
                return "设置失败：" + ex.Message.ToString();
            }
        }

        /*
         * IIS6
         */
        //创建FTP目录
        public string FtpCreateVdirIIS6(string strFtpUser, string strFtpPass, string strFtpPath, string strIpContent, string strIpAllowAll, string strFtpSite)
        {
            if (strFtpUser.Length == 0)
            {
                return "参数错误";
            }
            // The site name is upper-cased before the comparison, and the default name is replaced
            // by a fixed numeric metabase site id used in the ADSI path.
            strFtpSite = strFtpSite.ToUpper();
            if (strFtpSite == "FTP_OBROVIK")
            {
                strFtpSite = "97080222";
            }
            //如果目录存在先删除
            FtpDeleteVdirIIS6(strFtpUser, strFtpSite);

            try
            {
                DirectoryEntry ftpRootEntity = new DirectoryEntry("IIS://localhost/MSFTPSVC/" + strFtpSite + "/Root");
                DirectoryEntries ftpSiteVdir = ftpRootEntity.Children;
                // The new child takes the schema class of the site's Root entry, which is the same
                // class that delete and exists use in Find.
                DirectoryEntry newVdirEntity = ftpSiteVdir.Add(strFtpUser, ftpRootEntity.SchemaClassName.ToString());

                // The first commit creates the metabase entry before its properties are set, and
                // the second commit below saves Path and the access flags.
                newVdirEntity.CommitChanges();

                // Unlike the IIS 7 route, the physical folder is created if it does not exist.
                if (Directory.Exists(strFtpPath) == false)
                {
                    Directory.CreateDirectory(strFtpPath);
                }
                newVdirEntity.Properties["Path"].Value = strFtpPath;//指定访问目录
                newVdirEntity.Properties["AccessRead"][0] = true; //允许下载
                newVdirEntity.Properties["AccessWrite"][0] = true;//允许上传

                newVdirEntity.CommitChanges();
                ftpRootEntity.Dispose();

                #region 增加IP安全设置

                // Here only "false" or "0" turns the flag off; any other value, including empty,
                // leaves it true.
                bool bwhiteList = true;
                strIpAllowAll = strIpAllowAll.ToLower();
                if (strIpAllowAll == "false" || strIpAllowAll == "0")
                {
                    bwhiteList = false;
                }
                try
                {
                    strIpContent = strIpContent.Replace('\n', ';');
                    strIpContent = strIpContent.Replace(',', ';');
                    strIpContent = strIpContent.Replace(";;", ";");

                    if (strIpContent.Length != 0)
                    {
                        // The split strings are copied into an object array, which is the form the
                        // IP helper takes.
                        string[] arrayIP = strIpContent.Split(new char[] { ';' });
                        object[] obj = new object[arrayIP.Length];

                        int ii = 0;
                        foreach (string s in arrayIP)
                        {
                            obj[ii] = s;
                            ii++;
                        }
                        ObrovikCommon.ObrovikIis6SetIp(newVdirEntity, bwhiteList, obj);
                    }
                    else
                    {
                        // Empty content passes null instead of an empty array.
                        ObrovikCommon.ObrovikIis6SetIp(newVdirEntity, bwhiteList, null);
                    }
                }
                catch (Exception ex)
                {
                    // By this point the virtual directory has already been committed, so an IP
                    // failure returns a message while the directory itself remains.
                    return ex.Message.ToString();
                }

                #endregion

                return "";

            }
            catch (Exception ex)
            {
                return ex.Message.ToString();
            }
        }

        //修改FTP
        public string FtpEditVdirIIS6(string strFtpUser, string strFtpPass, string strFtpPath, string strIpContent, string strIpAllowAll, string strFtpSite)
        {
            // Because create deletes first, an edit fully rebuilds the entry and its IP settings.
            return FtpCreateVdirIIS6(strFtpUser, strFtpPass, strFtpPath, strIpContent, strIpAllowAll, strFtpSite);

        }

        //删除FTP
        public string FtpDeleteVdirIIS6(string strFtpUser, string strFtpSite)
        {
            if (strFtpUser.Length == 0)
            {
                return "参数错误";
            }
            strFtpSite = strFtpSite.ToUpper();
            if (strFtpSite == "FTP_OBROVIK")
            {
                strFtpSite = "97080222";
            }
            try
            {
                DirectoryEntry tmpEntity = new DirectoryEntry("IIS://localhost/MSFTPSVC/" + strFtpSite + "/Root");
                DirectoryEntries ftpSiteVdir = tmpEntity.Children;
                // The entry is found by user name and the Root schema class; any failure returns
                // the exception message, which create ignores.
                ftpSiteVdir.Remove(ftpSiteVdir.Find(strFtpUser, tmpEntity.SchemaClassName.ToString()));
                tmpEntity.CommitChanges();
                tmpEntity.Dispose();
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message.ToString();
            }

        }

        //判断是否可以访问目录
        public string FtpExistsVdirIIS6(string strFtpUser, string strFtpSite)
        {
            // Unlike the IIS 7 version, an empty site name returns "0" and does not fall back to
            // the default site.
            if (strFtpUser.Length == 0 || strFtpSite.Length == 0)
            {
                return "0";
            }
            string strRet = "0";
            strFtpSite = strFtpSite.ToUpper();
            if (strFtpSite == "FTP_OBROVIK")
            {
                strFtpSite = "97080222";
            }
            try
            {
                DirectoryEntry tmpEntity = new DirectoryEntry("IIS://localhost/MSFTPSVC/" + strFtpSite + "/Root");
                DirectoryEntries ftpSiteVdir = tmpEntity.Children;

                // Any exception from the lookup also maps to "0" in the catch block below.
                if (ftpSiteVdir.Find(strFtpUser, tmpEntity.SchemaClassName.ToString()) == null)
                {
                    strRet = "0";
                }
                else
                {
                    strRet = "1";
                }
                tmpEntity.Dispose();
                return strRet;
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        //获取IIS6端口
        public string FtpGetPortIIS6(string strFtpSite)
        {
            return "";
        }
        //设置IIS6端口
        public  string FtpSetPortIIS6(string strFtpSite, string strPort = "21")
        {
            return "null";
        }
    }
}
