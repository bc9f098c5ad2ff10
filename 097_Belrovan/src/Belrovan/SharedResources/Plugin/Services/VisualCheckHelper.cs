/*
 * Works on visual text in three ways: it verifies an RSA signature embedded in the JSON, it
 * detects the authRequired flag, and it wraps content in a hybrid envelope. To build the envelope,
 * a fresh GUID string is used as the AES key for the content, and that key is then RSA-encrypted
 * and placed in front of the content behind a prefix and a four-digit length. Every public stream
 * or byte overload copies its input into a MemoryStream and passes it to a private overload, which
 * returns a new MemoryStream positioned at zero. The only shared state is the read-only compiled
 * regexes and key strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Belrovan.SharedResources.Plugin.Services;

/// <summary>
/// Checks and wraps visual files; an encrypted file is "cyravex60cv", a four-digit length N, N chars of
/// the sealed AES key, then the AES-encrypted content.
/// </summary>
public static class VisualCheckHelper
{
    /// <summary>
    /// The match needs a leading comma, so the signature pair cannot be the first JSON property;
    /// the value may hold base64 characters only, and may be empty.
    /// </summary>
    private static readonly Regex VisualSignatureReg = new Regex(",\"signature\":\"[A-Za-z0-9+/=]{0,}\"", RegexOptions.Compiled);

    /// <summary>
    /// The spacing must be exact: a space after the colon, or a quoted value, does not match.
    /// </summary>
    private static readonly Regex VisualAuthRequiredReg = new Regex(",\"authRequired\":(True|true|False|false)", RegexOptions.Compiled);

    private const string VISUAL_CERTIFY_PUBLIC_KEY = "MIIBCgKCAQEApybUI/b0hZYTlnciSDDFjUWkhWtgTuw8IOteYs3EvVCm+jaHoAjvpJoL5u7aknDouNw5TiaU80JP7VrU4ww+2su1rqcdyJ3SUW7WiJ7cR6DvcT/JqtxioFZi6U/5+P/Esejj88jNNt76ys5K2Ie0Y5yZ5sUg7y09Ii2215FdLw+nbnhzCfSvNcoqc8ApmR5ZkO1njR3Rgy9M/odQeKV11etKC0vQnhRB6cOf2LiHrzuJqZ/olv/gwGD7EqXxNY55V4UZWr9ElgBfu3P0LzByr0DMQQ9hdnkFehmpVbzGJ1EvYE7RAKTTVAu0cwEJ+JtUvp4q+C1lmKMjEuWxKL+70wIDAQAB";

    private const string VISUAL60_EN_CERTIFY_KEY1 =
        "<RSAKeyValue>YOUR_RSA_PRIVATE_KEY_PLACEHOLDER</RSAKeyValue>";

    private const string VISUAL60_EN_CERTIFY_KEY2 =
        "<RSAKeyValue><Modulus>shjhgUgqU83A37VPNj4QmdI6IeVz0vjgHZtLfnebYNdvL9ryoiAmaSPDa9mydDrslah98b5ht03LyghXoGI+gsD+PeQV/1zeXlzlE7D3SBENFpVQuVTebvkO6t8sgahsTXxPKd1g9MJmSTlR3XNsIp1Q+Iv1kzMFpCZqBh84uiHyYSauWRD8JfGbrhg0vZzF32P8BpUXVs2Lyi2asS5VbDJxLaf4H/ZPGRQwhAdHP6WpTTGw53JbxYM+ke4hNoUrmJ2/sNsK6X2Rd8q1/jyuYReEwoNyUycLEDZ/BrFihr8WPifpq9prCJ/4dqTtVA131U+WVx4dx9YoPj0jgjmYhQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

    public static bool CertifyVisual(string visual)
    {
        var tempVisual = false;
        if (VisualSignatureReg.IsMatch(visual))
        {
            var match = VisualSignatureReg.Match(visual);
            // Every occurrence of the matched text is removed, and the signature is then checked
            // against the rest of the text, read as UTF-8 bytes.
            var originVisual = visual.Replace(match.Value, null); //保留原始字符串
            // Base64 holds no colon, so the second part after the split is the quoted signature,
            // and its quotes are stripped next.
            var signature = match.Value.Split(':')[1].Replace("\"", null);
            // The check is an RSA PKCS#1 v1.5 signature over a SHA-256 hash of the text; if no
            // signature is found, the method returns false.
            using (RSA rsa = RSA.Create(2048))
            {
                rsa.ImportRSAPublicKey(Convert.FromBase64String(VISUAL_CERTIFY_PUBLIC_KEY), out _);
                tempVisual = rsa.VerifyData(
                    Encoding.UTF8.GetBytes(originVisual),
                    Convert.FromBase64String(signature),
                    HashAlgorithmName.SHA256,
                    RSASignaturePadding.Pkcs1);
            }
        }

        return tempVisual;
    }

    public static bool CheckAuthRequired(string visual)
    {
        var tempVisual = false;
        if (VisualAuthRequiredReg.IsMatch(visual))
        {
            var match = VisualAuthRequiredReg.Match(visual);
            // Only the first match counts; bool.TryParse ignores case, so "True" and "true" both
            // give true.
            tempVisual = bool.TryParse(match.Value.Split(':')[1], out var authRequired) && authRequired;
        }

        return tempVisual;
    }

    /// <summary>
    /// 59f666以前的版本没有加密方案，该方法只作为兼容代码使用
    /// </summary>
    /// <param name="visual"></param>
    /// <param name="deVisual"></param>
    /// <returns>true:解密成功, false:无需解密或解密失败</returns>
    public static bool DecryptVisualFileContent(string visual, out string deVisual)
    {
        // deVisual starts as the input, so on every false return the caller gets the original text
        // back unchanged.
        deVisual = visual;
        if (visual.Length < 11 || visual.Substring(0, 7) != "cyravex60cv" || !int.TryParse(visual.Substring(7, 4), out _))
        {
            return false;
        }

        try
        {
            //解密aes 加密密钥
            int.TryParse(visual.Substring(7, 4), out var signatureLength);
            // The length read from the header says how many characters the sealed AES key takes;
            // everything after that key is the AES ciphertext.
            var aesStr = EncryptHelper.RSADecrypt(VISUAL60_EN_CERTIFY_KEY1, visual.Substring(11, signatureLength));
            //解密aes 加密的visual;
            deVisual = EncryptHelper.AESDecrypt(aesStr, visual.Substring(11 + signatureLength), "");
            return true;
        }
        catch
        {
            // Any failure, from a bad RSA or AES step or an out-of-range substring, returns false
            // instead of throwing.
            return false;
        }
    }

    /// <summary>
    /// * 检测visual内部data字段是否包含authRequired参数
    /// * 可用于检测文件内部是否包含必须添加访问控制的权限
    /// * 注意：stream需为DashReport对应的visual解密（如果有解密的话）后的数据流
    /// </summary>
    /// <param name="stream">visual文件对应的stream</param>
    /// <returns></returns>
    public static bool CheckHasAuthRequiredAttribute(Stream stream)
    {
        using (var ms = new MemoryStream())
        {
            // The copy starts at the source's current position, and the source is not rewound
            // first; only the copy is rewound.
            stream.CopyTo(ms);
            if (ms.CanSeek)
            {
                ms.Seek(0, SeekOrigin.Begin);
            }

            using (StreamReader sr = new StreamReader(ms))
            {
                // This tests only that the attribute is present, whatever its value;
                // CheckAuthRequired is the one that reads the value.
                return VisualAuthRequiredReg.IsMatch(sr.ReadToEnd());
            }
        }
    }

    /// <summary>
    /// * 检测visual内部data字段是否包含authRequired参数
    /// * 可用于检测文件内部是否包含必须添加访问控制的权限
    /// * 注意：byteData需为DashReport对应的visual解密（如果有解密的话）后的数据流
    /// </summary>
    /// <param name="byteData">visual文件对应的byte数组</param>
    /// <returns></returns>
    public static bool CheckHasAuthRequiredAttribute(byte[] byteData)
    {
        using (var ms = new MemoryStream(byteData))
        {
            if (ms.CanSeek)
            {
                ms.Seek(0, SeekOrigin.Begin);
            }

            using (StreamReader sr = new StreamReader(ms))
            {
                return VisualAuthRequiredReg.IsMatch(sr.ReadToEnd());
            }
        }
    }

    /// <summary>
    /// cyravex6.0.11 warehouse区分加密/未加密存储格式的visual文件
    /// </summary>
    /// <param name="byteData"></param>
    /// <returns></returns>
    public static async Task<Stream> EncryptVisualAsync(byte[] byteData)
    {
        using var inStream = new MemoryStream(byteData);
        return await EncryptVisualAsync(inStream);
    }

    /// <summary>
    /// cyravex6.0.11 warehouse区分加密/未加密存储格式的visual文件
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    public static async Task<Stream> EncryptVisualAsync(Stream stream)
    {
        using var inStream = new MemoryStream();
        if (stream.CanSeek)
        {
            // Unlike the synchronous Stream overload, this one rewinds the source before copying,
            // so a stream that was already read is still encrypted whole.
            stream.Seek(0, SeekOrigin.Begin);
        }

        stream.CopyTo(inStream);
        return await EncryptVisualAsync(inStream);
    }

    private static async Task<Stream> EncryptVisualAsync(MemoryStream inStream)
    {
        if (inStream.CanSeek)
        {
            inStream.Seek(0, SeekOrigin.Begin);
        }

        // A new GUID string is made on each call, so encrypting the same input twice gives
        // different output.
        var aesStr = Guid.NewGuid().ToString();
        string enDataStr;
        using (StreamReader sr = new StreamReader(inStream))
        {
            enDataStr = EncryptHelper.AESEncrypt(aesStr, await sr.ReadToEndAsync(), "");
        }

        //使用我们自己的公钥加密这个aes key
        var enAesStr = EncryptHelper.RSAEncrypt(VISUAL60_EN_CERTIFY_KEY2, aesStr);
        // For example, an encrypted key of 344 characters gives the header "0344". PadLeft only
        // pads and never cuts, so the field stays four digits only while the key string is shorter
        // than 10000 characters.
        var outStr = "cyravex60cv" + enAesStr.Length.ToString().PadLeft(4, '0') + enAesStr + enDataStr;
        var writeStream = new MemoryStream();
        using (var ms = new MemoryStream())
        {
            // The text is written in the StreamWriter's default UTF-8 and copied to writeStream,
            // because disposing the writer also closes ms.
            using (var sw = new StreamWriter(ms))
            {
                await sw.WriteAsync(outStr);
                await sw.FlushAsync();
                if (ms.CanSeek)
                {
                    ms.Seek(0, SeekOrigin.Begin);
                }

                await ms.CopyToAsync(writeStream);
                if (writeStream.CanSeek)
                {
                    writeStream.Seek(0, SeekOrigin.Begin);
                }
            }
        }

        // The returned stream stays open at position zero, and the caller must dispose it.
        return writeStream;
    }

    public static Stream EncryptVisual(Stream stream)
    {
        using (var inStream = new MemoryStream())
        {
            // The source is copied from its current position without being rewound, which is
            // different from EncryptVisualAsync(Stream).
            stream.CopyTo(inStream);
            if (inStream.CanSeek)
            {
                inStream.Seek(0, SeekOrigin.Begin);
            }

            return EncryptVisual(inStream);
        }
    }

    public static Stream EncryptVisual(byte[] byteData)
    {
        using var inStream = new MemoryStream(byteData);
        return EncryptVisual(inStream);
    }

    private static Stream EncryptVisual(MemoryStream inStream)
    {
        // The same envelope as the async version, built with synchronous reads and writes.
        var aesStr = Guid.NewGuid().ToString();

        string enDataStr;
        if (inStream.CanSeek)
        {
            inStream.Seek(0, SeekOrigin.Begin);
        }

        using (StreamReader sr = new StreamReader(inStream))
        {
            enDataStr = EncryptHelper.AESEncrypt(aesStr, sr.ReadToEnd(), "");
        }

        //使用我们自己的公钥加密这个aes key
        var enAesStr = EncryptHelper.RSAEncrypt(VISUAL60_EN_CERTIFY_KEY2, aesStr);
        var outStr = "cyravex60cv" + enAesStr.Length.ToString().PadLeft(4, '0') + enAesStr + enDataStr;

        var writeStream = new MemoryStream();
        using (var ms = new MemoryStream())
        {
            using (var sw = new StreamWriter(ms))
            {
                sw.Write(outStr);
                sw.Flush();
                if (ms.CanSeek)
                {
                    ms.Seek(0, SeekOrigin.Begin);
                }

                ms.CopyTo(writeStream);
                if (writeStream.CanSeek)
                {
                    writeStream.Seek(0, SeekOrigin.Begin);
                }
            }
        }

        return writeStream;
    }
}
