/*
 * Binds a certificate to an IIS site on port 443 through a caller-supplied ServerManager, and
 * removes or detects such bindings. CreateSSL and SiteAddSSL both drop the site's existing 443
 * bindings and add one "*:443:host" binding with the certificate from the MY store. On newer
 * Windows they then set sslFlags. CreateSSL removes the old bindings inline and returns exceptions
 * as text, while SiteAddSSL calls SiteDeleteSSL and lets exceptions propagate. Nothing here
 * commits the manager.
 */
using System.Security.Permissions;
using Microsoft.Win32;
using Microsoft.Web.Administration;
using System;

namespace IIS_DB
{
    public class SSLCore
    {
        private ServerManager iisManager;
        public SSLCore() { }
        public SSLCore(ServerManager iisManager)
        {
            this.iisManager = iisManager;
        }

        /// <summary>
        /// 开启SSL
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="strDomain">ssl域名</param>
        /// <param name="strCertHash">证书Hash</param>
        /// <returns></returns>
        public string CreateSSL(string siteName, string strDomain, string strCertHash)
        {
            if (siteName.Length <= 0)
            {
                return "参数错误。";
            }

            // The hash must be 40 hex characters, which is 20 bytes, the SHA-1 thumbprint form
            // used for certificates.
            if (strCertHash.Length != 40)
            {
                return "参数错误。";
            }

            Version OsVersion = Environment.OSVersion.Version;

            // Version 6.2 gives 62, the threshold tested further down.
            int iOsVer = OsVersion.Major * 10 + OsVersion.Minor;

            string strTmp = strDomain;
            strTmp = strTmp.ToLower();
            if (strTmp.IndexOf("https://") != -1)
            {
                strDomain = strDomain.Substring(8, strDomain.Length - 8);
            }
            else if (strTmp.IndexOf("http://") != -1)
            {
                strDomain = strDomain.Substring(7, strDomain.Length - 7);
            }

            string strErr = "";
            try
            {
                byte[] certHash = ObrovikCommon.HexStringToByteArray(strCertHash);
                // An unknown site name makes Sites[siteName] null, and the resulting exception is
                // returned as the error text.
                for (int i = 0; i < iisManager.Sites[siteName].Bindings.Count; i++)
                {
                    Binding bi = iisManager.Sites[siteName].Bindings[i];
                    if (bi.EndPoint != null && bi.EndPoint.Port == 443)
                    {
                        iisManager.Sites[siteName].Bindings.Remove(bi);
                        // Stepping i back after a removal stops the next binding, which has
                        // shifted into slot i, from being skipped.
                        i--;
                    }
                }

                // The format is IP:port:host, with '*' for all addresses; an empty domain gives
                // "*:443:".
                string wsSSLBindingInformation = string.Format("*:{0}:{1}", 443, strDomain);

                iisManager.Sites[siteName].Bindings.Add(wsSSLBindingInformation, certHash, "MY");
                // The binding just added is taken to be the last one in the collection.
                Binding lastBind= iisManager.Sites[siteName].Bindings[iisManager.Sites[siteName].Bindings.Count-1];
                
                //强制开启SSL IIS服务器
                if (lastBind.Attributes.Count > 5)
                {
                    lastBind.Attributes[2].Value = 1;
                }

                //Win8及以上，可用SslFlags参数 ，版本号6.2（windows8\2012)对应此版本号为62,版本号6.3（2012R2\win8.1)对应此版本号为63

                if(iOsVer>=62)
                {

                    // sslFlags 1 turns on Server Name Indication, which needs a host name, so an
                    // empty domain gets 0.
                    if (strDomain.Length != 0)//server name
                    {
                        lastBind.SetAttributeValue("sslFlags", 1);
                    }
                    else
                    {
                        lastBind.SetAttributeValue("sslFlags",0);
                    }
                }
            }
            catch (Exception ex)
            {
                strErr = "SSL开启失败：" + ex.ToString();
            }

            return strErr;
        }

        //添加ssl(先删除有证书的，在添加新证书)
        public string SiteAddSSL(string siteName,  string strDomain, string strCertHash)
        {
            if (siteName.Length <= 0)
            {
                return "参数错误。";
            }

            if (strCertHash.Length != 40)
            {
                return "参数错误。";
            }
            // The delete's return value is ignored, so the add goes ahead whether or not old
            // bindings existed.
            SiteDeleteSSL(siteName);
                Version OsVersion = Environment.OSVersion.Version;

            int iOsVer = OsVersion.Major * 10 + OsVersion.Minor;

            string strTmp = strDomain;
            strTmp = strTmp.ToLower();
            if (strTmp.IndexOf("https://") != -1)
            {
                strDomain = strDomain.Substring(8, strDomain.Length - 8);
            }
            else if (strTmp.IndexOf("http://") != -1)
            {
                strDomain = strDomain.Substring(7, strDomain.Length - 7);
            }
            // Unlike in CreateSSL, the hex decoding and binding calls are outside any try. A bad
            // hash or unknown site therefore throws to the caller, and strErr stays empty on
            // success.
            byte[] certHash =ObrovikCommon.HexStringToByteArray(strCertHash);

            string strErr = "";

            string wsSSLBindingInformation = string.Format("*:{0}:{1}", 443, strDomain);

            iisManager.Sites[siteName].Bindings.Add(wsSSLBindingInformation, certHash, "MY");
            Binding lastBind = iisManager.Sites[siteName].Bindings[iisManager.Sites[siteName].Bindings.Count - 1];

            //强制开启SSL IIS服务器
            if (lastBind.Attributes.Count > 5)
            {
                lastBind.Attributes[2].Value = 1;
            }

            //Win8及以上，可用SslFlags参数 ，版本号6.2（windows8\2012)对应此版本号为62,版本号6.3（2012R2\win8.1)对应此版本号为63
            if (iOsVer >= 62)
            {
                if (strDomain.Length != 0)//server name
                {
                    lastBind.SetAttributeValue("sslFlags", 1);
                }
                else
                {
                    lastBind.SetAttributeValue("sslFlags", 0);
                }
        
         }

            return strErr;
        }

        /// <summary>
        /// 删除站点所有443端口的绑定
        /// </summary>
        /// <param name="siteName">站点名称</param>
        public bool SiteDeleteSSL(string siteName)
        {
            bool bS = false;
            bool bCon = true;
            while (bCon)
            {
                bCon = false;
                // Removing inside foreach would break the enumeration. The loop therefore breaks
                // after each removal and rescans until a full pass finds no 443 binding, returning
                // true if any was removed.
                foreach (Binding bi in iisManager.Sites[siteName].Bindings)
                {
                    if (bi.EndPoint != null && bi.EndPoint.Port == 443)
                    {
                        iisManager.Sites[siteName].Bindings.Remove(bi);
                        bS = true;
                        bCon = true;
                        break;
                    }
                }
            }

            return bS;
        }


        public bool SiteSslExist(string siteName)
        {
            bool bS = false;
            // Only the port is checked, so any binding on 443 counts, whatever its protocol or
            // host.
            foreach (Binding bi in iisManager.Sites[siteName].Bindings)
            {
                if (bi.EndPoint != null && bi.EndPoint.Port == 443)
                {
                   bS = true;
                   break;
                }
            }
            return bS;
        }
    }//end class


}//end name space
