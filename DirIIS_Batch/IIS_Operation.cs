/*
 * Manages IIS through one shared Microsoft.Web.Administration ServerManager. It reads site,
 * binding, handler, pool and security settings from the applicationHost configuration and returns
 * them as delimited strings or hand-built JSON-shaped text. Write operations go through IISCore,
 * SSLCore, ApplicationPoolCore and FtpCore, then call CommitChanges on whichever manager they
 * used. Results are plain strings: an empty string mostly means success, "1" and "0" answer yes/no
 * questions, and failures come back as text carrying 失败, 错误 or 异常 rather than as exceptions. Site
 * creation chains site, FTP directory, edit and start steps in that order, because each later step
 * expects what the earlier ones saved.
 */
using System;

namespace IIS_DB
{
    /// <summary>
    /// Public members return strings and catch exceptions themselves, so callers must inspect the
    /// returned text instead of relying on try/catch; most members test iisManager for null before
    /// touching IIS.
    /// </summary>
    public class IIS_Operation
    {
        /// <summary>
        /// IIS管理对象
        /// </summary>
        private Microsoft.Web.Administration.ServerManager iisManager;

        public IIS_Operation()
        {
            // The one ServerManager created here is shared by most members. CommitChanges on it
            // saves every pending change made through it, so a commit in one method also writes
            // edits an earlier call left uncommitted on the same instance.
            this.iisManager = new Microsoft.Web.Administration.ServerManager();
        }

