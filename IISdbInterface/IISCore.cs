/*
 * Reads and edits IIS site settings through a Microsoft.Web.Administration ServerManager held by
 * IISCore. Most SITE_ methods look a site up by name and return an error message if it is missing.
 * They then write attributes into the applicationHost configuration for that site: handlers,
 * anonymous authentication, HTTP errors, redirects, default documents, bindings, IP restrictions,
 * limits and logging. A method returns an empty string on success. SITE_CreateSite and
 * SITE_EditSite chain the single-setting methods together. None of the edits reach IIS until
 * SaveChange commits the shared ServerManager, so callers must run every edit on the same instance
 * before committing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using Microsoft.Web.Administration;
using System.Management;

namespace IIS_DB
{
    class IISCore
    {
        /// <summary>
        /// Shared manager that every SITE_ method reads and edits; it stays null when the
        /// parameterless constructor is used, and only SaveChange checks for that.
        /// </summary>
        private ServerManager iisManager;

        public IISCore()
        {
        }
        /// <summary>
        /// Callers must use this constructor before any SITE_ method, because those methods use
        /// iisManager directly without a null check.
        /// </summary>
        public IISCore(ServerManager iisManager)
        {
            this.iisManager = iisManager;
        }
        /// <summary>
        /// Writes all pending edits made by the other methods in one commit; without this call,
        /// their changes stay only in memory.
        /// </summary>
        public void SaveChange()
        {
            if (iisManager != null)
            {
                iisManager.CommitChanges();
            }
        }

        #region SITE

        /// <summary>
        /// Compares the pool of each site's first application case-insensitively and joins matching
        /// site names with '|', for example "a|b"; sites with no applications are skipped, and an
        /// empty string means no match.
        /// </summary>
        public string SITE_GetSitesByPoolName(string strPoolName)
        {
            StringBuilder sbData = new StringBuilder();
            for (int i = 0; i < iisManager.Sites.Count; i++)
            {
                ApplicationCollection apps = iisManager.Sites[i].Applications;
                if (apps.Count > 0)
                {
                    string strPool = apps[0].ApplicationPoolName.ToLower();
                    if (strPool == strPoolName.ToLower())
                    {
                        if (sbData.Length > 0)
                        {
                            sbData.Append("|");
                        }
                        sbData.Append(iisManager.Sites[i].Name);

                    }
                }
            }
            return sbData.ToString();
        }
        //更新FTP匿名账户的账户及密码（WINXP的FTP设置无用）
        public string SITE_SetFtpPassword(string strSiteName, string strUser, string strPass)
        {
            // The empty-argument check comes before any change; the account password below is
            // changed through UserCore before the site lookup, so it changes even when the site
            // name is not found.
            if (strSiteName.Length == 0 || strUser.Length == 0 || strPass.Length == 0)
            {
                return "参数错误";
            }
            string strResult = "";
            UserCore.UserSetPassword(strUser, strPass);//更改帐户密码
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            Configuration config = iisManager.GetApplicationHostConfiguration();
            // Writes the anonymous authentication account for the site's location path in
            // applicationHost, the same section SITE_SetWebPassword and SITE_CreateSite use.
            ConfigurationSection anonSection = config.GetSection("system.webServer/security/authentication/anonymousAuthentication", strSiteName);
            anonSection["enabled"] = true;
            anonSection["userName"] = strUser;
            anonSection["password"] = strPass;
            return strResult;
        }
        //更新WEB匿名账户的账户及密码
        public string SITE_SetWebPassword(string strSiteName, string strUser, string strPass)
        {
            string strResult = "";
            // The site lookup result is not checked here, so an unknown name still leads to a
            // write to a location section of that name.
            Site site = iisManager.Sites[strSiteName];
            Configuration config = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection anonSection = config.GetSection("system.webServer/security/authentication/anonymousAuthentication", strSiteName);
            anonSection["enabled"] = true;
            anonSection["userName"] = strUser;
            anonSection["password"] = strPass;
            return strResult;
        }
        public string SITE_SetHandler(string strSiteName, string strScript, string strPhpPath)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Normalizes the script list so each token is comma-bounded: "ASP,,PHP" becomes
            // ",ASP,PHP," and then ",asp,php,", which lets the ",asp," test match whole tokens
            // only.
            strScript = "," + strScript + ",";
            strScript = strScript.Replace(" ", "");
            strScript = strScript.Replace(",,", ",");
            strScript = strScript.ToLower();

            string strPath = "";
            bool bHaveASP = false;
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            Configuration config = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection handlersSection = config.GetSection("system.webServer/handlers", strSiteName);
            ConfigurationElementCollection handlersAppCollection = handlersSection.GetCollection();
            bool bIsClear = false;
            // Without "aspx" anywhere in the list, every handler of the site is removed and a
            // fixed set is rebuilt later; with it, existing handlers stay and only the PHP and ASP
            // ones are edited.
            if (strScript.IndexOf("aspx") == -1)
            {
                bIsClear = true;
                //清空映射
                for (int i = handlersAppCollection.Count - 1; i >= 0; i--)
                {
                    handlersAppCollection.RemoveAt(i);
                }
            }
            else
            {
                //删除以前的http配置
                for (int i = handlersAppCollection.Count - 1; i >= 0; i--)
                {
                    strPath = (string)handlersAppCollection[i].GetAttributeValue("path");
                    strPath = strPath.ToLower();
                    // A *.php mapping is always dropped here so the FastCGI one below is the only
                    // PHP handler.
                    if (strPath == "*.php")
                    {
                        handlersAppCollection.RemoveAt(i);
                    }
                    else if (strPath == "*.asp" || strPath == "*.asa")
                    {
                        // ASP/ASA mappings stay only when "asp" is a whole token; bHaveASP then
                        // prevents adding a second ASPClassic entry below.
                        if (strScript.IndexOf(",asp,") == -1)
                        {
                            handlersAppCollection.RemoveAt(i);
                        }
                        else
                        {
                            bHaveASP = true;
                        }
                    }
                }

            }
            // This is a plain substring test, not a token test, and the handler is added only when
            // the given processor path exists as a file.
            if (strScript.IndexOf("php") != -1 && strPhpPath.Length != 0)
            {
                if (ObrovikFile.IsFileExists(strPhpPath))
                {
                    ConfigurationElement handerAppFile = handlersAppCollection.CreateElement("add");
                    handerAppFile["name"] = "FastCGI";
                    handerAppFile["path"] = "*.php";
                    handerAppFile["verb"] = "*";
                    handerAppFile["modules"] = "FastCgiModule";
                    handerAppFile["scriptProcessor"] = strPhpPath;
                    handerAppFile["resourceType"] = "File";
                    handlersAppCollection.AddAt(0, handerAppFile);
                }
            }
            // Each AddAt(0) inserts at the front, so later inserts end up earlier in the list.
            // After a clear with both asp and php, the order is StaticFile, SSINC-stm,
            // SSINC-shtml, SSINC-shtm, ASPClassic, FastCGI.
            if (bHaveASP == false && strScript.IndexOf(",asp,") != -1)
            {
                ConfigurationElement handerAppFile = handlersAppCollection.CreateElement("add");
                handerAppFile["name"] = "ASPClassic";
                handerAppFile["path"] = "*.asp";
                handerAppFile["verb"] = "GET,HEAD,POST,TRACE";
                handerAppFile["modules"] = "IsapiModule";
                handerAppFile["scriptProcessor"] = "%windir%\\system32\\inetsrv\\asp.dll";
                handerAppFile["resourceType"] = "File";
                handerAppFile["requireAccess"] = "Script";
                handlersAppCollection.AddAt(0, handerAppFile);
            }
            // Only after a full clear are the server-side include and static file handlers
            // re-added, since the non-clearing branch leaves them in place.
            if (bIsClear)
            {
                ConfigurationElement handerAppFile = handlersAppCollection.CreateElement("add");
                handerAppFile["name"] = "SSINC-shtm";
                handerAppFile["path"] = "*.shtm";
                handerAppFile["verb"] = "GET,HEAD,POST,TRACE";
                handerAppFile["modules"] = "ServerSideIncludeModule";
                handerAppFile["scriptProcessor"] = "";
                handerAppFile["resourceType"] = "File";
                handerAppFile["requireAccess"] = "Script";
                handlersAppCollection.AddAt(0, handerAppFile);
                handerAppFile = handlersAppCollection.CreateElement("add");
                handerAppFile["name"] = "SSINC-shtml";
                handerAppFile["path"] = "*.shtml";
                handerAppFile["verb"] = "GET,HEAD,POST,TRACE";
                handerAppFile["modules"] = "ServerSideIncludeModule";
                handerAppFile["scriptProcessor"] = "";
                handerAppFile["resourceType"] = "File";
                handerAppFile["requireAccess"] = "Script";
                handlersAppCollection.AddAt(0, handerAppFile);
                handerAppFile = handlersAppCollection.CreateElement("add");
                handerAppFile["name"] = "SSINC-stm";
                handerAppFile["path"] = "*.stm";
                handerAppFile["verb"] = "GET,HEAD,POST,TRACE";
                handerAppFile["modules"] = "ServerSideIncludeModule";
                handerAppFile["scriptProcessor"] = "";
                handerAppFile["resourceType"] = "File";
                handerAppFile["requireAccess"] = "Script";
                handlersAppCollection.AddAt(0, handerAppFile);
                handerAppFile = handlersAppCollection.CreateElement("add");
                handerAppFile["name"] = "StaticFile";
                handerAppFile["path"] = "*";
                handerAppFile["verb"] = "GET,HEAD,POST,TRACE";
                handerAppFile["modules"] = "StaticFileModule,DefaultDocumentModule,DirectoryListingModule";
                handerAppFile["scriptProcessor"] = "";
                handerAppFile["resourceType"] = "Either";
                handlersAppCollection.AddAt(0, handerAppFile);
            }
            // Set on every path so scripts are allowed to run alongside read access.
            handlersSection["accessPolicy"] = "Read, Script";
            return "";
        }

        /// <summary>
        /// Picks the first free site ID at or above the requested one. For example, input "0" or
        /// unparseable text starts at 6000; if sites 6000 and 6001 exist, the result is 6002.
        /// </summary>
        public long SITE_GetNewIISID(string strIisid)
        {
            long lgIndex = 0;
            try
            {
                lgIndex = Convert.ToInt64(strIisid);
            }
            catch (System.Exception)
            {
                lgIndex = 0;
            }
            if (lgIndex == 0)
            {
                lgIndex = 6000;
            }
            bool bFlag = false;
            // Rescans all sites after each increment, because any site may hold the next candidate
            // ID.
            for (; ; )
            {
                bFlag = false;
                for (int i = 0; i < iisManager.Sites.Count; i++)
                {
                    try
                    {
                        if (iisManager.Sites[i].Id == lgIndex)
                        {
                            bFlag = true;
                            break;
                        }
                    }
                    catch
                    {
                        bFlag = false;
                    }
                }
                if (bFlag)
                {
                    lgIndex++;
                }
                else
                {
                    break;
                }
            }
            return lgIndex;
        }

        /// <summary>
        /// Any flag other than "0", "false", "stop" or "disable" (after trim and lower-casing),
        /// including an empty one, means start.
        /// </summary>
        public string SITE_SetState(string strSiteName, string strStartFlag = "Start")
        {
            strStartFlag = strStartFlag.Trim();
            strStartFlag = strStartFlag.ToLower();
            if (strStartFlag == "0" || strStartFlag == "false" || strStartFlag == "stop" || strStartFlag == "disable")
            {
                strStartFlag = "Stop";
            }
            else
            {
                strStartFlag = "Start";
            }

            string strResult = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            if (strStartFlag == "Start")
            {
                // Start is called for any state other than Started or Starting, and Stop only for
                // those two, so repeated calls in the same direction do nothing.
                if (site.State != ObjectState.Started && site.State != ObjectState.Starting)
                {
                    site.Start();
                }
            }
            else
            {
                if (site.State == ObjectState.Started || site.State == ObjectState.Starting)
                {
                    // Stopping also clears auto-start so the site stays down after a service
                    // restart; starting does not set it back to true.
                    site.ServerAutoStart = false;
                    site.Stop();
                }
            }
            return strResult;
        }

        /// <summary>
        /// Returns 1 while the site is Started or Starting, and 0 for any other state or an unknown
        /// site name.
        /// </summary>
        public long SITE_GetState(string strSiteName)
        {
            long nResult = 0;
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return 0;
            }
            if (site.State == ObjectState.Started || site.State == ObjectState.Starting)
            {
                nResult = 1;
                return nResult;
            }
            return nResult;
        }
        public string SITE_SetScriptMapping(string strSiteName, string strScriptType, string strScriptProcessor, string strModulesType = "IsapiModule")
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Strips '*', '-' and '.' so "*.php", ".php" and "php" all give the handler name
            // "php-map" and the path "*.php".
            strScriptType = strScriptType.Replace("*", "");
            strScriptType = strScriptType.Replace("-", "");
            strScriptType = strScriptType.Replace(".", "");

            string strHandlerName = strScriptType + "-map";
            strScriptType = "*." + strScriptType;

            string strResult = "";
            string strName = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            Configuration config = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection handlersSection = config.GetSection("system.webServer/handlers", strSiteName);
            ConfigurationElementCollection handlersAppCollection = handlersSection.GetCollection();
            // Removes any earlier handler with the same generated name, so calling this again
            // replaces the mapping.
            for (int i = 0; i < handlersAppCollection.Count; i++)
            {
                strName = (string)handlersAppCollection[i].GetAttributeValue("name");
                if (strName == strHandlerName)
                {
                    handlersAppCollection.RemoveAt(i);
                }
            }
            // An empty processor only removes the mapping; a non-empty one adds it at the front so
            // it wins over later handlers for the same path.
            if (strScriptProcessor.Length != 0)
            {
                ConfigurationElement handerAppFile = handlersAppCollection.CreateElement("add");
                handerAppFile["name"] = strHandlerName;
                handerAppFile["path"] = strScriptType;
                handerAppFile["modules"] = strModulesType;
                // The server-side include module gets no scriptProcessor and a narrower verb list;
                // other modules get every verb and the given processor.
                if ("ServerSideIncludeModule" == strModulesType)
                {
                    handerAppFile["verb"] = "GET,HEAD,POST";
                    handerAppFile["resourceType"] = "File";
                }
                else
                {
                    handerAppFile["verb"] = "*";
                    handerAppFile["resourceType"] = "File";
                    handerAppFile["scriptProcessor"] = strScriptProcessor;
                }
                handlersAppCollection.AddAt(0, handerAppFile);
            }
            return strResult;
        }

        public bool SITE_IsExists(string strSiteName)
        {
            if (iisManager.Sites[strSiteName] == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when any site has the given ID; an exception while reading a site's Id also returns
        /// true, so that ID is treated as taken.
        /// </summary>
        public bool SITE_IsExistsByIISID(long longSiteIISID)
        {
            for (int i = 0; i < iisManager.Sites.Count; i++)
            {
                try
                {
                    if (iisManager.Sites[i].Id == longSiteIISID)
                    {
                        return true;
                    }
                }
                catch
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// With runType "1" or "true", only Started or Starting sites are listed; otherwise every
        /// site name is joined with '|'.
        /// </summary>
        public string SITE_ListSites(string runType)
        {
            bool bRun = false;
            if (runType == "1" || runType == "true")
            {
                bRun = true;
            }
            StringBuilder sbData = new StringBuilder();
            for (int i = 0; i < iisManager.Sites.Count; i++)
            {
                if (bRun)
                {
                    try
                    {
                        if (iisManager.Sites[i].State == ObjectState.Started || iisManager.Sites[i].State == ObjectState.Starting)
                        {
                            if (sbData.Length > 0)
                            {
                                sbData.Append("|");
                            }
                            string strSiteName = iisManager.Sites[i].Name;
                            sbData.Append(strSiteName);
                        }
                    }
                    catch
                    {
                        // On a state read error, the error text is appended without a '|'
                        // separator before it.
                        sbData.Append("程序出错");
                    }
                }
                else
                {
                    if (sbData.Length > 0)
                    {
                        sbData.Append("|");
                    }
                    sbData.Append(iisManager.Sites[i].Name);
                }
            }
            return sbData.ToString();
        }
        public string SITE_SetSiteName(string strOldSiteName, string strNewSiteName)
        {
            if (strOldSiteName.Length == 0 || strNewSiteName.Length == 0)
            {
                return "参数错误";
            }
            Site site = iisManager.Sites[strOldSiteName];
            if (site == null)
            {
                return "网站不存在：" + strOldSiteName;
            }

            // Only the name changes; the site's ID, bindings and applications stay the same.
            site.Name = strNewSiteName;
            return "";
        }
        //设置网站的404错误定向
        public string SITE_Set404(string strSiteName, string str404)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            str404 = str404.Replace(" ", "");
            string strLanguagePath = "";
            long lgValue = 0;
            string strResult = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            Configuration config = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection httpErrorsSection = config.GetSection("system.webServer/httpErrors", strSiteName);
            ConfigurationElementCollection httpErrorsCollection = httpErrorsSection.GetCollection();
            // An empty value turns the custom 404 off: it uses DetailedLocalOnly mode and the
            // language-prefixed 404.htm under the IIS custerr folder. A non-empty value switches
            // to Custom mode with that file.
            if (str404.Length == 0)
            {
                httpErrorsSection["errorMode"] = "DetailedLocalOnly";
                strLanguagePath = "%SystemDrive%\\inetpub\\custerr";
                str404 = "404.htm";
            }
            else
            {
                httpErrorsSection["errorMode"] = "Custom";
            }
            int count;
            // Removes only the first 404 entry found and then stops, so the single new entry added
            // below replaces it.
            for (count = 0; count < httpErrorsCollection.Count; count++)
            {
                lgValue = Convert.ToInt64(httpErrorsCollection[count].GetAttributeValue("statusCode"));
                if (lgValue == 404)
                {
                    httpErrorsCollection.RemoveAt(count);
                    break;
                }
            }

            ConfigurationElement errorElement = httpErrorsCollection.CreateElement("error");
            errorElement["statusCode"] = 404;
            // subStatusCode -1 applies the entry to all 404 substatus codes.
            errorElement["subStatusCode"] = "-1";
            errorElement["responseMode"] = "File";
            errorElement["path"] = str404;
            if (strLanguagePath.Length != 0)
            {
                errorElement["prefixLanguageFilePath"] = strLanguagePath;
            }
            httpErrorsCollection.Add(errorElement);
            return strResult;
        }
        //设置网站URL 301重定向
        public string SITE_Set301(string strSiteName, string str301)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            str301 = str301.Replace(" ", "");
            string strResult = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            Configuration config = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection httpRedirectSection = config.GetSection("system.webServer/httpRedirect", strSiteName);
            // An empty target turns redirection off and resets it to non-exact with status Found;
            // any target becomes an exact, permanent redirect.
            if (str301.Length == 0)
            {
                httpRedirectSection["enabled"] = false;
                httpRedirectSection["destination"] = "";
                httpRedirectSection["exactDestination"] = false;
                httpRedirectSection["httpResponseStatus"] = "Found";
            }
            else
            {
                httpRedirectSection["enabled"] = true;
                httpRedirectSection["destination"] = str301;
                httpRedirectSection["exactDestination"] = true;
                httpRedirectSection["httpResponseStatus"] = "Permanent";
            }
            return strResult;
        }
        //设置网站默认文档
        public string SITE_SetDefaultDoc(string strSiteName, string strDefDocument)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Spaces are removed, and ASCII and full-width commas become '|'. One pass collapses
            // "||", so "a.htm, b.htm" becomes "a.htm|b.htm".
            strDefDocument = strDefDocument.Replace(" ", "");
            strDefDocument = strDefDocument.Replace(",", "|");
            strDefDocument = strDefDocument.Replace("，", "|");
            strDefDocument = strDefDocument.Replace("||", "|");
            string strResult = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            Configuration config = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection defaultDocumentSection = config.GetSection("system.webServer/defaultDocument", strSiteName);
            ConfigurationElementCollection defaultDocumentCollection = defaultDocumentSection.GetCollection("files");
            // The list is cleared first, so the given documents replace rather than extend the
            // site's defaults, in the given order.
            defaultDocumentCollection.Clear();
            defaultDocumentSection["enabled"] = true;
            List<string> valList = ObrovikCommon.SplitSection(strDefDocument, '|');
            for (int i = 0; i < valList.Count; i++)
            {
                // An entry whose add throws is skipped silently, and the rest are still added.
                try
                {
                    ConfigurationElement docElement = defaultDocumentCollection.CreateElement("add");
                    docElement["value"] = valList[i].Trim();
                    defaultDocumentCollection.Add(docElement);
                }
                catch (System.Exception)
                {
                }
            }
            return strResult;
        }
        //设置网站域名绑定
        public string SITE_SetHttpDomain(string strSiteName, string strDomain)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            strDomain = strDomain.Replace(" ", "");
            strDomain = strDomain.Replace(",", "|");
            strDomain = strDomain.Replace("，", "|");
            strDomain = strDomain.Replace("||", "|");
            // The empty check runs before Bindings.Clear, so empty input leaves the existing
            // bindings untouched.
            if (strDomain.Length == 0)
            {
                return "域名不能为空";
            }
            string strResult = "";
            string strValue = "";
            string strPort = "";
            string strIp = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站" + strSiteName + "不存在";
            }
            // Every binding is removed and rebuilt from the list, so any binding not in the input,
            // including non-http ones, is lost.
            iisManager.Sites[strSiteName].Bindings.Clear();
            string strNewName = "";
            List<string> valList = ObrovikCommon.SplitSection(strDomain, '|');
            for (int i = 0; i < valList.Count; i++)
            {
                strValue = valList[i].Trim();
                // A bare host binds to all addresses on port 80 ("*:80:host"). For "host:port",
                // the parts are swapped into "*:port:host": for "a.com:8080", the colon is at
                // index 5, so the right part gets length 4 and the left part gets length 5.
                if (strValue.IndexOf(':') == -1)
                {
                    strNewName = "*:80:" + strValue;
                }
                else
                {
                    strPort = ObrovikCommon.GetRightSubstring(strValue, strValue.Length - strValue.IndexOf(':') - 1);
                    strIp = ObrovikCommon.GetLeftSubstring(strValue, strValue.IndexOf(':'));
                    strNewName = "*:" + strPort + ":" + strIp;
                }
                iisManager.Sites[strSiteName].Bindings.Add(strNewName, "http");
            }

            return strResult;
        }

        public string SITE_SetIpSecurity(string strSiteName, string strIpContent, string strIpAllowAll)
        {
            string strResult = "";
            string strAllowFlag = "true";
            // Allow-all inverts the list: listed addresses are denied and unlisted ones allowed.
            // Otherwise, listed addresses are allowed and all others denied.
            if (strIpAllowAll == "true" || strIpAllowAll == "1")
            {
                strIpAllowAll = "true";
                strAllowFlag = "false";
            }
            else
            {
                strIpAllowAll = "false";
                strAllowFlag = "true";
            }
            strIpContent = strIpContent.Replace(" ", "");
            strIpContent = strIpContent.Replace(",", "|");
            strIpContent = strIpContent.Replace("，", "|");
            strIpContent = strIpContent.Replace("||", "|");
            List<string> valList = ObrovikCommon.SplitSection(strIpContent, '|');
            string strIpSave = "";
            string strIpMask = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站" + strSiteName + "不存在";
            }
            Configuration config = iisManager.GetApplicationHostConfiguration();
            ConfigurationSection ipSecuritySection = config.GetSection("system.webServer/security/ipSecurity", strSiteName);
            ConfigurationElementCollection ipSecurityCollection = ipSecuritySection.GetCollection();
            // Existing entries are cleared, so the list given here fully replaces the site's IP
            // rules.
            ipSecurityCollection.Clear();
            for (int i = 0; i < valList.Count; i++)
            {
                // Entries have the form "ip" or "ip:mask"; the mask is kept only when it contains
                // a dot, is longer than six characters and passes IsValidIP, and otherwise the
                // entry is stored without a mask.
                int nIndex = valList[i].IndexOf(':');
                strIpSave = "";
                strIpMask = "";
                if (nIndex == -1)
                {
                    strIpSave = valList[i];
                }
                else
                {
                    strIpSave = ObrovikCommon.GetLeftSubstring(valList[i], nIndex);
                    strIpMask = ObrovikCommon.GetRightSubstring(valList[i], valList[i].Length - nIndex - 1);
                    if (strIpMask.IndexOf('.') != -1 && strIpMask.Length > 6)
                    {
                        if (!ObrovikCommon.IsValidIP(strIpMask))
                        {
                            strIpMask = "";
                        }
                    }
                    else
                    {
                        strIpMask = "";
                    }
                }
                // The address must pass the same dot, length and IsValidIP checks, or the entry is
                // skipped; an add that throws is also skipped.
                if (strIpSave.IndexOf('.') != -1 && strIpSave.Length > 6 && ObrovikCommon.IsValidIP(strIpSave))
                {
                    try
                    {
                        ConfigurationElement ipElement = ipSecurityCollection.CreateElement("add");
                        ipElement["ipAddress"] = strIpSave;
                        ipElement["allowed"] = strAllowFlag;
                        if (strIpMask.Length != 0)
                        {
                            ipElement["subnetMask"] = strIpMask;
                        }
                        ipSecurityCollection.Add(ipElement);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            // Written after the loop, so the unlisted policy applies even when no entry was valid.
            ipSecurityCollection["allowUnlisted"] = strIpAllowAll;
            return strResult;
        }

        /// <summary>
        /// Returns an empty string both when the site is removed and when no site has that name.
        /// </summary>
        public string SITE_DeleteSite(string strSiteName)
        {
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "";
            }
            iisManager.Sites.Remove(site);
            return "";
        }
        //设置网站链接数和带宽限制
        public string SITE_SetSiteLimit(string strSiteName, string strIisLinkNum, string strBandWidth)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            long lgLinkNum = 0;
            // Text that Convert.ToInt32 rejects or that overflows Int32, and zero, all become
            // 4294967295, the largest unsigned 32-bit value, for both the connection and bandwidth
            // limits.
            try
            {
                lgLinkNum = Convert.ToInt32(strIisLinkNum);
            }
            catch (System.Exception)
            {
                lgLinkNum = 4294967295;
            }
            if (lgLinkNum == 0)
            {
                lgLinkNum = 4294967295;
            }

            long lgBandWidth = 0;
            try
            {
                lgBandWidth = Convert.ToInt32(strBandWidth);
            }
            catch (System.Exception)
            {
                lgBandWidth = 4294967295;
            }
            if (lgBandWidth == 0)
            {
                lgBandWidth = 4294967295;
            }
            string strResult = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            site.Limits.MaxConnections = lgLinkNum;
            site.Limits.MaxBandwidth = lgBandWidth;
            return strResult;
        }

        public string SITE_SetSiteLogDirectory(string strSiteName, string strLogPath)
        {
            if (strSiteName.Length == 0)
            {
                return "参数错误";
            }
            // Forward slashes become backslashes, and one pass collapses doubled backslashes, so
            // "D:/logs//site" becomes "D:\logs\site".
            strLogPath = strLogPath.Replace("/", "\\");
            strLogPath = strLogPath.Replace("\\\\", "\\");
            string strResult = "";
            Site site = iisManager.Sites[strSiteName];
            if (site == null)
            {
                return "网站不存在";
            }
            site.LogFile.Directory = strLogPath;
            return strResult;
        }

        #endregion
        #region MIME

        public string MIME_SetKey(string strOldMimeData, string strNewMimeData)
        {
            string strResult = "";
            return strResult;
        }
        #endregion

        #region 创建/编辑站点
        //创建一个站点，完成站点所有基本设置
        public string SITE_CreateSite(string strSiteName, string strUser, string strPass, string strPath,
            string strPoolName, string strIisid)
        {
            // Appends a trailing backslash and collapses a doubled one, so "D:\web" and "D:\web\"
            // both become "D:\web\".
            strPath = strPath + "\\";
            strPath = strPath.Replace("\\\\", "\\");
            string strResult = "";
            try
            {
                // The first binding is every address on port 80 with no host name; SITE_EditSite
                // later replaces it through SITE_SetHttpDomain.
                iisManager.Sites.Add(strSiteName, "http", "*:80:", strPath);
                Site site = iisManager.Sites[strSiteName];
                site.Applications["/"].ApplicationPoolName = strPoolName;//应用程序池名称
                // The ID is picked after Sites.Add, with the new site already in the collection,
                // and it overwrites the ID set by Add.
                long newIISID = SITE_GetNewIISID(strIisid);
                site["id"] = newIISID;//网站ID
                site["serverAutoStart"] = "true";
                Configuration config = iisManager.GetApplicationHostConfiguration();
                ConfigurationSection anonSection = config.GetSection("system.webServer/security/authentication/anonymousAuthentication", site.Name);
                anonSection["enabled"] = true;//开启匿名
                anonSection["userName"] = strUser;
                anonSection["password"] = strPass;

                // On success, the result wraps the ID in iisid tags; any exception during the
                // steps above gives an info element with the message instead. Nothing is committed
                // here.
                strResult = "<iisid>" + newIISID.ToString() + "</iisid>";
            }
            catch (System.Exception e)
            {
                //<info>失败：xxxx</info>
                strResult = "<info>创建网站" + strSiteName + "失败：" + e.Message.ToString() + "</info>";
            }
            return strResult;
        }
        public string SITE_EditSite(string strSiteName, string strUser, string strPass, string strPath, string strRootPath, string strScript, string strPhpPath, string strAspxVer, string strPoolName, string strPoolClassicMode, string strPool32Bit, string strDomains, string strDefaultDoc, string strRedir301, string strErr404, string strIisLinkNum, string strBandWidth, string strSpace, string strIpContent, string strIpAllowAll, string strIsSubSite = "false")
        {
            string strResult = "";
            // Collapses doubled backslashes so the 404 path built below does not get a double
            // separator.
            strPath = strPath.Replace("\\\\", "\\");
            if (!SITE_IsExists(strSiteName))
            {
                strResult = "err:<info>失败：网站" + strSiteName + "不存在</info>";
                return strResult;
            }

            // Each setter returns an empty string on success, so an empty total means every step
            // passed; a failed step adds its message, and later steps still run.
            strResult += SITE_SetFtpPassword(strSiteName, strUser, strPass);//更新FTP匿名账号
            strResult += SITE_SetHandler(strSiteName, strScript, strPhpPath);//脚本类型
            strResult += SITE_SetHttpDomain(strSiteName, strDomains);//域名绑定 
            strResult += SITE_SetDefaultDoc(strSiteName, strDefaultDoc);//默认文档
            // A non-empty 404 file name is made absolute under the site path, while an empty one
            // stays empty so SITE_Set404 restores the default error page.
            if (strErr404.Length != 0)
            {
                strErr404 = strPath + "\\" + strErr404;
                strErr404 = strErr404.Replace("\\\\", "\\");
            }
            strResult += SITE_Set404(strSiteName, strErr404);//设置网站404错误文件定向
            strResult += SITE_Set301(strSiteName, strRedir301);//URL重定向
            strResult += SITE_SetSiteLimit(strSiteName, strIisLinkNum, strBandWidth);//网站连接数限制
            strResult += SITE_SetIpSecurity(strSiteName, strIpContent, strIpAllowAll);//IP黑白名单限制
            return strResult;
        }
        #endregion
    }
}
