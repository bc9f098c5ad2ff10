using System;
using System.Collections.Generic;
using System.Text;

namespace Grapecity.Enterprise.Reporting.Plugin.Controllers
{
    /// <summary>
    /// Reads the local file headers of a zip archive as it is written, one step per state: each
    /// state says how many bytes it needs next, ZipInspectStreamWrapper gathers them into
    /// SharedBuffer (with Position the stream offset after them). Every entry is reported once
    /// its data has passed; the central directory ends the parse.
    /// </summary>
    public class InspectZipStream
    {
        private const int LocalFileHeaderSignature = 0x04034B50;
        private const int DataDescriptorFlag = 0x0008;

        private readonly Action<ZipFileEntry> _callback;

        public InspectZipStream(Action<ZipFileEntry> callback)
        {
            _callback = callback;
        }

        public byte[] SharedBuffer { get; set; }

        public long Position { get; set; }

        public IEnumerable<IZipParseState> Parse()
        {
            while (true)
            {
                yield return ZipParseState.Expect(4);
                if (BitConverter.ToInt32(SharedBuffer, 0) != LocalFileHeaderSignature)
                {
                    yield return ZipParseState.Completed;
                    yield break;
                }

                yield return ZipParseState.Expect(26);
                var flags = BitConverter.ToInt16(SharedBuffer, 2);
                var compressionMethod = BitConverter.ToInt16(SharedBuffer, 4);
                long compressedLength = BitConverter.ToUInt32(SharedBuffer, 14);
                long length = BitConverter.ToUInt32(SharedBuffer, 18);
                var fileNameLength = BitConverter.ToUInt16(SharedBuffer, 22);
                var extraFieldLength = BitConverter.ToUInt16(SharedBuffer, 24);

                yield return ZipParseState.Expect(fileNameLength);
                var fileName = Encoding.UTF8.GetString(SharedBuffer, 0, fileNameLength);

                if (extraFieldLength > 0)
                {
                    yield return ZipParseState.Expect(extraFieldLength);
                }
                var offset = Position;

                if ((flags & DataDescriptorFlag) != 0)
                {
                    // Sizes follow the data in a descriptor that starts with its own signature.
                    yield return ZipParseState.ExpectUnknownNumber;
                    yield return ZipParseState.Expect(12);
                    compressedLength = BitConverter.ToUInt32(SharedBuffer, 4);
                    length = BitConverter.ToUInt32(SharedBuffer, 8);
                }
                else if (compressedLength > 0)
                {
                    yield return ZipParseState.Expect((int)compressedLength);
                }

                _callback?.Invoke(new ZipFileEntry(fileName, offset, compressedLength, length, compressionMethod));
            }
        }
    }
}
