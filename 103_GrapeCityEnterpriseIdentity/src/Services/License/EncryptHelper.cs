using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

// Copied from 097 (Belrovan.SharedResources.Plugin), where it is internal.

namespace GrapeCity.Enterprise.Identity.Services.License;

/// <summary>
///  加解密工具类
/// </summary>
internal static class EncryptHelper
{
    #region 私有加密方法

    /// <summary>
    /// aes对称加密
    /// </summary>
    /// <param name="key">密钥</param>
    /// <param name="data">明文</param>
    /// <param name="iv">偏移</param>
    /// <returns></returns>
    internal static string AESEncrypt(string key, string data, string iv = "")
    {
        using (var aes = Aes.Create())
        {
            //密钥
            var aesKey = MD5String(key).Replace("-", "");
            //偏移
            var aesIv = MD5String(string.IsNullOrEmpty(iv)? aesKey : iv).Replace("-", "").Substring(7, 16);
            //基于密码，使用PBKDF2算法派生秘钥：指定密码、盐、256（32字节）长的秘钥、迭代.默认1000次
            var rdb = new Rfc2898DeriveBytes(aesKey, FromString(aesIv));
            //密钥
            aes.Key = rdb.GetBytes(32); //256/8=32位
            //初始化向量
            aes.IV = rdb.GetBytes(16); //128/8=16位
            //填充模式
            aes.Padding = PaddingMode.Zeros; //填充

            using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
            {
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        using (var sw = new StreamWriter(cs, Encoding.UTF8))
                        {
                            sw.Write(data);
                        }
                        var result = ms.ToArray();
                        return FromByte(result);
                    }
                }
            }
        }
    }

    /// <summary>
    /// aes对称解密
    /// </summary>
    /// <param name="key">密钥</param>
    /// <param name="data">密文</param>
    /// <param name="iv">偏移</param>
    /// <returns></returns>
    internal static string AESDecrypt(string key, string data, string iv = "")
    {
        using (var aes = Aes.Create())
        {
            var aesKey = MD5String(key).Replace("-", "");
            var aesIv = MD5String(string.IsNullOrEmpty(iv) ? aesKey : iv).Replace("-", "").Substring(7, 16);
            var rdb = new Rfc2898DeriveBytes(aesKey, FromString(aesIv));
            aes.Key = rdb.GetBytes(32);
            aes.IV = rdb.GetBytes(16);
            aes.Padding = PaddingMode.Zeros;

            var dataByte =  FromString(data);
            using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
            {
                using (var ms = new MemoryStream(dataByte))
                {
                    using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        using (var sr = new StreamReader(cs, Encoding.UTF8))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// rsa公钥加密
    /// </summary>
    /// <param name="publicKey">公钥</param>
    /// <param name="data">明文</param>
    /// <returns></returns>
    internal static string RSAEncrypt(string publicKey, string data)
    {
        using (var rsaProvider = new RSACryptoServiceProvider())
        {
            rsaProvider.FromXmlString(publicKey);
            var result = rsaProvider.Encrypt(Encoding.UTF8.GetBytes(data), true);
            return FromByte(result);
        }
    }

    /// <summary>
    /// rsa私钥解密
    /// </summary>
    /// <param name="privateKey">私钥</param>
    /// <param name="data">密文</param>
    /// <returns></returns>
    internal static string RSADecrypt(string privateKey, string data)
    {
        using (var rsaProvider = new RSACryptoServiceProvider())
        {
            rsaProvider.FromXmlString(privateKey);
            var decryptData = rsaProvider.Decrypt(FromString(data), true);
            return Encoding.UTF8.GetString(decryptData);
        }
    }

    /// <summary>
    /// 签名(私钥)
    /// </summary>
    /// <param name="privateKey">私钥</param>
    /// <param name="data">明文数据</param>
    /// <param name="keySize">2048</param>
    /// <returns></returns>
    internal static string Signature(string privateKey, string data, int keySize = 2048)
    {
        using (var rsa = RSA.Create(keySize))
        {
            rsa.FromXmlString(privateKey);

            // 签名的类型也需要双方约定，这里是RSA-SHA256方式
            var signatureBytes = rsa.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return FromByte(signatureBytes);
        }
    }

    /// <summary>
    /// 验签 (公钥)
    /// </summary>
    /// <param name="publicKey">公钥</param>
    /// <param name="signature">签名内容</param>
    /// <param name="data">明文数据</param>
    /// <param name="keySize"></param>
    /// <returns></returns>
    internal static bool CheckSignature(string publicKey, string signature, string data, int useKeySize = 2048)
    {
        using (var rsa = RSA.Create(useKeySize))
        {
            rsa.FromXmlString(publicKey);
            return rsa.VerifyData(Encoding.UTF8.GetBytes(data), FromString(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }

    /// <summary>
    /// MD5哈希
    /// </summary>
    /// <param name="data">明文</param>
    /// <returns></returns>
    internal static string MD5String(string data)
    {
        using (var md5Hasher = MD5.Create())
        {
            var hashBytes = Encoding.UTF8.GetBytes(data);
            var hash = md5Hasher.ComputeHash(hashBytes);
            return BitConverter.ToString(hash);
        }
    }

    /// <summary>
    /// 字节数组转字符串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string FromByte(byte[] data)
    {
        return Convert.ToBase64String(data);
    }

    /// <summary>
    /// 字符串转字节数据
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static byte[] FromString(string data)
    {
        return Convert.FromBase64String(data);
    }

    #endregion
}
