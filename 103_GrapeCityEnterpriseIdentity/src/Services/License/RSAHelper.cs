using System;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// Reads RSA keys in the .NET XML key form (&lt;RSAKeyValue&gt;).
    /// </summary>
    internal static class RSAHelper
    {
        public static RSAParameters GetParametersFromXmlString(string xml)
        {
            var root = XElement.Parse(xml);
            byte[] Read(string name)
            {
                var value = root.Element(name)?.Value;
                return string.IsNullOrEmpty(value) ? null : Convert.FromBase64String(value);
            }

            return new RSAParameters
            {
                Modulus = Read("Modulus"),
                Exponent = Read("Exponent"),
                P = Read("P"),
                Q = Read("Q"),
                DP = Read("DP"),
                DQ = Read("DQ"),
                InverseQ = Read("InverseQ"),
                D = Read("D")
            };
        }
    }
}
