/*
 * Creates and reads back a signed installation timestamp. GetInstallationStr takes the current
 * local time in round-trip format, signs its UTF-8 bytes with RSA over SHA1 and packs the
 * signature and bytes into one Base64 string. GetDateTimeFromStr undoes that packing, checks the
 * signature with the matching public key and parses the date, returning null when a check fails.
 * Both methods load their keys from XML strings through RSAHelper.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    internal class InstallationDateHelper
    {
        public string GetInstallationStr()
        {
            var dateByteData = Encoding.UTF8.GetBytes(DateTime.Now.ToString("O"));
            var signature = Signature(dateByteData);
            // The layout is the Base64 signature, then each date byte as a decimal number, joined
            // by '$'. For example, the character '2' becomes "50". Base64 text has no '$', so the
            // split in GetDateTimeFromStr recovers each part.
            var items = new object[] { Convert.ToBase64String(signature) }.Concat(dateByteData.OfType<object>());
            var content = string.Join("$", items);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
        }

        public DateTime? GetDateTimeFromStr(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            // Input that is not valid Base64, here or in the signature, throws FormatException
            // instead of returning null.
            var content = Encoding.UTF8.GetString(Convert.FromBase64String(str));
            var items = content.Split('$');
            if (!items.Any())
            {
                return null;
            }

            var signatureStr = items.First();
            // Each part after the signature becomes one byte. A part that is not a number from 0
            // to 255 throws instead of returning null.
            var dataBytes = items.Skip(1).Select(s => Convert.ToByte(s)).ToArray();
            if (string.IsNullOrEmpty(signatureStr) || !dataBytes.Any())
            {
                return null;
            }

            // The signature is checked before the date is parsed, so bytes changed after signing
            // give null.
            if (!ValidateSignature(dataBytes, Convert.FromBase64String(signatureStr)))
            {
                return null;
            }

            if (!DateTime.TryParse(Encoding.UTF8.GetString(dataBytes), out var dateTime))
            {
                return null;
            }

            return dateTime;
        }

        private bool ValidateSignature(byte[] data, byte[] signature)
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var key = "<RSAKeyValue><Modulus>PUBLIC_KEY_MODULUS_PLACEHOLDER</Modulus><Exponent>PUBLIC_KEY_EXPONENT_PLACEHOLDER</Exponent></RSAKeyValue>";
                var pk = RSAHelper.GetParametersFromXmlString(key);
                rsa.ImportParameters(pk);
                return rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA1"), signature);
            }
        }

        private byte[] Signature(byte[] data)
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                string key = "<RSAKeyValue><Modulus>PRIVATE_KEY_MODULUS_PLACEHOLDER</Modulus><Exponent>PRIVATE_KEY_EXPONENT_PLACEHOLDER</Exponent><P>PRIVATE_KEY_P_PLACEHOLDER</P><Q>PRIVATE_KEY_Q_PLACEHOLDER</Q><DP>PRIVATE_KEY_DP_PLACEHOLDER</DP><DQ>PRIVATE_KEY_DQ_PLACEHOLDER</DQ><InverseQ>PRIVATE_KEY_INVERSEQ_PLACEHOLDER</InverseQ><D>PRIVATE_KEY_D_PLACEHOLDER</D></RSAKeyValue>";
                var pk = RSAHelper.GetParametersFromXmlString(key);
                rsa.ImportParameters(pk);
                return rsa.SignData(data, CryptoConfig.MapNameToOID("SHA1"));
            }
        }
    }
}
