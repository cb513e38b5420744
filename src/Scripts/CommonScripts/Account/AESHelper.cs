/*
 * Wraps AES (Rijndael with its default 128-bit block) in ECB mode with PKCS7 padding. Encrypt
 * turns a UTF-8 string into Base64 ciphertext and Decrypt reverses it; both take the key bytes
 * from the UTF-8 encoding of the key string.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
namespace GarleTix
{
    public static class AESHelper
    {
        /// <summary>
        /// Shared key for the account file. Its UTF-8 length must be 16, 24 or 32 bytes, or setting
        /// Key throws.
        /// </summary>
        public static string key = "REPLACE_WITH_32_BYTE_AES_KEY____";

        /// <summary>
        /// 加密方法
        /// </summary>
        public static string Encrypt(string toEncrypt, string key)
        {
            byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
            // ECB mode does not use an IV, so this zeroed array only fills the CreateEncryptor
            // parameter.
            byte[] ivArray = new byte[16];
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
            using RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;
            using ICryptoTransform cTransform = rDel.CreateEncryptor(keyArray, ivArray);
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            string str = Convert.ToBase64String(resultArray, 0, resultArray.Length);

            Debug.Log("加密后的content:" + str);
            return str;
        }

        ///AES 解密
        /// <summary>
        /// 解密方法
        /// </summary>
        public static string Decrypt(string toDecrypt, string key)
        {
            try
            {
                byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
                byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
                byte[] ivArray = new byte[16];
                using RijndaelManaged rDel = new RijndaelManaged();
                rDel.Key = keyArray;
                rDel.Mode = CipherMode.ECB;
                rDel.Padding = PaddingMode.PKCS7;
                using ICryptoTransform cTransform = rDel.CreateDecryptor(keyArray, ivArray);
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                return UTF8Encoding.UTF8.GetString(resultArray);
            }
            catch(Exception err)
            {
                Debug.Log("Decrypt_err:" + err.ToString());

                // Any failure, such as bad Base64 or a wrong key, yields "". That is the same
                // result a successfully decrypted empty string gives.
                return "";
            }
        }
    }
}
