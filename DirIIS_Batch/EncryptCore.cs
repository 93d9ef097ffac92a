/*
 * Encrypts a string with AES in CBC mode with PKCS7 padding and answers Base64, deriving a 32-byte
 * key and a 16-byte IV from the key string; any exception becomes an error text rather than a
 * throw.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace IIS_DB
{
    public class EncryptCore
    {
        /// <summary>
        /// 默认密钥
        /// </summary>
        private const string strDefaultKey = "jalranix·主机大师·DirIIS_Batch";

        /// <summary>
        /// AES加密（CBC，PKCS7），密钥为strKey的UTF-8字节，补零或截取到32字节，为空则用默认密钥；IV为密钥的前16字节
        /// </summary>
        /// <param name="strData">明文</param>
        /// <param name="strKey">密钥</param>
        /// <returns>Base64密文</returns>
        public string AesEncrypt(string strData, string strKey)
        {
            try
            {
                // An empty key falls back to the default key; a null strKey throws here and ends
                // in the catch.
                if (strKey.Length == 0)
                {
                    strKey = strDefaultKey;
                }
                byte[] key = new byte[32];
                byte[] keyData = Encoding.UTF8.GetBytes(strKey);
                // A 10-byte UTF-8 key fills key[0..9] and leaves the rest zero, and a 40-byte key
                // keeps only its first 32 bytes, so the key is always 256 bits.
                Array.Copy(keyData, key, Math.Min(keyData.Length, key.Length));
                byte[] iv = new byte[16];
                Array.Copy(key, iv, iv.Length);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(strData), iv, PaddingMode.PKCS7));
                }
            }
            catch (Exception e)
            {
                return e.Message.ToString() + "失败";
            }
        }
    }
}
