using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.IO
{
    /// <summary>
    /// Writes one message to the server and flushes it, which closes the message's last block.
    /// </summary>
    internal sealed class BufferedMCLWriter
    {
        private readonly Stream _stream;
        private readonly Encoding _encoding;

        public BufferedMCLWriter(Stream stream, Encoding encoding)
        {
            _stream = stream;
            _encoding = encoding;
        }

        private BufferedMCLReader _reader;

        /// <summary>The reader whose state each sent message resets.</summary>
        public void RegisterReader(BufferedMCLReader reader)
        {
            _reader = reader;
        }

        public void WriteLine(string line)
        {
            var bytes = _encoding.GetBytes(line);
            _stream.Write(bytes, 0, bytes.Length);
            _stream.Flush();
            _reader?.Advance();
        }
    }
}
