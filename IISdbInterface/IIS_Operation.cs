/*
 * Reads and changes IIS sites, application pools, bindings and per-site configuration through
 * Microsoft.Web.Administration, and reports results as strings. Read methods look a site up by
 * name, pull one configuration section each and flatten it into pipe-separated text or hand-built
 * JSON. In that text backslashes become "//" and double quotes are removed. Write methods pass
 * their arguments to IISCore, SSLCore, FtpCore or ApplicationPoolCore and then commit the
 * ServerManager; most of them treat an empty string as success and any other text as a message.
 * Site creation runs the create, FTP, edit and start steps in that order and then labels the
 * combined messages ok: or err:.
 */
#region
using System;
using Microsoft.Web.Administration;
#endregion

namespace IIS_DB
{
    /// <summary>
    /// Holds one ServerManager per instance for reads and most writes; ObrovikSiteEdit and
    /// ObrovikSetSitePool open and dispose a ServerManager of their own instead.
    /// </summary>
    public class IIS_Operation
    {
        /// <summary>
        /// Shared handle to the IIS configuration. Methods check it for null before use, and
        /// OBROVIK_SetSiteState is the only one that creates a new one when it is null.
        /// </summary>
        ServerManager iisManager = null;
        public IIS_Operation()
        {
            // Created once here, so the methods that use the field all share this ServerManager
            // and its uncommitted changes until CommitChanges is called.
            iisManager = new ServerManager();
        }

        #region 内部子函数

        #region 判断站点是否是ftp站点
        //-----------------------------------------------------------------------------------------
        private bool Obrovik_IsFtpSite(string strName)
        {
            // Becomes true when any binding of the named site uses ftp in one of the three
            // spellings tested below; a protocol written "fTp", for example, does not match. A
            // failed lookup or any other exception inside the try leaves it false.
            bool bRet = false;
            try
            {
                if (iisManager != null)
                {
                    foreach (Microsoft.Web.Administration.Binding obind in iisManager.Sites[strName].Bindings)
                    {
                        if (obind.Protocol.ToString() == "ftp" || obind.Protocol.ToString() == "Ftp" ||
                            obind.Protocol.ToString() == "FTP")
                        {
                            bRet = true;
                            // The first FTP binding settles the answer, so the loop stops there.
                            break;
                        }
                    }
                }
            }
            catch (Exception) {}

            return bRet;
        }
        #endregion

        #region 获取转向地址
        //-----------------------------------------------------------------------------------------
        private string OBROVIK_GetSite301(string strSiteName)
        {
            // Holds the httpRedirect destination for the site, or an empty string when the manager
            // is null, the section or attribute cannot be read, or any call throws.
            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration config = iisManager.GetApplicationHostConfiguration();
                    // The site name is passed as the location path, so the section is read as it
                    // applies to that site rather than at server level.
                    Microsoft.Web.Administration.ConfigurationSection hSec = config.GetSection("system.webServer/httpRedirect", strSiteName);
                    strRet = hSec.GetAttributeValue("destination").ToString();
                    // Quotes are stripped because the value is later placed between double quotes
                    // in the JSON that OBROVIK_GetSiteInfo builds by hand; each reader below ends
                    // the same way.
                    strRet = strRet.Replace("\"", "");
                }
            }
            catch (Exception) {}

