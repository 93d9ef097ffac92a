using System;
using System.Collections.Generic;
using Microsoft.Web.Administration;

namespace IIS_DB
{
    public class SSLCore
    {
        /// <summary>
        /// Shared by every method. The parameterless constructor leaves it null, so the methods
        /// need an instance built with a ServerManager.
        /// </summary>
        private ServerManager iisManager;

        public SSLCore()
        {

        }
        public SSLCore(ServerManager iisManager)
        {
            this.iisManager = iisManager;
        }
        /// <summary>
        /// 开启SSL
        /// </summary>
        /// <param name="siteName"></param>
        /// <param name="strDomain"></param>
        /// <param name="strCertHash"></param>
        /// <returns></returns>
        public string CreateSSL(string siteName, string strDomain, string strCertHash)
        {
            if (siteName.Length <= 0)
            {
                return "参数错误。";
            }
            // A certificate thumbprint is 40 hex characters, which is a 20-byte SHA-1 hash. Any
            // other length returns the error message before IIS is touched.
            if (strCertHash.Length != 40)
            {
                return "参数错误。";
            }

            Version myos = Environment.OSVersion.Version;
            // Packs the version into one number for the SNI check below, e.g. 6.2 gives 6*10+2 =
            // 62 and 6.1 gives 61.
            int WinVer = myos.Major * 10 + myos.Minor;

            string strd = strDomain;
            strd = strd.ToLower();
            if (strd.IndexOf("https://") != -1)
            {
                strDomain = strDomain.Substring(8, (strDomain.Length - 8));
            }
            else if (strd.IndexOf("http://") != -1)
            {
                strDomain = strDomain.Substring(7, (strDomain.Length - 7));
            }

            string t_sErr = "";
            try
            {
                byte[] hash = ObrovikCommon.HexStringToByteArray(strCertHash);
                int iCount = 0;
                for (iCount = 0; iCount < iisManager.Sites[siteName].Bindings.Count; iCount++)
                {
                    Binding bind = iisManager.Sites[siteName].Bindings[iCount];
                    if (bind.EndPoint != null && bind.EndPoint.Port == 443)
                    {
                        iisManager.Sites[siteName].Bindings.Remove(bind);
                        // Removal shifts later bindings down one place, so stepping back keeps the
                        // next binding from being skipped.
                        iCount = iCount - 1;
                    }
                }
                // Binding information is IP:port:host, where "*" means all addresses. An empty
                // domain yields "*:443:" with no host.
                string strbindMap = string.Format("*:{0}:{1}", 443, strDomain);
                iisManager.Sites[siteName].Bindings.Add(strbindMap, hash, "MY");
                // Takes the last binding as the one just added.
                Binding binding = iisManager.Sites[siteName].Bindings[(iisManager.Sites[siteName].Bindings.Count - 1)];
                //SslFlags - 1 with SNI; 0 without SNI.,2 CCS，3 CCS With SNI
                if(binding.Attributes.Count > 5)
                {
                    binding.Attributes[2].Value = 1;
                }
                if (WinVer >= 62)   //win8服务器以上开启，开启SNI
                {
                    // SNI needs a host name, so sslFlags is 1 only when one is given. Below
                    // version 62, sslFlags is not set here.
                    if (strDomain.Length != 0)
                        binding.SetAttributeValue("sslFlags", 1);
                    else
                        binding.SetAttributeValue("sslFlags", 0);
                }
            }
            catch (Exception ex)
            {
                // Any failure during the binding changes is returned as text, while the empty
                // string returned otherwise means success.
                t_sErr = "SSL开启失败：" + ex.ToString();
            }
            return t_sErr;
        }

        /// <summary>
        /// 站点通过绑定添加SSL
        /// </summary>
        /// <param name="siteName"></param>
        /// <param name="strDomain"></param>
        /// <param name="strCertHash"></param>
        /// <returns></returns>
        public string SiteAddSSL(string siteName, string strDomain, string strCertHash)
        {
            if (siteName.Length <= 0)
            {
                return "参数错误。";
            }
            if (strCertHash.Length != 40)
            {
                return "参数错误。";
            }
            // Clears existing port-443 bindings first. Unlike CreateSSL, this method has no
            // try/catch, so IIS errors reach the caller as exceptions; it returns an empty string
            // on success.
            SiteDeleteSSL(siteName);

            Version myos = Environment.OSVersion.Version;
            int WinVer = myos.Major * 10 + myos.Minor;

            string strd = strDomain;
            strd = strd.ToLower();
            if (strd.IndexOf("https://") != -1)
            {
                strDomain = strDomain.Substring(8, (strDomain.Length - 8));
            }
            else if (strd.IndexOf("http://") != -1)
            {
                strDomain = strDomain.Substring(7, (strDomain.Length - 7));
            }

            byte[] hash = ObrovikCommon.HexStringToByteArray(strCertHash);
            string t_sErr = "";
            string strbindMap = string.Format("*:{0}:{1}", 443, strDomain);
            iisManager.Sites[siteName].Bindings.Add(strbindMap, hash, "MY");
            Binding binding = iisManager.Sites[siteName].Bindings[(iisManager.Sites[siteName].Bindings.Count - 1)];
            if (binding.Attributes.Count > 5)
            {
                binding.Attributes[2].Value = 1;
            }
            if (WinVer >= 62)   //win8服务器以上开启，开启SNI
            {
                if (strDomain.Length != 0)
                    binding.SetAttributeValue("sslFlags", 1);
                else
                    binding.SetAttributeValue("sslFlags", 0);
            }
            return t_sErr;
        }
        /// <summary>
        /// 站点是否存在SSL
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public bool SiteSslExist(string siteName)
        {
            bool bExist = false;
            foreach (Binding bind in iisManager.Sites[siteName].Bindings)
            {
                if (bind.EndPoint != null && bind.EndPoint.Port == 443)
                {
                   // Stops at the first binding on port 443, whatever its protocol or host.
                   return bExist= true;
                }
            }
            return bExist;
        }

        /// <summary>
        /// 删除站点SSL
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public bool SiteDeleteSSL(string siteName)
        {
            bool bDel = false;
            //while语句执行，解决foreach遍历修改外部List报错问题
            bool bRemoved = true;
            // Each pass removes at most one binding and restarts the enumeration, and the loop
            // ends after a pass that finds none. bDel is true if any binding was removed.
            while (bRemoved)
            {
                bRemoved = false;
                foreach (Binding bind in iisManager.Sites[siteName].Bindings)
                {
                    if (bind.EndPoint != null && bind.EndPoint.Port == 443)
                    {
                        iisManager.Sites[siteName].Bindings.Remove(bind);
                        bDel = true;
                        bRemoved = true;
                        break;
                    }
                }
            }
            return bDel;
        }
    }
}
