// Stand-in for the "murmurhash" NuGet package (namespace Murmur), which no registry serves here;
// only MurmurHash.Create128() is called. The hashing is handed on to HashDepot's MurmurHash3.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Murmur
{
    public static class MurmurHash
    {
        public static HashAlgorithm Create128(uint seed = 0)
        {
            return new Murmur128(seed);
        }
    }

    /// <summary>
    /// 128-bit MurmurHash3 (x64 variant) over all bytes written to it.
    /// </summary>
    public class Murmur128 : HashAlgorithm
    {
        private readonly uint _seed;
        private MemoryStream _buffer = new MemoryStream();

        public Murmur128(uint seed)
        {
            _seed = seed;
            HashSizeValue = 128;
        }

        public override void Initialize()
        {
            _buffer = new MemoryStream();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            _buffer.Write(array, ibStart, cbSize);
        }

        protected override byte[] HashFinal()
        {
            return HashDepot.MurmurHash3.Hash128(_buffer.ToArray(), _seed);
        }
    }
}
