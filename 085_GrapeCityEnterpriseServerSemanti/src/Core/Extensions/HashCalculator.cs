using System.IO;
using System.Security.Cryptography;

namespace GrapeCity.Enterprise.Server.Semantic.Core.Extensions
{
    internal static class HashCalculator
    {
        public static byte[] ComputeMD5(Stream data)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }
    }
}
