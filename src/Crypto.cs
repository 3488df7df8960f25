/*
 * Encrypts a string with DES, using the ASCII bytes of the key as both key and IV, and returns the
 * cipher bytes as one Base64 line. If the key's ASCII form is not 8 bytes, CreateEncryptor throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SyveZo
{
    public static class Crypto
    {
        /// <summary>
        /// 문자열을 DES로 암호화하여 Base64 문자열로 반환 (한줄로 기록되도록).
        /// </summary>
        /// <param name="_text">암호화할 문자열</param>
        /// <param name="_key">8자리 키</param>
        public static string EncryptDES(string _text, string _key)
        {
            byte[] key = Encoding.ASCII.GetBytes(_key);

            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, key), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(_text);
                    cs.Write(data, 0, data.Length);
                }

                // ms is read only after the inner using has disposed the CryptoStream, because
                // disposing writes the final padded block into ms. Reading earlier would miss that
                // block.
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}
