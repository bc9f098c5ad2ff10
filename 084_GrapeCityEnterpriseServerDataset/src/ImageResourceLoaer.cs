/*
 * Returns embedded image resources of the executing assembly as byte arrays. Each file name is
 * looked up by substring match against resource names and then cached, so later calls return the
 * same array.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class ImageResourceLoaer
    {
        private static readonly Assembly _asm;
        private static readonly string[] _resNames;
        private static readonly ConcurrentDictionary<string, byte[]> _imgDict = new ConcurrentDictionary<string, byte[]>();
        static ImageResourceLoaer()
        {
            _asm = Assembly.GetExecutingAssembly();
            _resNames = _asm.GetManifestResourceNames();
        }

        public static byte[] GetImage(string fileName)
        {
            return _imgDict.GetOrAdd(fileName, n => GetImageImpl(n));
        }

        private static byte[] GetImageImpl(string fileName)
        {
            // The first resource name that contains fileName wins, so a short name can match an
            // unintended resource.
            var resName = _resNames.FirstOrDefault(a => a.Contains(fileName));
            var ms = new MemoryStream();
            _asm.GetManifestResourceStream(resName).CopyTo(ms);
            // The whole resource is copied into memory and returned as a new array, which the
            // cache then keeps.
            return ms.ToArray();
        }
    }
}