        #region 静态模块
        /// <summary>
        /// Reports whether any binding of the named site uses the ftp protocol. Only the exact
        /// spellings ftp, Ftp and FTP are accepted, so a value such as fTp gives false. Any
        /// exception is swallowed and also gives false. OBROVIK_GetStopSiteInfo uses this to leave
        /// FTP sites out.
        /// </summary>
        private Boolean Obrovik_IsFtpSite(String strName)
        {
            Boolean IsFtp = false;
            try
            {

                if (this.iisManager != null)
                {
                    foreach (Microsoft.Web.Administration.Binding bind in this.iisManager.Sites[strName].Bindings)
                    {
                        if ((bind.Protocol).ToString() == "ftp" || (bind.Protocol).ToString() == "Ftp" || (bind.Protocol).ToString() == "FTP")
                        {
                            IsFtp = true;
                            break;
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
            return IsFtp;
        }

        /// <summary>
        /// Reads the httpRedirect destination for the given location path and strips double quotes.
        /// Any failure returns an empty string.
        /// </summary>
        private String OBROVIK_GetSite301(String strSiteName)
        {
            String strReturn = "";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration cfg = this.iisManager.GetApplicationHostConfiguration();
                    // GetSection with a location path returns the section as it applies to that
                    // site path, so values inherited from server level are included.
                    Microsoft.Web.Administration.ConfigurationSection webSection = cfg.GetSection("system.webServer/httpRedirect", strSiteName);
                    strReturn = webSection["destination"].ToString();
                    strReturn = strReturn.Replace("\"", "");
                }
            }
            catch (Exception)
            {
            }

            return strReturn;
        }

        /// <summary>
        /// Concatenates the path of every httpErrors entry whose statusCode is 404, with no
        /// separator between entries. It then rewrites the backslashes in the result. An exception
        /// clears the result to empty before the rewrite.
        /// </summary>
        private String OBROVIK_GetSite404(String strSiteName)
        {


            String strReturn = "";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration cfg = this.iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection webSection = cfg.GetSection("system.webServer/httpErrors", strSiteName);

                    Microsoft.Web.Administration.ConfigurationElementCollection iisErrorColl = webSection.GetCollection();
                    Int32 iCount = iisErrorColl.Count;
                    for (Int32 i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ConfigurationElement iisError = iisErrorColl[i];
                        // statusCode is compared as text, so only the exact rendering "404"
                        // matches.
                        if (((iisError.Attributes["statusCode"].Value)).ToString() == "404")
                        {
                            strReturn += iisError["path"];
                        }
                    }
                }
            }
            catch (Exception)
            {
                strReturn = "";
            }
            if (strReturn.Length > 0)
            {
                string[] arr = strReturn.Split('\\');
                strReturn = "";

                for (int i = 0; i < arr.Length; i++)
                {

                    strReturn += arr[i];
                    if (((arr.Length) - i) != 1)
                    {
                        strReturn += "//";
                    }
                }
            }

            strReturn = strReturn.Replace("\"", "");
            return strReturn;
        }
        /// <summary>
        /// Lists the ipSecurity entries for a site as ip:subnetMask pairs joined by "|"; for
        /// example, two entries give A:M1|B:M2. The out parameter receives the allowed flag of the
        /// last entry only. It is empty when there are no entries or an error occurs.
        /// </summary>
        private String OBROVIK_GetIPSec(String strSiteName, out String strBool)
        {

            String strReturn = "";
            String strIpBool = "";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration cfg = this.iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection webSection = cfg.GetSection("system.webServer/security/ipSecurity", strSiteName);

                    Microsoft.Web.Administration.ConfigurationElementCollection iISEColl = webSection.GetCollection();
                    Int32 iCount = iISEColl.Count;
                    for (Int32 i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ConfigurationElement element = iISEColl[i];
                        String strIp = ((element["ipAddress"])).ToString();
                        String strSubMask = ((element["subnetMask"])).ToString();
                        // The assignment inside the expression both rebuilds strIp as ip:mask and
                        // appends that pair to the result.
                        strReturn += strIp = strIp + ":" + strSubMask;

                        // iCount - i equals 1 only on the last entry, so "|" goes between entries
                        // and never after the last one.
                        if ((iCount - i) != 1)
                        {
                            strReturn += "|";
                        }
                        strIpBool = ((element["allowed"])).ToString();
                    }
                }


            }
            catch (Exception)
            {
            }
            strBool = strIpBool;
            strReturn = strReturn.Replace("\"", "");
            return strReturn;
        }

        /// <summary>
        /// 获取站点的默认文档配置信息
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        private String OBROVIK_GetSiteDoc(String strSiteName)
        {

            String strReturn = "";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration cfg = this.iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection webSection = cfg.GetSection("system.webServer/defaultDocument", strSiteName);
                    // The defaultDocument section keeps its entries in the files child collection,
                    // so the document names are read from there. They are joined by "|" in
                    // configuration order, e.g. a|b|c.
                    Microsoft.Web.Administration.ConfigurationElementCollection iISEColl = webSection.GetCollection("files");
                    Int32 iCount = iISEColl.Count;
                    for (Int32 i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ConfigurationElement element = iISEColl[i];
                        strReturn += ((element["value"])).ToString();
                        if ((iCount - i) != 1)
                        {
                            strReturn += "|";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            strReturn = strReturn.Replace("\"", "");
            return strReturn;
        }

        /// <summary>
        /// 获取服务器的脚本配置信息
        /// </summary>
        /// <returns></returns>
        public String OBROVIK_GetISAPI_CGI()
        {
            String strReturn = "";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration cfg = this.iisManager.GetApplicationHostConfiguration();
                    // No location path is passed, so this reads the server-level
                    // isapiCgiRestriction list rather than one site's.
                    Microsoft.Web.Administration.ConfigurationSection webSection = cfg.GetSection("system.webServer/security/isapiCgiRestriction");

                    Microsoft.Web.Administration.ConfigurationElementCollection iISEColl = webSection.GetCollection();
                    Int32 iCount = iISEColl.Count;
                    // Each recognised entry adds label|allowed*, with allowed as its ToString
                    // text. An allowed ASP entry adds ASP|True*, and a v4.0 entry whose path
                    // contains Framework64 adds ASP.NET4.0_64|True*. Entries matching none of the
                    // branches are skipped.
                    for (Int32 i = 0; i < iCount; i++)
                    {

                        Microsoft.Web.Administration.ConfigurationElement element = iISEColl[i];
                        string strGroupId = (element["groupId"]).ToString();
                        string strAllowed = (element["allowed"]).ToString();
                        string strPath = (element["path"]).ToString();
                        // ASP must match groupId exactly, while the ASP.NET groups match by
                        // substring. The 32- or 64-bit label depends only on whether the path
                        // contains Framework64.
                        if (strGroupId == "ASP")
                        {
                            strReturn = strReturn + strGroupId + "|" + strAllowed + "*";

                        }
                        else if (strGroupId.IndexOf("ASP.NET v2.0") != -1)
                        {

                            if (strPath.IndexOf("Framework64") != -1)
                            {
                                strReturn = strReturn + "ASP.NET2.0_64|" + strAllowed + "*";
                            }
                            else
                            {
                                strReturn = strReturn + "ASP.NET2.0_32|" + strAllowed + "*";
                            }
                        }
                        else if (strGroupId.IndexOf("ASP.NET v4.0") != -1)
                        {

                            if (strPath.IndexOf("Framework64") != -1)
                            {
                                strReturn = strReturn + "ASP.NET4.0_64|" + strAllowed + "*";
                            }
                            else
                            {
                                strReturn = strReturn + "ASP.NET4.0_32|" + strAllowed + "*";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the exception text and 失败 are appended to whatever was gathered so
                // far, so callers receive partial data followed by the error.
                strReturn = strReturn + ex.ToString() + "失败";
            }
            return strReturn;
        }

        /// <summary>
        /// Scans the site's handlers and records each one mapped to exactly *.php, *.asp or *.aspx
        /// as extension,name|, e.g. php,NAME|. Every entry, including the last, ends with "|".
        /// Other paths, such as *.php5, are ignored.
        /// </summary>
        private String OBROVIK_GetScript(String strSiteName)
        {
            String strReturn = "";

            String strPath = "";
            String strName = "";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration cfg = this.iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection webSection = cfg.GetSection("system.webServer/handlers", strSiteName);
                    Microsoft.Web.Administration.ConfigurationElementCollection iISEColl = webSection.GetCollection();
                    foreach (Microsoft.Web.Administration.ConfigurationElement element in iISEColl)
                    {
                        strPath = (String)element.GetAttributeValue("path");
                        if (strPath == "*.php")
                        {
                            strName = (String)element.GetAttributeValue("name");
                            strReturn = strReturn + "php," + strName + "|";
                        }
                        else if (strPath == "*.asp")
                        {
                            strName = (String)element.GetAttributeValue("name");
                            strReturn = strReturn + "asp," + strName + "|";

                        }
                        else if (strPath == "*.aspx")
                        {
                            strName = (String)element.GetAttributeValue("name");
                            strReturn = strReturn + "aspx," + strName + "|";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            strReturn = strReturn.Replace("\"", "");
            return strReturn;
        }

        /// <summary>
        /// 获取php的启动路径
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        public String OBROVIK_GetPHP(String strSiteName)
        {
            String strReturn = "";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration cfg = this.iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection webSection = cfg.GetSection("system.webServer/handlers", strSiteName);
                    Microsoft.Web.Administration.ConfigurationElementCollection iISEColl = webSection.GetCollection();
                    foreach (Microsoft.Web.Administration.ConfigurationElement element in iISEColl)
                    {
                        // Matches any handler whose path contains php. Each match overwrites the
                        // previous one, so the scriptProcessor of the last matching handler in
                        // collection order is returned.
                        if ((((String)element.GetAttributeValue("path")).ToString()).IndexOf("php") != -1)
                        {
                            strReturn = ((String)element.GetAttributeValue("scriptProcessor")).ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            if (strReturn.Length > 0)
            {

                string[] arr = strReturn.Split('\\');
                Int32 iMarkLen = arr.Length;
                strReturn = "";

                for (int i = 0; i < iMarkLen; i++)
                {

                    strReturn += arr[i];
                    if (iMarkLen - i != 1)
                    {
                        strReturn += "//";
                    }
                }
            }

            strReturn = strReturn.Replace("\"", "");
            return strReturn;
        }

        /// <summary>
        /// Returns the certificate hash of the first binding on port 443 as uppercase hex and puts
        /// that binding's host name in the out parameter. A site with no such binding gives two
        /// empty strings.
        /// </summary>
        private String OBROVIK_GetSSLInfo(String strSiteName, out String strSSLDom)
        {
            String Result = "";
            strSSLDom = "";

            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Site site;
                    site = this.iisManager.Sites[strSiteName];
                    Int32 iCount = site.Bindings.Count;
                    for (Int32 i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.Binding bind = site.Bindings[i];
                        if (bind.EndPoint != null && bind.EndPoint.Port == 443)
                        {
                            // Convert.ToString with base 16 drops leading zeros, so single-digit
                            // bytes are padded: byte 0x0A becomes "a", then "A", then "0A". A
                            // 20-byte hash therefore always yields 40 characters.
                            for (Int32 iLoop = 0; iLoop < bind.CertificateHash.Length; iLoop++)
                            {
                                String strTemp = Convert.ToString(bind.CertificateHash[iLoop], 16);
                                strTemp = strTemp.ToUpper();
                                if (strTemp.Length == 1)
                                {
                                    strTemp = "0" + strTemp;
                                }
                                Result += strTemp;
                            }
                            // BindingInformation has the form address:port:host, and the host is
                            // taken only when splitting gives exactly three parts. Otherwise the
                            // hash is still returned with an empty host. The loop stops at the
                            // first port-443 binding either way.
                            string[] arr = bind.BindingInformation.Split(':');
                            if (arr.Length != 3)
                            {
                                break;
                            }
                            strSSLDom = arr[2];
                            break;


                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            Result = Result.Replace("\"", "");
            return Result;
        }

        /// <summary>
        /// Reads the anonymousAuthentication userName configured for the given location path, with
        /// quotes removed. It is empty on any error.
        /// </summary>
        private String OBROVIK_GetFTPUser(String strSiteName)
        {
            String Result = "";

            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Configuration cfg = this.iisManager.GetApplicationHostConfiguration();
                    Microsoft.Web.Administration.ConfigurationSection anonymousAuthenticationSection = cfg.GetSection("system.webServer/security/authentication/anonymousAuthentication", strSiteName);
                    Result = ((anonymousAuthenticationSection.GetAttribute("userName")).Value).ToString();
                }

            }
            catch (Exception)
            {
            }
            Result = Result.Replace("\"", "");
            return Result;
        }

        public String OBROVIK_GetSiteState(String strSiteName)
        {
            //0为关闭，1为正常，2为错误
            String strResult = "2";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Site site = this.iisManager.Sites[strSiteName];
                    if (site != null)
                    {
                        // Starting counts as running along with Started. On an exception the
                        // message and 失败 follow the initial "2", so the whole string then no
                        // longer equals a bare state code.
                        if ((site.State == Microsoft.Web.Administration.ObjectState.Started) || (site.State == Microsoft.Web.Administration.ObjectState.Starting))
                        {
                            strResult = "1";
                        }
                        else
                        {
                            strResult = "0";
                        }
                    }

                }
            }
            catch (Exception e)
            {
                strResult = strResult + e.Message.ToString() + "失败";
            }
            return strResult;
        }

        /// <summary>
        /// Looks up a site by a fixed name and returns the physical path of its first application's
        /// first virtual directory. If the site is absent, a fixed not-found message is returned
        /// instead. Any exception on the way surfaces as its message plus 失败.
        /// </summary>
        public String OBROVIK_GetMasterHostPath()
        {
            String Result = "";
            try
            {
                if (this.iisManager != null)
                {
                    Boolean bFind;
                    bFind = false;
                    Microsoft.Web.Administration.Site site;
                    site = this.iisManager.Sites["jalranix·主机大师"];
                    if (site != null)
                    {
                        Microsoft.Web.Administration.Application app;
                        app = site.Applications[0];
                        if (app != null)
                        {
                            Microsoft.Web.Administration.VirtualDirectory vDir;
                            vDir = app.VirtualDirectories[0];
                            if (vDir != null)
                            {
                                Result = vDir.PhysicalPath;
                                bFind = true;
                            }
                        }
                    }
                    if (!bFind)
                    {
                        Result = "主机大师站点不存在  获取信息失败";
                    }
                }

            }
            catch (Exception e)
            {
                Result = Result + e.Message.ToString() + "失败";
            }
            return Result;
        }

        /// <summary>
        /// Lists every application pool name followed by "|", so pools A and B give A|B| with a
        /// trailing separator. A server with no pools gives an empty string.
        /// </summary>
        public String OBROVIK_GetPoolInfo()
        {
            String Result = "";
            try
            {

                if (this.iisManager != null)
                {
                    int iCount;
                    iCount = this.iisManager.ApplicationPools.Count;
                    for (Int32 i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ApplicationPool appPool = this.iisManager.ApplicationPools[i];
                        Result = Result + appPool.Name + "|";
                    }
                }

            }
            catch (Exception e)
            {
                Result = Result + e.Message.ToString() + "失败";
            }
            return Result;
        }

        /// <summary>
        /// Builds JSON-shaped text by hand in the form
        /// {"site":[{"name":..,"id":..,"bind":[{"ip":..,"port":..,"dom":..}]}]}. bFirst and
        /// bFirstBind switch on after the first element, so commas are written only between
        /// elements.
        /// </summary>
        public String OBROVIK_GetSiteInfo()
        {

            String Result = "";
            try
            {
                Result += "{\"site\":[";
                if (this.iisManager != null)
                {
                    Boolean bFirst;
                    bFirst = false;
                    for (Int32 i = 0; i < this.iisManager.Sites.Count; i++)
                    {
                        String strSiteName = this.iisManager.Sites[i].Name;

                        if (bFirst)
                        {
                            Result += ",";
                        }
                        Result += "{";
                        Result = Result + "\"name\":\"" + strSiteName.ToString() + "\",";
                        Result += ("\"id\":\"" + this.iisManager.Sites[i].Id + "\",");
                        Result += "\"bind\":[";
                        Int32 iBindCount = this.iisManager.Sites[strSiteName].Bindings.Count;
                        Boolean bFirstBind = false;
                        for (Int32 j = 0; j < iBindCount; j++)
                        {
                            if (bFirstBind)
                            {
                                Result += ",";
                            }
                            Result += "{";
                            bFirstBind = true;
                            Microsoft.Web.Administration.Binding bind = this.iisManager.Sites[strSiteName].Bindings[j];
                            // A binding with no EndPoint, or whose information does not split into
                            // exactly three parts, is written as an empty object {}. For example,
                            // *:80:host gives ip "*", port "80" and dom "host".
                            if (bind.EndPoint != null)
                            {
                                string[] arr = bind.BindingInformation.Split(':');
                                if (arr.Length == 3)
                                {
                                    Result = Result + "\"ip\":\"" + arr[0] + "\",";
                                    Result = Result + "\"port\":\"" + arr[1] + "\",";
                                    Result = Result + "\"dom\":\"" + arr[2] + "\"";
                                }
                            }

                            Result += "}";
                        }
                        Result += "]";
                        Result += "}";
                        bFirst = true;
                    }

                }
                Result += "]}";
            }
            catch (Exception e)
            {
                // On failure the partial JSON is discarded and only the message plus 失败 is
                // returned, so the result is no longer JSON.
                Result = e.Message.ToString() + "失败";
            }
            return Result;
        }


        /// <summary>
        /// 启动或关闭IIS网站
        /// </summary>
        /// <param name="strSiteName">网站的名称</param>
        /// <param name="strStartFlag">是否启动（Start/Stop）</param>
        /// <returns></returns>
        public String OBROVIK_SetSiteState(String strSiteName, String strStartFlag = "Start")
        {
            //判断一下参数
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            try
            {

                // Of all the members, only this one recreates the shared manager when it is null
                // before using it.
                if (this.iisManager == null)
                {
                    this.iisManager = new Microsoft.Web.Administration.ServerManager();
                }
                IIS_DB.IISCore IIS = new IISCore(this.iisManager);
                if (IIS.SITE_IsExists(strSiteName))
                {
                    // SITE_SetState's text counts as an error when non-empty. Changes are
                    // committed only on an empty result, and that same text is returned, so an
                    // empty string means the state change was saved.
                    String strReturn = IIS.SITE_SetState(strSiteName, strStartFlag);
                    if (strReturn.Length == 0)
                    {
                        this.iisManager.CommitChanges();
                    }
                    return strReturn;
                }
                else
                {
                    // The text contains 错误, which OBROVIK_SiteCreate's marker search counts as
                    // failure.
                    return "站点不存在_错误";
                }
            }
            catch (Exception ex)
            {
                return "设置网站状态异常：" + ex.Message.ToString();
            }

        }

        /// <summary>
        /// 修改网站的名称
        /// </summary>
        /// <param name="strOldSiteName"></param>
        /// <param name="strNewSiteName"></param>
        /// <returns></returns>
        public String OBROVIK_SiteChangeName(String strOldSiteName, String strNewSiteName)
        {
            if ((strOldSiteName.Length == 0) || (strNewSiteName.Length == 0))
            {
                return "参数错误";
            }
            String strResult = "";
            try
            {
                if (this.iisManager != null)
                {
                    IISCore IIS = new IISCore(this.iisManager);
                    strResult = IIS.SITE_SetSiteName(strOldSiteName, strNewSiteName);
                    // The commit runs whatever SITE_SetSiteName returned, so a non-empty message
                    // from it does not stop pending changes on the shared manager from being
                    // saved.
                    this.iisManager.CommitChanges();
                }
                return strResult;

            }
            catch (Exception e)
            {
                return "修改网站名称异常：" + e.Message.ToString() + "失败";
            }
        }

        /// <summary>
        /// Answers "1" when a site of that name exists and "0" otherwise. The empty initial value
        /// is returned only when the manager is null.
        /// </summary>
        public String OBROVIK_IsSite(String strSiteName)
        {
            String strResult = "";
            try
            {
                if (this.iisManager != null)
                {
                    Microsoft.Web.Administration.Site site = this.iisManager.Sites[strSiteName];
                    if (site != null)
                    {
                        strResult = "1";
                    }
                    else
                    {
                        strResult = "0";
                    }

                }
            }
            catch (Exception e)
            {
                return "获取站点信息异常：" + e.Message.ToString() + "失败";
            }
            return strResult;
        }


        /// <summary>
        /// Binds a certificate, given by its hex hash, to the site through SSLCore and then
        /// commits. The 40-character requirement matches the hex form OBROVIK_GetSSLInfo produces
        /// from a 20-byte hash.
        /// </summary>
        public String OBROVIK_SiteAddSSL(String siteName, String strDomain, String strCertHash)
        {
            if (siteName.Length <= 0)
            {
                return "参数错误。";
            }
            //证书长度总是40个字符
            if (strCertHash.Length != 40)
            {
                return "参数错误。";
            }
            String strResult = "";
            try
            {
                if (this.iisManager != null)
                {
                    IIS_DB.SSLCore objSSL = new SSLCore(this.iisManager);
                    strResult = objSSL.SiteAddSSL(siteName, strDomain, strCertHash);
                    // The commit happens whatever text SiteAddSSL returned, and that text is
                    // passed back as the result.
                    this.iisManager.CommitChanges();
                }
                return strResult;
            }
            catch (Exception e)
            {
                return "添加证书异常：" + e.Message.ToString();
            }
        }


        /// <summary>
        /// Deletes through IISCore and commits. The core's return value is ignored, so the method
        /// returns "" whenever no exception is thrown, and only exceptions produce the 删除异常 text.
        /// </summary>
        public String OBROVIK_SiteDelete(String strSiteName)
        {
            //判断一下参数
            if (strSiteName.Length == 0)

            {
                return "参数错误";
            }

            try
            {
                if (this.iisManager != null)
                {
                    IIS_DB.IISCore IIS = new IIS_DB.IISCore(this.iisManager);
                    IIS.SITE_DeleteSite(strSiteName);
                    this.iisManager.CommitChanges();
                }
                return "";
            }
            catch (Exception e)
            {
                return "删除异常：" + e.Message.ToString();
            }
        }

        /// <summary>
        /// 获取停止的网站的相关信息
        /// </summary>
        /// <returns></returns>
        public String OBROVIK_GetStopSiteInfo()
        {
            // Produces the same hand-built JSON shape as OBROVIK_GetSiteInfo, but only for non-FTP
            // sites that are Stopped or Stopping and whose name contains _ObrovikImported. Each
            // entry adds spath and lists bindings as dom only.
            String Result = "";
            try
            {
                Result += "{\"site\":[";
                if (this.iisManager != null)
                {
                    Boolean bFirst = false;
                    for (Int32 i = 0; i < this.iisManager.Sites.Count; i++)
                    {
                        String iisName = this.iisManager.Sites[i].Name;
                        if (!Obrovik_IsFtpSite(iisName))
                        {
                            if (this.iisManager.Sites[i].State == Microsoft.Web.Administration.ObjectState.Stopped || this.iisManager.Sites[i].State == Microsoft.Web.Administration.ObjectState.Stopping)
                            {
                                if (iisName.IndexOf("_ObrovikImported") != -1)
                                {
                                    if (bFirst)
                                    {
                                        Result += ",";
                                    }
                                    else
                                    {
                                        bFirst = true;
                                    }
                                    Result += "{";
                                    Result = Result + "\"name\":\"" + iisName.ToString() + "\",";
                                    Int32 iCount = this.iisManager.Sites[iisName].Applications.Count;
                                    if (iCount != 0)
                                    {
                                        Microsoft.Web.Administration.Application rootApp = this.iisManager.Sites[iisName].Applications[0];
                                        if (rootApp.VirtualDirectories.Count != 0)
                                        {
                                            string[] arr = rootApp.VirtualDirectories[0].PhysicalPath.Split('\\');
                                            String strTempPath = "";
                                            for (int li = 0; li < arr.Length; li++)
                                            {
                                                strTempPath += arr[li];
                                                if (((arr.Length) - li) != 1)
                                                {
                                                    strTempPath += "//";
                                                }
                                            }
                                            Result = Result + "\"spath\":\"" + strTempPath + "\",";
                                        }
                                    }

                                    Result += "\"bind\":[";
                                    Int32 iBindCount = this.iisManager.Sites[iisName].Bindings.Count;
                                    for (Int32 j = 0; j < iBindCount; j++)
                                    {
                                        Result += "{";
                                        Microsoft.Web.Administration.Binding topBind = this.iisManager.Sites[iisName].Bindings[j];
                                        string[] arrSym = topBind.BindingInformation.Split(':');
                                        if (arrSym.Length == 3)
                                        {
                                            // dom is written as host:port, the reverse of the
                                            // binding order; for example, *:8080:site gives
                                            // "site:8080". Bindings that do not split into three
                                            // parts get an empty dom.
                                            Result = Result + "\"dom\":\"" + arrSym[2] + ":" + arrSym[1] + "\"";
                                        }
                                        else
                                        {
                                            Result += "\"dom\":\"\"";
                                        }
                                        Result += "}";
                                        // iBindCount - j equals 1 only on the last binding, so
                                        // commas fall between binding objects only.
                                        if ((iBindCount - j) != 1)
                                        {
                                            Result += ",";
                                        }
                                    }
                                    Result += "]";

                                    Result += "}";
                                }
                            }

                        }

                    }
                }

                Result += "]}";

            }
            catch (Exception)
            {
            }
            // Any exception is swallowed and the text built so far is returned, which may then
            // lack its closing brackets.
            return Result;
        }

        public String OBROVIK_GetNetVer()
        {
            // Environment.Version reports the version of the runtime executing this process, not
            // anything read from IIS.
            return Environment.Version.ToString();
        }

        /// <summary>
        /// 通过网站名称获取网站ID
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <returns></returns>
        public String OBROVIK_GetSiteIDByName(String strSiteName)
        {
            // Empty when the site or the manager is absent. On an exception the message and 失败 are
            // returned.
            String strID = "";
            try
            {
                if (this.iisManager != null)
                {

                    Microsoft.Web.Administration.Site iisSite = this.iisManager.Sites[strSiteName];
                    if (iisSite != null)
                    {
                        strID = iisSite.Id.ToString();
                    }
                }

            }
            catch (Exception e)
            {
                strID = strID + e.Message.ToString() + " 失败";
            }
            return strID;
        }

        /// <summary>
        /// 是否存在程序池
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public String OBROVIK_ISPool(String strName)
        {
            // Pool names are compared with ==, an ordinal case-sensitive match, so MyPool and
            // mypool count as different. The result defaults to "0", and on an exception the
            // message follows that "0".
            String strResult = "0";

            try
            {

                if (this.iisManager != null)
                {
                    int iCount;
                    iCount = this.iisManager.ApplicationPools.Count;
                    for (Int32 i = 0; i < iCount; i++)
                    {
                        Microsoft.Web.Administration.ApplicationPool appPool = this.iisManager.ApplicationPools[i];
                        if (strName == appPool.Name)
                        {
                            strResult = "1";
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                strResult = strResult + e.Message.ToString() + "失败";
            }
            return strResult;
        }

        /// <summary>
        /// Creates the pool and applies its settings only if creation returned empty; "1" means
        /// both steps succeeded. ObrovikSetPoolInfo takes its arguments in a different order (name,
        /// 32-bit, mode, version) from this method.
        /// </summary>
        public String OBROVIK_CreatePool(String strName, String strAspVer, String strMode, String strPool32Bit)
        {
            String strResult = "";

            try
            {
                if (this.iisManager == null)
                {
                    strResult = "未知错误";
                }
                else
                {
                    // Only the name is passed, so ObrovikPoolCreate's defaults apply (NETVersion
                    // null, enable32BitAppOnWin64 true). The caller's values take effect only
                    // through the settings call that follows.
                    strResult = ObrovikPoolCreate(strName);
                    if (strResult.Length == 0)
                    {
                        strResult = ObrovikSetPoolInfo(strName, strPool32Bit, strMode, strAspVer);
                        if (strResult.Length == 0)
                        {
                            strResult = "1";
                        }
                    }

                }

            }
            catch (Exception e)
            {
                strResult = "创建程序池失败　" + e.Message.ToString();
            }
            return strResult;
        }

        /// <summary>
        /// Applies settings to an existing pool without creating it and returns "1" on success. Its
        /// exception text reuses the pool-creation failure wording.
        /// </summary>
        public String OBROVIK_SetPoolPar(String strName, String strAspVer, String strMode, String strPool32Bit)
        {
            String strResult = "";
            try
            {
                if (this.iisManager == null)
                {
                    strResult = "未知错误";
                }
                else
                {

                    strResult = ObrovikSetPoolInfo(strName, strPool32Bit, strMode, strAspVer);
                    if (strResult.Length == 0)
                    {
                        strResult = "1";
                    }

                }

            }
            catch (Exception e)
            {
                strResult = "创建程序池失败　" + e.Message.ToString();
            }
            return strResult;
        }

        /// <summary>
        /// Sets up an FTP virtual directory by IIS version. An empty site name defaults to
        /// FTP_OBROVIK, and on IIS6 that default is replaced by the fixed identifier 97080222
        /// before the IIS6 routine runs. On later IIS the directory is created and IP restrictions
        /// are applied, but only the creation result is returned.
        /// </summary>
        private String OBROVIK_FtpEditVdir(String strFtpUser, String strFtpPass, String strFtpPath, String strIpContent, String strIpAllowAll, String strFtpSite)
        {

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
                // ToUpper makes this comparison case-insensitive, so ftp_obrovik is mapped as
                // well.
                if (strFtpSite.ToUpper() == "FTP_OBROVIK")
                {
                    strFtpSite = "97080222";
                }
                FtpCore objFtp = new FtpCore();

                return objFtp.FtpCreateVdirIIS6(strFtpUser, strFtpPass, strFtpPath, strIpContent, strIpAllowAll, strFtpSite);
            }
            else
            {

                FtpCore objFtp = new FtpCore();
                String strResult = objFtp.FtpCreateVdirIIS7(strFtpUser, strFtpPass, strFtpPath, strFtpSite);
                objFtp.FtpSetIpSecurityIIS7(strFtpUser, strIpContent, strIpAllowAll, strFtpSite);
                return strResult;
            }
        }

        /// <summary>
        /// Runs creation in order: parameter check, path check, site, FTP directory, edit, start.
        /// The first failing step's text is returned directly and "1" means every step succeeded,
        /// unlike OBROVIK_SiteCreate's ok:/err: shaping.
        /// </summary>
        public String OBROVIK_CreateSite(String strSiteName, String strPoolName, String strIISID, String strUser, String strPass, String strPhyPath, String strRootPath, String strScript, String strPhpPath, String strDomains, String strDefaultDoc, String str404)
        {
            String Result = "";
            try
            {
                if ((strSiteName.Length == 0) || (strUser.Length == 0) || (strPass.Length == 0) || (strPhyPath.Length == 0) || (strDomains.Length == 0))
                {
                    Result = "参数错误";
                    return Result;
                }
                if (!ObrovikCommon.ApiIsSafePath(strRootPath) || !ObrovikCommon.ApiIsSafePath(strPhyPath))
                {
                    Result = "不安全的路径";
                    return Result;
                }

                Result += ObrovikSiteCreate(strSiteName, strUser, strPass, strPhyPath, strPoolName, strIISID);
                // Only text containing 失败 counts as failure here. Any other text from
                // ObrovikSiteCreate is discarded by the reset below and the chain continues.
                if (Result.IndexOf("失败") != -1)
                {
                    return Result;
                }
                Result = "";

                // The FTP directory uses strRootPath, with the allow-all flag "1" and an empty IP
                // list, on the default FTP_OBROVIK site. Any non-empty result stops the chain.
                Result += OBROVIK_FtpEditVdir(strUser, strPass, strRootPath, "", "1", "FTP_OBROVIK");
                if (Result.Length > 0)
                {
                    return Result;
                }
                // The edit receives empty strings for the ASP.NET version, pool mode, 32-bit flag,
                // redirect, limits, IP settings and sub-site flag. Only the paths, script, PHP
                // path, pool name, domains, default document and 404 page come from the caller.
                Result += ObrovikSiteEdit(strSiteName, strUser, strPass, strPhyPath, strRootPath, strScript, strPhpPath, "", strPoolName, "", "", strDomains, strDefaultDoc, "", str404, "", "", "", "", "", "");

                if (Result.Length > 0)
                {
                    return Result;
                }

                // Starting comes last, so the site runs only after the edit has been committed.
                Result = OBROVIK_SetSiteState(strSiteName, "Start");
                if (Result.Length > 0)
                {
                    return Result;
                }
                Result = "1";
            }
            catch (Exception ex)
            {
                Result = "创建站点失败　" + ex.Message.ToString();
            }
            return Result;
        }


        /// <summary>
        /// 创建/编辑指定的IIS站点
        /// </summary>
        /// <param name="strSiteName">网站名称</param>
        /// <param name="strUser">FTP账户</param>
        /// <param name="strPass">FTP密码</param>
        /// <param name="strPath">网站目录</param>
        /// <param name="strRootPath">FTP目录</param>
        /// <param name="strScript">脚本配置</param>
        /// <param name="strPhpPath">PHP路径</param>
        /// <param name="strAspxVer">Asp.net应用程序池方式</param>
        /// <param name="strPoolName">程序池名称</param>
        /// <param name="strPoolClassicMode">64位或32位程序池</param>
        /// <param name="strPool32Bit">是否32位程序池</param>
        /// <param name="strDomains">站点域名</param>
        /// <param name="strDefaultDoc">默认文档</param>
        /// <param name="strRedir301">301重定向地址</param>
        /// <param name="strErr404">404错误页面</param>
        /// <param name="strIisLinkNum">IIS最大连接数</param>
        /// <param name="strBandWidth">网站带宽</param>
        /// <param name="strSpace">磁盘空间大小</param>
        /// <param name="strIpContent">IP安全</param>
        /// <param name="strIpAllowAll">所有客户端安全ip</param>
        /// <param name="strIsSubSite"></param>
        /// <returns></returns>
        public String OBROVIK_SiteCreate(String strSiteName, String strUser, String strPass, String strPath, String strRootPath, String strScript, String strPhpPath, String strAspxVer, String strPoolName, String strPoolClassicMode, String strPool32Bit, String strDomains, String strDefaultDoc, String strRedir301, String strErr404, String strIisLinkNum, String strBandWidth, String strSpace, String strIpContent, String strIpAllowAll, String strIsSubSite = "false")
        {

            String Result = "";
            try
            {
                if ((strSiteName.Length == 0) || (strUser.Length == 0) || (strPass.Length == 0) || (strPath.Length == 0) || (strDomains.Length == 0))
                {

                    return "参数错误";
                }

                // An empty FTP directory falls back to the website directory before both paths are
                // checked.
                if (strRootPath.Length == 0)
                {
                    strRootPath = strPath;

                }
                if (!ObrovikCommon.ApiIsSafePath(strPath) || !ObrovikCommon.ApiIsSafePath(strRootPath))
                {
                    return "不安全的路径";
                }
                // Every step runs even when an earlier one failed, and all their texts are
                // concatenated. Success or failure is decided afterwards only by searching the
                // combined text for 失败, 错误 or 异常. The IIS id is passed empty.
                Result += ObrovikSiteCreate(strSiteName, strUser, strPass, strPath, strPoolName, "");
                Result += OBROVIK_FtpEditVdir(strUser, strPass, strRootPath, "", "1", "FTP_OBROVIK");
                Result += ObrovikSiteEdit(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath, strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, strErr404, strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);
                Result += OBROVIK_SetSiteState(strSiteName, "Start");
                // When every step returns "", the empty text is wrapped to <info></info> and then
                // prefixed to ok:<info></info>. Existing <info> tags, or a leading ok: or err:,
                // are kept rather than added twice.
                if (Result.IndexOf("失败") == -1 && Result.IndexOf("错误") == -1 && Result.IndexOf("异常") == -1)
                {
                    if (Result.IndexOf("<info>") == -1)
                    {
                        Result = "<info>" + Result + "</info>";
                    }

                    if (Result.IndexOf("ok:") != 0)
                    {
                        Result = "ok:" + Result;
                    }

                }
                else
                {

                    if (Result.IndexOf("<info>") == -1)
                    {
                        Result = "<info>" + Result + "</info>";
                    }

                    if (Result.IndexOf("err:") != 0)
                    {
                        Result = "err:" + Result;
                    }
                }
                // Every backslash then becomes "/" and every double quote becomes "|", so paths
                // and messages inside the result carry neither character.
                Result = Result.Replace("\\", "/");
                Result = Result.Replace("\"", "|");

            }
            catch (Exception ex)
            {
                // An exception skips the ok:/err: shaping and returns a bare message.
                Result = "创建站点失败　" + ex.Message.ToString();
            }
            return Result;
        }

        /// <summary>
        /// 创建/编辑指定的IIS子站点
        /// </summary>
        /// <param name="strSiteName">网站名称</param>
        /// <param name="strUser">FTP账户</param>
        /// <param name="strPass">FTP密码</param>
        /// <param name="strPath">网站目录</param>
        /// <param name="strRootPath">FTP目录</param>
        /// <param name="strScript">脚本配置</param>
        /// <param name="strPhpPath">PHP路径</param>
        /// <param name="strAspxVer">Asp.net应用程序池方式</param>
        /// <param name="strPoolName">程序池名称</param>
        /// <param name="strPoolClassicMode">64位或32位程序池</param>
        /// <param name="strPool32Bit">是否32位程序池</param>
        /// <param name="strDomains">站点域名</param>
        /// <param name="strDefaultDoc">默认文档</param>
        /// <param name="strRedir301">301重定向地址</param>
        /// <param name="strErr404">404错误页面</param>
        /// <param name="strIisLinkNum">IIS最大连接数</param>
        /// <param name="strBandWidth">网站带宽</param>
        /// <param name="strSpace">磁盘空间大小</param>
        /// <param name="strIpContent">IP安全</param>
        /// <param name="strIpAllowAll">所有客户端安全ip</param>
        /// <param name="strIsSubSite"></param>
        /// <returns></returns>
        public String OBROVIK_ChildSiteCreate(String strSiteName, String strUser, String strPass, String strPath, String strRootPath, String strScript, String strPhpPath, String strAspxVer, String strPoolName, String strPoolClassicMode, String strPool32Bit, String strDomains, String strDefaultDoc, String strRedir301, String strErr404, String strIisLinkNum, String strBandWidth, String strSpace, String strIpContent, String strIpAllowAll, String strIsSubSite = "false")
        {

            // Runs the same steps, in the same order, with the same ok:/err: shaping as
            // OBROVIK_SiteCreate. The two bodies are identical, so a change to one has to be
            // copied to the other to keep them alike.
            String Result = "";
            try
            {
                if ((strSiteName.Length == 0) || (strUser.Length == 0) || (strPass.Length == 0) || (strPath.Length == 0) || (strDomains.Length == 0))
                {

                    return "参数错误";
                }

                if (strRootPath.Length == 0)
                {
                    strRootPath = strPath;

                }
                if (!ObrovikCommon.ApiIsSafePath(strPath) || !ObrovikCommon.ApiIsSafePath(strRootPath))
                {
                    return "不安全的路径";
                }
                Result += ObrovikSiteCreate(strSiteName, strUser, strPass, strPath, strPoolName, "");
                Result += OBROVIK_FtpEditVdir(strUser, strPass, strRootPath, "", "1", "FTP_OBROVIK");
                Result += ObrovikSiteEdit(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath, strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, strErr404, strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);
                Result += OBROVIK_SetSiteState(strSiteName, "Start");
                if (Result.IndexOf("失败") == -1 && Result.IndexOf("错误") == -1 && Result.IndexOf("异常") == -1)
                {
                    if (Result.IndexOf("<info>") == -1)
                    {
                        Result = "<info>" + Result + "</info>";
                    }

                    if (Result.IndexOf("ok:") != 0)
                    {
                        Result = "ok:" + Result;
                    }

                }
                else
                {

                    if (Result.IndexOf("<info>") == -1)
                    {
                        Result = "<info>" + Result + "</info>";
                    }

                    if (Result.IndexOf("err:") != 0)
                    {
                        Result = "err:" + Result;
                    }
                }
                Result = Result.Replace("\\", "/");
                Result = Result.Replace("\"", "|");

            }
            catch (Exception ex)
            {
                Result = "创建站点失败　" + ex.Message.ToString();
            }
            return Result;
        }



        /// <summary>
        /// 创建指定的程序池
        /// </summary>
        /// <param name="strPoolName"></param>
        /// <param name="NETVersion"></param>
        /// <param name="enable32BitAppOnWin64"></param>
        /// <returns></returns>
        private String ObrovikPoolCreate(String strPoolName, String NETVersion = null, Boolean enable32BitAppOnWin64 = true)
        {

            if (strPoolName.Length == 0)
            {
                return "参数错误";
            }
            String strResult = "";

            try
            {
                if (this.iisManager != null)
                {
                    IIS_DB.ApplicationPoolCore objPool = new ApplicationPoolCore(this.iisManager);
                    // Changes are committed only when POOL_Create returns empty. Non-empty text is
                    // passed back unchanged.
                    strResult = objPool.POOL_Create(strPoolName, NETVersion, enable32BitAppOnWin64);
                    if (strResult == "")
                    {
                        this.iisManager.CommitChanges();

                    }


                }
                return strResult;
            }
            catch (Exception e)
            {
                // Exception text is wrapped in <info> tags, which OBROVIK_SiteCreate's shaping
                // recognises and does not wrap again.
                return "<info>创建程序池异常：" + e.Message.ToString() + "</info>";
            }
        }

        /// <summary>
        /// 创建指定的IIS站点
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <param name="strUser"></param>
        /// <param name="strPass"></param>
        /// <param name="strPath"></param>
        /// <param name="strPoolName"></param>
        /// <param name="strIisid"></param>
        /// <returns></returns>
        private String ObrovikSiteCreate(String strSiteName, String strUser, String strPass, String strPath, String strPoolName, String strIisid)
        {

            String strResult = "";
            if (this.iisManager != null)
            {
                try
                {
                    IIS_DB.IISCore objIIS = new IIS_DB.IISCore(this.iisManager);
                    strResult = objIIS.SITE_CreateSite(strSiteName, strUser, strPass, strPath, strPoolName, strIisid);
                    // The commit runs whatever SITE_CreateSite returned. If an exception comes
                    // after the core returned text, such as during CommitChanges, that text is
                    // returned instead of the generic message. A null manager yields "".
                    this.iisManager.CommitChanges();
                }
                catch (Exception e)
                {
                    if (strResult.Length != 0)
                    {
                        return strResult;
                    }
                    else
                    {
                        return "<info>创建网站失败：" + e.Message.ToString() + "</info>";
                    }
                }
            }
            return strResult;
        }


        /// <summary>
        /// 编辑指定的IIS站点
        /// </summary>
        /// <param name="strDefaultDoc">默认文档</param>
        /// <returns></returns>
        private String ObrovikSiteEdit(String strSiteName, String strUser, String strPass, String strPath, String strRootPath, String strScript, String strPhpPath, String strAspxVer, String strPoolName, String strPoolClassicMode, String strPool32Bit, String strDomains, String strDefaultDoc, String strRedir301, String strErr404, String strIisLinkNum, String strBandWidth, String strSpace, String strIpContent, String strIpAllowAll, String strIsSubSite = "false")
        {

            String strResult = "";
            try
            {

                // A separate ServerManager is opened and disposed here instead of the shared
                // field. This instance reads configuration as saved, so it sees a newly created
                // site only because ObrovikSiteCreate committed it first.
                using (Microsoft.Web.Administration.ServerManager iisManager = new Microsoft.Web.Administration.ServerManager())
                {
                    IIS_DB.IISCore objIIS = new IIS_DB.IISCore(iisManager);
                    strResult = objIIS.SITE_EditSite(strSiteName, strUser, strPass, strPath, strRootPath, strScript, strPhpPath, strAspxVer, strPoolName, strPoolClassicMode, strPool32Bit, strDomains, strDefaultDoc, strRedir301, strErr404, strIisLinkNum, strBandWidth, strSpace, strIpContent, strIpAllowAll, strIsSubSite);
                    iisManager.CommitChanges();
                }
                return strResult;

            }
            catch (Exception e)
            {
                // The message contains 失败, so the marker searches in the creation methods treat it
                // as failure.
                return "修改网站失败：" + e.Message.ToString();
            }

        }


        /// <summary>
        /// 设置指定站点的程序池
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <param name="strPoolName"></param>
        /// <param name="strPool32Bit"></param>
        /// <param name="strPoolClassicMode"></param>
        /// <param name="strAspxVer"></param>
        /// <returns></returns>
        private String ObrovikSetSitePool(String strSiteName, String strPoolName, String strPool32Bit, String strPoolClassicMode, String strAspxVer)
        {
            try
            {
                // Uses its own ServerManager. The root application's pool is set only when the
                // site exists, but the pool settings are applied and committed either way.
                using (Microsoft.Web.Administration.ServerManager iisManager = new Microsoft.Web.Administration.ServerManager())
                {
                    IIS_DB.ApplicationPoolCore objPool = new ApplicationPoolCore(iisManager);
                    Microsoft.Web.Administration.Site site = iisManager.Sites[strSiteName];
                    if (site != null)
                    {
                        site.Applications["/"].ApplicationPoolName = strPoolName;
                    }
                    // "1" or "true" in any case turns 32-bit on, and anything else, including ""
                    // or "0", leaves it off. Classic mode is chosen by "true" or "classic" in any
                    // case, or by "1", so "Integrated" gives integrated mode.
                    Boolean bUsePool32Bit = false;
                    if ((strPool32Bit == "1") || (strPool32Bit.ToLower() == "true"))
                    {
                        bUsePool32Bit = true;
                    }
                    Boolean bUseClassicMode = false;
                    if ((strPoolClassicMode.ToLower() == "true") || (strPoolClassicMode.ToLower() == "classic") || (strPoolClassicMode == "1"))
                    {
                        bUseClassicMode = true;
                    }
                    // POOL_Set's return text is ignored, so only an exception changes the empty
                    // success result.
                    objPool.POOL_Set(strPoolName, strAspxVer, bUseClassicMode, bUsePool32Bit);
                    iisManager.CommitChanges();
                }

                return "";
            }
            catch (Exception e)
            {
                return "设置程序池异常：" + e.Message.ToString();
            }
        }


        /// <summary>
        /// Converts the text flags by the same rules as ObrovikSetSitePool and applies them through
        /// POOL_Set on the shared manager. It commits whether POOL_Set's text is empty or not, and
        /// returns that text.
        /// </summary>
        private String ObrovikSetPoolInfo(String strPoolName, String strPool32Bit, String strPoolClassicMode, String strAspxVer)
        {

            String strResult = "";
            try
            {
                if (this.iisManager == null)
                {
                    strResult = "未知错误";

                }
                IIS_DB.ApplicationPoolCore objPool = new ApplicationPoolCore(this.iisManager);

                Boolean bUsePool32Bit = false;
                if ((strPool32Bit == "1") || (strPool32Bit.ToLower() == "true"))
                {
                    bUsePool32Bit = true;
                }

                Boolean bUseClassicMode = false;
                if ((strPoolClassicMode.ToLower() == "true") || (strPoolClassicMode.ToLower() == "classic") || (strPoolClassicMode == "1"))
                {
                    bUseClassicMode = true;
                }


                strResult = objPool.POOL_Set(strPoolName, strAspxVer, bUseClassicMode, bUsePool32Bit);
                this.iisManager.CommitChanges();
            }
            catch (Exception e)
            {
                return "设置程序池异常：" + e.Message.ToString();
            }
            return strResult;
        }
        #endregion
    }
}