            return strRet;
        }
        #endregion

        #region 获取错误路径
        //-----------------------------------------------------------------------------------------
        private string OBROVIK_GetSite404(string strSiteName)
        {
            // Collects the path of every httpErrors entry whose statusCode is 404. Matching paths
            // are appended one after another with no separator, so two matches give a single
            // joined string.
            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration config = iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection hSec = config.GetSection(
                        "system.webServer/httpErrors", strSiteName);

                    // GetCollection without a name returns the section's default collection, which
                    // here holds the error entries; defaultDocument further down needs the named
                    // "files" collection instead.
                    Microsoft.Web.Administration.ConfigurationElementCollection errorCol = hSec.GetCollection();

                    int iCount = errorCol.Count;
                    for (int i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ConfigurationElement oError = errorCol[i];

                        // statusCode is compared as text, so only an entry whose value prints
                        // exactly as "404" counts.
                        if (oError.Attributes["statusCode"].Value.ToString() == "404")
                        {
                            strRet += oError.GetAttributeValue("path");
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure part way through throws away anything already collected, so the caller
                // gets either the full result or an empty string.
                strRet = "";
            }

            if (strRet.Length > 0)
            {
                string[] sArray = strRet.Split('\\');
                strRet = "";
                for (int i = 0; i < sArray.Length; i++)
                {
                    strRet += sArray[i];
                    if (sArray.Length - i != 1)
                    {
                        strRet += "//";
                    }
                }
            }
            strRet = strRet.Replace("\"", "");

            return strRet;
        }
        #endregion

        #region 获取您限IP
        //-----------------------------------------------------------------------------------------
        private string OBROVIK_GetIPSec(string strSiteName, out string strBool)
        {
            string strRet = "";
            string strRetBool = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration config = iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection hSec = config.GetSection(
                        "system.webServer/security/ipSecurity", strSiteName);

                    Microsoft.Web.Administration.ConfigurationElementCollection ipCol = hSec.GetCollection();

                    int iCount = ipCol.Count;
                    for (int i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ConfigurationElement oElem = ipCol[i];
                        string strIP = oElem.GetAttributeValue("ipAddress").ToString();
                        string strMask = oElem.GetAttributeValue("subnetMask").ToString();
                        strRet += strIP + ":" + strMask;
                        // The count check puts "|" between entries but not after the last one.
                        if (iCount - i != 1)
                        {
                            strRet += "|";
                        }
                        strRetBool = oElem.GetAttributeValue("allowed").ToString();
                    }
                }
            }
            catch (Exception)
            {}
            // The out value is assigned after the try, so it is set even when reading threw.
            // Unlike the 404 reader, entries appended before a failure are kept in strRet.
            strBool = strRetBool;
            strRet = strRet.Replace("\"", "");
            return strRet;
        }
        #endregion

        #region 获取默认文档
        //-----------------------------------------------------------------------------------------
        private string OBROVIK_GetSiteDoc(string strSiteName)
        {
            // Joins the file names of the site's defaultDocument "files" collection with "|" in
            // collection order, e.g. "index.html|default.aspx". An exception keeps whatever names
            // were appended before it.
            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    //获取节
                    Microsoft.Web.Administration.Configuration config = iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection setupSec = config.GetSection(
                        "system.webServer/defaultDocument", strSiteName);

                    Microsoft.Web.Administration.ConfigurationElementCollection docCol = setupSec.GetCollection("files");

                    int iCount = docCol.Count;
                    for (int i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ConfigurationElement oDoc = docCol[i];
                        strRet += oDoc.GetAttributeValue("value").ToString();
                        if (iCount - i != 1)
                        {
                            strRet += "|";
                        }
                    }
                }
            }
            catch (Exception)
            {}
            strRet = strRet.Replace("\"", "");
            return strRet;
        }
        #endregion

        #region 获取脚本引擎
        //-----------------------------------------------------------------------------------------
        private string OBROVIK_GetScript(string strSiteName)
        {
            // Scans the site's handler mappings and records each one whose path is exactly
            // "*.php", "*.asp" or "*.aspx" as type,name followed by "|". The result therefore
            // keeps a trailing pipe; one PHP handler gives "php,NAME|".
            string strScript = "";
            string strPath = "";
            string strProcess = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration config = iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection setupSec = config.GetSection("system.webServer/handlers", strSiteName);
                    Microsoft.Web.Administration.ConfigurationElementCollection handlerCol = setupSec.GetCollection();

                    foreach (Microsoft.Web.Administration.ConfigurationElement oHandler in handlerCol)
                    {
                        strPath = (string)oHandler.GetAttributeValue("path");
                        // Matching is exact and case-sensitive, so a handler path of "*.PHP" or
                        // "*.php5" is not recorded.
                        if (strPath == "*.php")
                        {
                            strProcess = (string)oHandler.GetAttributeValue("name");
                            strScript += "php," + strProcess + "|";
                        }
                        else if (strPath == "*.asp")
                        {
                            strProcess = (string)oHandler.GetAttributeValue("name");
                            strScript += "asp," + strProcess + "|";
                        }
                        else if (strPath == "*.aspx")
                        {
                            strProcess = (string)oHandler.GetAttributeValue("name");
                            strScript += "aspx," + strProcess + "|";
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            strScript = strScript.Replace("\"", "");

            return strScript;
        }

        public string OBROVIK_GetPHP(string strSiteName)
        {
            // Unlike the other readers this method is public. It matches any handler whose path
            // contains "php" anywhere and keeps the scriptProcessor of the last match, so with
            // several PHP mappings the later one wins.
            string strPhp = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration config = iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection setupSec = config.GetSection("system.webServer/handlers", strSiteName);
                    Microsoft.Web.Administration.ConfigurationElementCollection handlerCol = setupSec.GetCollection();

                    foreach (Microsoft.Web.Administration.ConfigurationElement oHandler in handlerCol)
                    {
                        string strPath = oHandler.GetAttributeValue("path").ToString();
                        if (strPath.IndexOf("php") != -1)
                        {
                            strPhp = oHandler.GetAttributeValue("scriptProcessor").ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            if (strPhp.Length > 0)
            {
                string[] sArray = strPhp.Split('\\');
                int iCount = sArray.Length;
                strPhp = "";
                for (int i = 0; i < iCount; i++)
                {
                    strPhp += sArray[i];
                    if (iCount - i != 1)
                    {
                        strPhp += "//";
                    }
                }
            }
            strPhp = strPhp.Replace("\"", "");

            return strPhp;
        }
        #endregion

        #region 获取证书信息
        //-----------------------------------------------------------------------------------------
        private string OBROVIK_GetSSLInfo(string strSiteName, out string strSSLDom)
        {
            // Finds the first binding with an endpoint on port 443. Its certificate hash is
            // returned as uppercase hex, two digits per byte, and strSSLDom receives that
            // binding's host part. Both stay empty when the site has no such binding.
            string strReSSL = "";
            strSSLDom = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Site oSite = iisManager.Sites[strSiteName];

                    int iSSLCount = oSite.Bindings.Count;
                    for (int s = 0; s < iSSLCount; s++)
                    {
                        Microsoft.Web.Administration.Binding oBind = oSite.Bindings[s];
                        if (oBind.EndPoint != null && oBind.EndPoint.Port == 443)
                        {
                            //证书
                            for (int h = 0; h < oBind.CertificateHash.Length; h++)
                            {
                                // Convert.ToString with base 16 gives lowercase digits without
                                // padding, so byte 0x0A comes out as "a". Upper-casing and the
                                // zero pad below turn it into "0A", and bytes 0x0A and 0xFF
                                // together give "0AFF".
                                string strChar = Convert.ToString(oBind.CertificateHash[h], 16);
                                strChar = strChar.ToUpper();
                                if (strChar.Length == 1)
                                {
                                    strChar = "0" + strChar;
                                }
                                strReSSL += strChar;
                            }
                            //域名
                            string[] sArray = oBind.BindingInformation.Split(':');

                            if (sArray.Length == 3)
                            {
                                strSSLDom = sArray[2];
                            }
                            // Only the first port-443 binding is reported, even if the site has
                            // several.
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            strReSSL = strReSSL.Replace("\"", "");

            return strReSSL;
        }
        #endregion

        #region 获取FTP用户
        //-----------------------------------------------------------------------------------------
        private string OBROVIK_GetFTPUser(string strSiteName)
        {
            // Reads the userName attribute of system.webServer anonymousAuthentication for the
            // site and reports it as the site's FTP user. Any failure leaves an empty string.
            string strFtpUser = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration config = iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection setupSec = config.GetSection(
                        "system.webServer/security/authentication/anonymousAuthentication", strSiteName);

                    strFtpUser = setupSec.GetAttribute("userName").Value.ToString();
                }
            }
            catch (Exception)
            {
            }

            strFtpUser = strFtpUser.Replace("\"", "");

            return strFtpUser;
        }
        #endregion

        #endregion

        #region 外部参数
        //-----------------------------------------------------------------------------------------
        // 返回站点状态
        // state	0 未运行	1 运行中	2 站点不存在
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_GetSiteState(string strSiteName)
        {
            // Starts at "2" (no such site) and keeps that value when the manager is null, the
            // lookup returns null or a call throws, so an error reads the same as a missing site.
            string strRetState = "2";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Site oSite = iisManager.Sites[strSiteName];

                    if (oSite != null)
                    {
                        // A site that is still Starting counts as running; Stopping, Stopped and
                        // Unknown all map to "0".
                        if (oSite.State == Microsoft.Web.Administration.ObjectState.Starting ||
                            oSite.State == Microsoft.Web.Administration.ObjectState.Started)
                        {
                            strRetState = "1"; // obrovik_网站运行
                        }
                        else
                        {
                            strRetState = "0"; // obrovik_网站不是运行中，停止状态
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return strRetState;
        }
        //-----------------------------------------------------------------------------------------
        // 获取asp.net版本
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_GetPoolInfo()
        {
            // Builds {"pool":[...]} by hand with one object per application pool. Each object
            // holds the pool's name, managed runtime version, pipeline mode and 32-bit flag. The
            // enum and the bool print through ToString, e.g. "mode":"Integrated","bit":"False".
            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    strRet += "{\"pool\":[";
                    int iCount = iisManager.ApplicationPools.Count;
                    for (int i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ApplicationPool oPool = iisManager.ApplicationPools[i];
                        strRet += "{";
                        strRet += "\"name\":\"" + oPool.Name + "\",";
                        strRet += "\"ver\":\"" + oPool.ManagedRuntimeVersion + "\",";
                        strRet += "\"mode\":\"" + oPool.ManagedPipelineMode + "\",";
                        strRet += "\"bit\":\"" + oPool.Enable32BitAppOnWin64 + "\"";
                        strRet += "}";
                        // Commas go between pool objects but not after the last one, so the array
                        // stays well formed.
                        if (iCount - i != 1)
                        {
                            strRet += ",";
                        }
                    }
                    // The opening and closing brackets are both inside the null check, so a null
                    // manager returns an empty string rather than an empty list.
                    strRet += "]}";
                }
            }
            catch (Exception e)
            {
                // The exception message is appended after whatever JSON was already written, and
                // the array is not closed.
                strRet += e.Message.ToString();
            }
            return strRet;
        }
        //-----------------------------------------------------------------------------------------
        // 获取站点集合
        // strRet = 是站点集合（json数组）
        // bStart = true 表示获取为开启的站点
        // bStart = false 表示获取为停止的站点
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_GetSiteInfo(bool bStart)
        {
            // Builds {"site":[...]} by hand from each non-FTP site that passes the state filter.
            // Each object carries limits, redirect, error page, default documents, IP rules,
            // handlers, PHP path, certificate, pool, physical path and bindings, gathered through
            // the private readers above. Any exception replaces the whole result with the bare
            // exception message.
            string strRet = "";
            try
            {
                // The opening text is written before the manager check, so a null manager still
                // yields {"site":[]}.
                strRet += "{\"site\":[";
                if (iisManager != null)
                {
                    // bFirst records whether an object has been written yet, and a comma is placed
                    // before every object but the first. The filtering continue statements come
                    // before that check, so skipped sites never emit a comma.
                    bool bFirst = false;
                    for (int i = 0; i < iisManager.Sites.Count; i++)
                    {
                        Microsoft.Web.Administration.Site oSite = iisManager.Sites[i];
                        string strSiteName = oSite.Name;

                        //判断是否是FTP站点
                        if (Obrovik_IsFtpSite(strSiteName))
                        {
                            // FTP sites are left out of both listings.
                            continue;
                        }

                        //取正在运行中的站点
                        if (bStart)
                        {
                            // With bStart true, only Started or Starting sites are kept.
                            if (oSite.State != Microsoft.Web.Administration.ObjectState.Starting &&
                                oSite.State != Microsoft.Web.Administration.ObjectState.Started)
                            {
                                continue;
                            }
                        }
                        //取没有启动的站点
                        else
                        {
                            // With bStart false, a site must be Stopped or Stopping and must also
                            // pass the name test below; a stopped site without the marker is not
                            // listed.
                            if (iisManager.Sites[i].State != Microsoft.Web.Administration.ObjectState.Stopped &&
                                iisManager.Sites[i].State != Microsoft.Web.Administration.ObjectState.Stopping)
                            {
                                continue;
                            }
                            // The substring test is case-sensitive: "shop_ObrovikImported2"
                            // passes, while "shop_obrovikimported" does not.
                            if (strSiteName.IndexOf("_ObrovikImported") == -1)
                            {
                                continue;
                            }
                        }

                        if (bFirst)
                        {
                            strRet += ",";
                        }
                        else
                        {
                            bFirst = true;
                        }

                        // Every field before "bind" ends with a comma, and the bind array closes
                        // the object, so new fields must go before it.
                        strRet += "{";
                        //站点名称
                        strRet += "\"name\":\"" + strSiteName.ToString() + "\",";
                        //站点ID
                        strRet += "\"id\":\"" + oSite.Id + "\",";
                        //服务启动后自动启动Web 服务器实例
                        strRet += "\"serverautostart\":\"" + oSite.ServerAutoStart + "\",";
                        //FTP用户
                        string strFtpUser = OBROVIK_GetFTPUser(strSiteName);
                        strRet += "\"ftpuser\":\"" + strFtpUser + "\",";
                        //站点参数
                        Microsoft.Web.Administration.SiteLimits osl = iisManager.Sites[strSiteName].Limits;
                        // Limits print through default ToString. ConnectionTimeout is a TimeSpan,
                        // so two minutes appears as "00:02:00".
                        strRet += "\"maxBandwidth\":\"" + osl.MaxBandwidth + "\",";
                        strRet += "\"maxConnections\":\"" + osl.MaxConnections + "\",";
                        strRet += "\"connectionTimeout\":\"" + osl.ConnectionTimeout + "\",";
                        //获取重定向
                        string str301 = OBROVIK_GetSite301(strSiteName);
                        strRet += "\"301\":\"" + str301 + "\",";
                        //错误页面
                        string str404 = OBROVIK_GetSite404(strSiteName);
                        strRet += "\"404\":\"" + str404 + "\",";
                        //文档
                        string strDoc = OBROVIK_GetSiteDoc(strSiteName);
                        strRet += "\"doc\":\"" + strDoc + "\",";
                        //允许或拒绝的IP地址列表
                        string strIpBool = "";
                        // ipbool is written even when ipsec is empty; it is then an empty string.
                        string strIp = OBROVIK_GetIPSec(strSiteName, out strIpBool);
                        strRet += "\"ipsec\":\"" + strIp + "\",";
                        strRet += "\"ipbool\":\"" + strIpBool + "\",";
                        //脚本引擎
                        string strScript = OBROVIK_GetScript(strSiteName);
                        strRet += "\"script\":\"" + strScript + "\",";
                        //PHP引擎版本
                        string strPhp = OBROVIK_GetPHP(strSiteName);
                        // php holds the last script processor path found, while script lists the
                        // matching handler names; the two come from separate scans of the same
                        // handlers section.
                        strRet += "\"php\":\"" + strPhp + "\",";
                        //SSL证书
                        string strssl = "";
                        string strSSLDom = "";
                        strssl = OBROVIK_GetSSLInfo(strSiteName, out strSSLDom);
                        strRet += "\"ssl\":\"" + strssl + "\",";
                        strRet += "\"ssldom\":\"" + strSSLDom + "\",";

                        //获取网站应用程序
                        if (iisManager.Sites[strSiteName].Applications.Count > 0)
                        {
                            // Only the first application is read. applicationPool and physicalPath
                            // are both omitted when the site has no application, and physicalPath
                            // alone is omitted when that application has no virtual directory.
                            Microsoft.Web.Administration.Application oApp = iisManager.Sites[strSiteName].Applications[0];
                            strRet += "\"applicationPool\":\"" + oApp.ApplicationPoolName + "\",";
                            //获取物理路径
                            if (oApp.VirtualDirectories.Count > 0)
                            {
                                Microsoft.Web.Administration.VirtualDirectory hVd = oApp.VirtualDirectories[0];
                                string[] sArray = hVd.PhysicalPath.Split('\\');
                                string strPath = "";
                                for (int v = 0; v < sArray.Length; v++)
                                {
                                    strPath += sArray[v];
                                    if (sArray.Length - v != 1)
                                    {
                                        strPath += "//";
                                    }
                                }
                                strRet += "\"physicalPath\":\"" + strPath + "\",";
                            }
                        }

                        //获取站点绑定信息  
                        strRet += "\"bind\":[";
                        int iBindCount = iisManager.Sites[strSiteName].Bindings.Count;
                        bool bFirstBind = false;
                        for (int s = 0; s < iBindCount; s++)
                        {
                            if (bFirstBind)
                            {
                                strRet += ",";
                            }
                            strRet += "{";
                            bFirstBind = true;
                            Microsoft.Web.Administration.Binding oBind = iisManager.Sites[strSiteName].Bindings[s];
                            if (oBind.EndPoint != null)
                            {
                                string[] sArray = oBind.BindingInformation.Split(':');
                                if (sArray.Length == 3)
                                {
                                    strRet += "\"ip\":\"" + sArray[0] + "\",";
                                    strRet += "\"port\":\"" + sArray[1] + "\",";
                                    strRet += "\"dom\":\"" + sArray[2] + "\"";
                                }
                            }
                            strRet += "}";

                        }
                        strRet += "]";
                        //-----------------------------------------------------

                        strRet += "}";
                    }
                }
                strRet += "]}";
            }
            catch (Exception e)
            {
                strRet = e.Message.ToString();
            }
            return strRet;
        }
        #endregion

        #region 公开接口
        //-----------------------------------------------------------------------------------------
        //设置网站状态,参数：站点名称，开启关闭标志
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_SetSiteState(string strSiteName, string strStartFlag = "Start")
        {
            // Only a non-empty name is checked here. strStartFlag is passed to
            // IISCore.SITE_SetState unchanged and defaults to "Start".
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }

            try
            {
                // This is the only place that rebuilds the shared manager when it is missing.
                if (iisManager == null)
                {
                    iisManager = new ServerManager();
                }

                IISCore iisFunc = new IISCore(iisManager);

                // A missing site returns text containing 错误, which OBROVIK_SiteCreate treats as a
                // failure.
                if (iisFunc.SITE_IsExists(strSiteName))
                {
                    string strRet = iisFunc.SITE_SetState(strSiteName, strStartFlag);
                    // An empty string from SITE_SetState is the only case that commits; any other
                    // returned text is handed back without committing.
                    if (strRet.Length == 0)
                    {
                        iisManager.CommitChanges();
                    }
                    return strRet;
                }
                return "站点不存在_错误";
            }
            catch (Exception e)
            {
                return "设置网站状态异常：" + e.Message.ToString();
            }
        }
        //-----------------------------------------------------------------------------------------
        // 修改站点名称
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_SiteChangeName(string strOldSiteName, string strNewSiteName)
        {
            // Both names must be non-empty. The rename is committed whatever text SITE_SetSiteName
            // returns, and a null manager returns an empty string without calling it.
            if (strOldSiteName.Length == 0 || strNewSiteName.Length == 0)
            {
                return "参数错误";
            }

            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    IISCore iisFunc = new IISCore(iisManager);
                    strRet = iisFunc.SITE_SetSiteName(strOldSiteName, strNewSiteName);
                    iisManager.CommitChanges();
                }
                return strRet;
            }
            catch (Exception e)
            {
                return "修改网站名称异常：" + e.Message.ToString() + "失败";
            }
        }
        //-----------------------------------------------------------------------------------------
        // 判断站点是否存在
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_IsSite(string strSiteName)
        {
            // Returns "1" when a site with that name exists and "0" when the lookup gives null. A
            // null manager gives an empty string, and a throwing lookup gives a failure message.
            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Site oSite = iisManager.Sites[strSiteName];
                    if (oSite != null)
                    {
                        strRet = "1";
                    }
                    else
                    {
                        strRet = "0";
                    }
                }
                return strRet;
            }
            catch (Exception e)
            {
                return "修改网站名称异常：" + e.Message.ToString() + "失败";
            }
        }
        //-----------------------------------------------------------------------------------------
        // 添加证书
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_SiteAddSSL(string siteName, string strDomain, string strCertHash)
        {
            // Only a 40-character hash string is accepted, which is what 20 hash bytes at two hex
            // digits each produce, the same form OBROVIK_GetSSLInfo returns. strDomain is not
            // checked.
            if (siteName.Length <= 0)
            {
                return "参数错误。";
            }
            if (strCertHash.Length != 40)
            {
                return "参数错误。";
            }

            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    SSLCore sslFunc = new SSLCore(iisManager);
                    strRet = sslFunc.SiteAddSSL(siteName, strDomain, strCertHash);
                    // CommitChanges runs regardless of the text SiteAddSSL returns, and that text
                    // is then passed back.
                    iisManager.CommitChanges();
                }
                return strRet;
            }
            catch (Exception e)
            {
                return "添加证书异常：" + e.Message.ToString();
            }
        }
        //-----------------------------------------------------------------------------------------
        // 删除站点
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_SiteDelete(string strSiteName)
        {
            // Returns an empty string once the delete call and the commit finish, and also when
            // the manager is null; only an exception produces a message.
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            try
            {
                if (iisManager != null)
                {
                    IISCore iisFunc = new IISCore(iisManager);
                    iisFunc.SITE_DeleteSite(strSiteName);
                    iisManager.CommitChanges();
                }
                return "";
            }
            catch (Exception e)
            {
                return "删除异常：" + e.Message.ToString();
            }
        }
        //-----------------------------------------------------------------------------------------
        // 获取停止的站点
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_GetStopSiteInfo()
        {
            string strRet = "";
            try
            {
                strRet += "{\"site\":[";
                if (iisManager != null)
                {
                    bool bFirst = false;
                    for (int i = 0; i < iisManager.Sites.Count; i++)
                    {
                        string strSiteName = (iisManager.Sites[i]).Name;

                        //判断是否是FTP站点
                        if (Obrovik_IsFtpSite(strSiteName))
                        {
                            continue;
                        }

                        if (iisManager.Sites[i].State != Microsoft.Web.Administration.ObjectState.Stopped &&
                            iisManager.Sites[i].State != Microsoft.Web.Administration.ObjectState.Stopping)
                        {
                            continue;
                        }

                        if (strSiteName.IndexOf("_ObrovikImported") == -1)
                        {
                            continue;
                        }

                        if (bFirst)
                        {
                            strRet += ",";
                        }
                        else
                        {
                            bFirst = true;
                        }

                        strRet += "{";
                        //站点名称
                        strRet += "\"name\":\"" + strSiteName.ToString() + "\",";
                        //获取物理路径
                        int iAppCount = iisManager.Sites[strSiteName].Applications.Count;
                        // spath is omitted when the site has no application or its first
                        // application has no virtual directory.
                        if (iAppCount != 0)
                        {
                            Microsoft.Web.Administration.Application oApp = iisManager.Sites[strSiteName].Applications[0];
                            if (oApp.VirtualDirectories.Count != 0)
                            {
                                Microsoft.Web.Administration.VirtualDirectory hVd = oApp.VirtualDirectories[0];
                                string[] sArray = hVd.PhysicalPath.Split('\\');
                                string strPath = "";
                                for (int v = 0; v < sArray.Length; v++)
                                {
                                    strPath += sArray[v];
                                    if (sArray.Length - v != 1)
                                    {
                                        strPath += "//";
                                    }
                                }
                                strRet += "\"spath\":\"" + strPath + "\",";
                            }
                        }
                        //获取站点绑定信息  
                        strRet += "\"bind\":[";
                        int iBindCount = iisManager.Sites[strSiteName].Bindings.Count;
                        for (int s = 0; s < iBindCount; s++)
                        {
                            strRet += "{";
                            Microsoft.Web.Administration.Binding oBind = iisManager.Sites[strSiteName].Bindings[s];
                            // There is no endpoint check here: every binding is split, and one
                            // that does not give three parts is written with an empty dom.
                            string[] sArray = oBind.BindingInformation.Split(':');
                            if (sArray.Length == 3)
                            {
                                strRet += "\"dom\":\"" + sArray[2] + ":" + sArray[1] + "\"";
                            }
                            else
                            {
                                strRet += "\"dom\":\"\"";
                            }
                            strRet += "}";
                            // Commas are placed by position in the count rather than by a first
                            // flag, so every binding object, including one with an empty dom, is
                            // separated correctly.
                            if (iBindCount - s != 1)
                            {
                                strRet += ",";
                            }
                        }
                        strRet += "]";
                        //-----------------------------------------------------
                        strRet += "}";
                    }
                }
                strRet += "]}";
            }
            catch (Exception e)
            {
                // On failure the whole result becomes the exception message followed by 失败.
                strRet = e.Message.ToString() + "失败";
            }
            return strRet;
        }
        //-----------------------------------------------------------------------------------------
        // 获取ASP.NET 版本
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_GetNetVer()
        {
            // Reports the CLR version of the process running this code, not the runtime versions
            // set on application pools; OBROVIK_GetPoolInfo reports those.
            return System.Environment.Version.ToString();
        }
        //-----------------------------------------------------------------------------------------
        // 获取站点ID
        //-----------------------------------------------------------------------------------------
        public string OBROVIK_GetSiteIDByName(string strSiteName)
        {
            // Returns the numeric site ID as text. It is an empty string when the manager is null
            // or no site has that name, and an exception appends its message followed by " 失败".
            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    Microsoft.Web.Administration.Site oSite = iisManager.Sites[strSiteName];
                    if (oSite != null)
                    {
                        strRet = oSite.Id.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                strRet += e.Message.ToString() + " 失败";
            }

            return strRet;
        }
        #endregion

        #region 创建站点
        //内部函数
        //iis的FTP没有IP安全项设置
        //strUser创建的FTP用户
        //strPass 创建的FTP用户的密码
        //strPath 分配的磁盘路径
        //strIpContent IP安全项设置 (可为空)
        //strIpAllowAll 留空  应该是与IP安全项有关的，我们目前iis的FTP没有IP安全项设置，你们也不用设置
        //strFtpSite iis的FTP站点名
        //----------------------------------
        private string OBROVIK_FtpEditVdir(
            string strFtpUser,
            string strFtpPass,
            string strFtpPath,
            string strIpContent,
            string strIpAllowAll,
            string strFtpSite)
        {
            // A user name is required, and an empty FTP site name falls back to "FTP_OBROVIK".
            // ObrovikCommon.IsIIS6 picks the branch: the IIS6 call takes the IP settings directly,
            // while the other branch creates the directory first and applies IP settings in a
            // separate call.
            if (strFtpUser.Length == 0)
            {
                return "参数错误";
            }
            if (strFtpSite.Length == 0)
            {
                strFtpSite = "FTP_OBROVIK";
            }

            if (ObrovikCommon.IsIIS6())
            {
                if (strFtpSite.ToUpper() == "FTP_OBROVIK")
                {
                    // On the IIS6 branch the default name, compared case-insensitively, is swapped
                    // for a fixed site identifier before the call.
                    strFtpSite = "97080222";
                }

                FtpCore ftpFunc = new FtpCore();

                return ftpFunc.FtpCreateVdirIIS6(strFtpUser, strFtpPass, strFtpPath,
                    strIpContent, strIpAllowAll, strFtpSite);
            }

            FtpCore ftpFuncD = new FtpCore();
            // Only the text from FtpCreateVdirIIS7 is returned. The IP security call is made as a
            // statement, so only an exception from it reaches the caller.
            string str = ftpFuncD.FtpCreateVdirIIS7(strFtpUser, strFtpPass, strFtpPath, strFtpSite);
            ftpFuncD.FtpSetIpSecurityIIS7(strFtpUser, strIpContent, strIpAllowAll, strFtpSite);
            return str;
        }
        //--------------------------------------------------------------------------
        // strSiteName 要创建的网站名
        // strUser iis用户名,即FTP用户名
        // strPass iis密码，即FTP的密码
        // strPath 网站真实目录（服务器路径）
        // strRootPath 共享路径，比如 DNS的系统路径 (留空则当前路径)
        // strScript 脚本语言asp,php,net 分别为 1,2,4 相加
        // strPhpPath php执行引擎路径 (如:d://php//php-cgi.exe) 多个以"|"分隔
        // strAspxVer aspx程序版本号  如（v4.0）
        // strPoolName 程序池名 （留空则是以emame作为程序池名）
        // strPoolClassicMode 程序池是否classic模式
        // strPool32Bit 程序池是否启用 32 位应用程序
        // strDomains 域名,默认第一个为主域名 多个用|分隔 不带端口 如：www.aa.com|aa.com
        // strDefaultDoc 默认文档 多个以"|"分隔
        // strRedir301 301转向地址
        // strErr404 自定义404页面
        // strIisLinkNum 最大连接数，留空则为默认:4294967295
        // strBandWidth 网站带宽,(K为单位比如20000K,留空为不限制)
        // strSpace 网站磁盘空间(留空为不限制。只能是数字)
        // strIpContent IP访问规则 多个以"|"分隔 如:127.0.0.1:255.255.255.255|172.30.168.69:255.255.255.255
        // strIpAllowAll 1表示允许访问的IP列表  0表示拒绝访问的IP列表
        // strIsSubSite 创建虚拟目录
        //--------------------------------------------------------------------------
        public string OBROVIK_SiteCreate(string strSiteName,// 要创建的网站名
            string strUser,
            string strPass,
            string strPath,
            string strRootPath,
            string strScript,
            string strPhpPath,
            string strAspxVer,
            string strPoolName,
            string strPoolClassicMode,
            string strPool32Bit,
            string strDomains,
            string strDefaultDoc,
            string strRedir301,
            string strErr404,
            string strIisLinkNum,
            string strBandWidth,
            string strSpace,
            string strIpContent,
            string strIpAllowAll,
            string strIsSubSite = "false")
        {
            // Site name, user, password, path and domains are required; if one is missing the
            // method returns 参数错误 before anything changes. The FTP root defaults to the site path,
            // and both paths must pass ObrovikCommon.ApiIsSafePath before any IIS call is made.
            string strRet = "";
            try
            {
                //先检查必要的参数
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0 || strPath.Length == 0 || strDomains.Length == 0)
                {
                    return "参数错误";
                }
                if (strRootPath.Length == 0)
                {
                    strRootPath = strPath; // 修改共享路径为和网站起始路径一样
                }

                if (!ObrovikCommon.ApiIsSafePath(strPath) || !ObrovikCommon.ApiIsSafePath(strRootPath))
                {
                    return "不安全的路径";
                }
                // The steps run in a fixed order and their texts are concatenated.
                // ObrovikSiteCreate commits on the shared manager first, so its changes are saved
                // before ObrovikSiteEdit opens a fresh ServerManager that loads the saved
                // configuration. The FTP step gets the root path and no IP rules, and the site is
                // started last. A step that returns a message does not stop the later ones.
                strRet += ObrovikSiteCreate(strSiteName, strUser, strPass, strPath, strPoolName, "");
                strRet += OBROVIK_FtpEditVdir(strUser, strPass, strRootPath, "", "1", "FTP_OBROVIK");
                strRet += ObrovikSiteEdit(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath,
                    strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, 
                    strErr404, strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);

                strRet += OBROVIK_SetSiteState(strSiteName, "Start");

                // Success is judged by scanning the combined text for 失败, 错误 or 异常, the words the
                // helper messages use, since helpers return an empty string or a message rather
                // than a status. If every step returns "", the result becomes "ok:<info></info>".
                // If ObrovikSiteCreate returned "<info>创建网站失败：...</info>", the text already holds
                // <info>, so only "err:" is prepended.
                if (strRet.IndexOf("失败") == -1 && strRet.IndexOf("错误") == -1 && strRet.IndexOf("异常") == -1)
                {
                    if (strRet.IndexOf("<info>") == -1)
                    {
                        strRet = "<info>" + strRet + "</info>";
                    }
                    if (strRet.IndexOf("ok:") != 0)
                    {
                        strRet = "ok:" + strRet;
                    }
                }
                else
                {
                    if (strRet.IndexOf("<info>") == -1)
                    {
                        strRet = "<info>" + strRet + "</info>";
                    }
                    if (strRet.IndexOf("err:") != 0)
                    {
                        strRet = "err:" + strRet;
                    }
                }

                // Across the whole result, backslashes become forward slashes and double quotes
                // become "|", including any paths echoed in messages. An exception skips this step
                // and returns 创建站点失败 with the raw message.
                strRet = strRet.Replace("\\", "/");
                strRet = strRet.Replace("\"", "|");
            }
            catch (Exception e)
            {
                strRet = "创建站点失败　" + e.Message.ToString();
            }
            return strRet;
        }

        //--------------------------------------------------------------------------
        // strSiteName 要创建的网站名
        // strUser iis用户名,即FTP用户名
        // strPass iis密码，即FTP的密码
        // strPath 网站真实目录（服务器路径）
        // strRootPath 共享路径，比如 DNS的系统路径 (留空则当前路径)
        // strScript 脚本语言asp,php,net 分别为 1,2,4 相加
        // strPhpPath php执行引擎路径 (如:d://php//php-cgi.exe) 多个以"|"分隔
        // strAspxVer aspx程序版本号  如（v4.0）
        // strPoolName 程序池名 （留空则是以emame作为程序池名）
        // strPoolClassicMode 程序池是否classic模式
        // strPool32Bit 程序池是否启用 32 位应用程序
        // strDomains 域名,默认第一个为主域名 多个用|分隔 不带端口 如：www.aa.com|aa.com
        // strDefaultDoc 默认文档 多个以"|"分隔
        // strRedir301 301转向地址
        // strErr404 自定义404页面
        // strIisLinkNum 最大连接数，留空则为默认:4294967295
        // strBandWidth 网站带宽,(K为单位比如20000K,留空为不限制)
        // strSpace 网站磁盘空间(留空为不限制。只能是数字)
        // strIpContent IP访问规则 多个以"|"分隔 如:127.0.0.1:255.255.255.255|172.30.168.69:255.255.255.255
        // strIpAllowAll 留空     1表示允许访问的IP列表  0表示拒绝访问的IP列表
        // strIsSubSite 创建虚拟目录
        //--------------------------------------------------------------------------
        public string OBROVIK_ChildSiteCreate(string strSiteName,// 要创建的网站名
            string strUser,
            string strPass,
            string strPath,
            string strRootPath,
            string strScript,
            string strPhpPath,
            string strAspxVer,
            string strPoolName,
            string strPoolClassicMode, //true/classic
            string strPool32Bit,// 1/true
            string strDomains,
            string strDefaultDoc,
            string strRedir301,
            string strErr404,
            string strIisLinkNum,
            string strBandWidth,
            string strSpace,
            string strIpContent,
            string strIpAllowAll,
            string strIsSubSite = "false")
        {
            // Runs the same validation, step order, ok:/err: labelling and final rewrite as
            // OBROVIK_SiteCreate, line for line; a change made to one of the two methods does not
            // reach the other.
            string strRet = "";
            try
            {
                //先检查必要的参数
                if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0 || strPath.Length == 0 || strDomains.Length == 0)
                {
                    return "参数错误";
                }
                if (strRootPath.Length == 0)
                {
                    strRootPath = strPath; // 修改共享路径为和网站起始路径一样
                }

                if (!ObrovikCommon.ApiIsSafePath(strPath) || !ObrovikCommon.ApiIsSafePath(strRootPath))
                {
                    return "不安全的路径";
                }
                strRet += ObrovikSiteCreate(strSiteName, strUser, strPass, strPath, strPoolName, "");
                strRet += OBROVIK_FtpEditVdir(strUser, strPass, strRootPath, "", "1", "FTP_OBROVIK");
                strRet += ObrovikSiteEdit(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath,
                    strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, 
                    strErr404, strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);
                strRet += OBROVIK_SetSiteState(strSiteName, "Start");

                if (strRet.IndexOf("失败") == -1 && strRet.IndexOf("错误") == -1 && strRet.IndexOf("异常") == -1)
                {
                    if (strRet.IndexOf("<info>") == -1)
                    {
                        strRet = "<info>" + strRet + "</info>";
                    }
                    if (strRet.IndexOf("ok:") != 0)
                    {
                        strRet = "ok:" + strRet;
                    }
                }
                else
                {
                    if (strRet.IndexOf("<info>") == -1)
                    {
                        strRet = "<info>" + strRet + "</info>";
                    }
                    if (strRet.IndexOf("err:") != 0)
                    {
                        strRet = "err:" + strRet;
                    }
                }

                strRet = strRet.Replace("\\", "/");
                strRet = strRet.Replace("\"", "|");
            }
            catch (Exception e)
            {
                strRet = "创建站点失败　" + e.Message.ToString();
            }
            return strRet;
        }

        #region 创建程序池一级API
        // strPoolName	程序池名
        // NETVersion	ASP.NET 版本
        // enable32BitAppOnWin64	启用32位应用程序
        //--------------------------------------------------------------------------
        private string ObrovikPoolCreate(string strPoolName, string NETVersion = null, bool enable32BitAppOnWin64 = true)
        {
            // Passes the name, the runtime version (null by default) and the 32-bit flag (true by
            // default) to ApplicationPoolCore.POOL_Create. The shared manager is committed only
            // when that call returns an empty string, and an exception comes back wrapped in
            // <info> tags.
            if (strPoolName.Length == 0)
            {
                return "参数错误";
            }

            string strRet = "";
            try
            {
                if (iisManager != null)
                {
                    ApplicationPoolCore  poolFunc = new ApplicationPoolCore(iisManager);
                    strRet = poolFunc.POOL_Create(strPoolName, NETVersion, enable32BitAppOnWin64);
                    if (strRet == "")
                    {
                        iisManager.CommitChanges();
                    }
                }
                return strRet;
            }
            catch (Exception e)
            {
                return "<info>创建程序池异常：" + e.Message.ToString() + "</info>";
            }
        }
        #endregion

        //三级API
        private string ObrovikSiteCreate(string strSiteName, string strUser, string strPass, string strPath, 
            string strPoolName, string strIisid)
        {
            // Passes the values to IISCore.SITE_CreateSite on the shared manager and commits at
            // once. If the commit throws after SITE_CreateSite already returned text, that text is
            // returned instead of the exception; if SITE_CreateSite itself throws, its message is
            // wrapped in <info> tags. A null manager returns an empty string and calls nothing.
            string strRetMess = "";

            if (iisManager != null)
            {
                try
                {
                    IISCore iisFunc = new IISCore(iisManager);
                    strRetMess = iisFunc.SITE_CreateSite(strSiteName, strUser, strPass, strPath, strPoolName, strIisid);
                    iisManager.CommitChanges();
                }
                catch (Exception e)
                {
                    if (strRetMess.Length != 0)
                    {
                        return strRetMess;
                    }
                    return "<info>创建网站失败：" + e.Message.ToString() + "</info>";
                }
            }
            return strRetMess;
        }

        //三级API 修改网站
        private string ObrovikSiteEdit(string strSiteName, string strUser, string strPass, string strPath, 
            string strRootPath, string strScript, string strPhpPath, string strAspxVer, string strPoolName,
            string strPoolClassicMode, string strPool32Bit,
            string strDomains, string strDefaultDoc, string strRedir301, string strErr404, string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false")
        {
            // Opens its own ServerManager, which hides the field inside the using block, passes
            // every site setting to IISCore.SITE_EditSite, then commits and disposes it. The
            // commit runs whatever text SITE_EditSite returns, and any exception comes back as
            // 修改网站失败： followed by its message.
            string strRet = "";
            try
            {
                IISCore iisFunc;

                using (ServerManager iisManager = new ServerManager())
                {
                    iisFunc = new IISCore(iisManager);
                    strRet = iisFunc.SITE_EditSite(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath,
                        strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, 
                        strDomains, strDefaultDoc, strRedir301, strErr404, strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);

                    iisManager.CommitChanges();
                }

                return strRet;
            }
            catch (Exception e)
            {
                return "修改网站失败：" + e.Message.ToString();
            }
        }

        //三级API 程序池修改
        private string ObrovikSetSitePool(string strSiteName, string strPoolName, string strPool32Bit, string strPoolClassicMode, string strAspxVer)
        {
            // Uses its own disposable ServerManager, like ObrovikSiteEdit. The root application
            // "/" is moved to strPoolName only when the site exists, but the pool settings are
            // applied and committed either way.
            try
            {
                using (ServerManager iisManager = new ServerManager())
                {
                    ApplicationPoolCore poolFunc = new ApplicationPoolCore(iisManager);

                    Microsoft.Web.Administration.Site oSite = iisManager.Sites[strSiteName];
                    if (oSite != null)
                    {
                        oSite.Applications["/"].ApplicationPoolName = strPoolName;
                    }

                    //设置程序池
                    bool bBit32 = false;
                    // strPool32Bit turns 32-bit mode on for "1" or any casing of "true".
                    // strPoolClassicMode selects classic for "1" or any casing of "true" or
                    // "classic". Every other value, including an empty one, means false.
                    if (strPool32Bit == "1" || strPool32Bit.ToLower() == "true")
                    {
                        bBit32 = true;
                    }
                    bool bClassicMode = false;
                    if (strPoolClassicMode.ToLower() == "true" || strPoolClassicMode.ToLower() == "classic" || strPoolClassicMode == "1")
                    {
                        bClassicMode = true;
                    }
                    // POOL_Set receives the version text as given, e.g. "v4.0", plus the two
                    // parsed flags. The commit after it saves the pool change together with the
                    // site's pool assignment.
                    poolFunc.POOL_Set(strPoolName, strAspxVer, bClassicMode, bBit32);

                    iisManager.CommitChanges();
                }
                // An empty string signals success, following the same rule as the other write
                // helpers.
                return "";
            }
            catch (Exception e)
            {
                return "设置程序池异常：" + e.Message.ToString();
            }
        }
        #endregion
    }
}
