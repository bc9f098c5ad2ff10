using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.IO;
using Serilog;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Net
{
    /// <summary>
    /// A socket speaking MonetDB's MAPI protocol: messages travel in blocks of at most 8190 bytes,
    /// each preceded by a two-byte little-endian header holding (length &lt;&lt; 1) | last-block.
    /// Connect runs the challenge/response login and follows redirects.
    /// </summary>
    internal sealed class MapiSocket
    {
        /// <summary>The largest payload of one block.</summary>
        internal const int BLOCK = 8 * 1024 - 2;

        private const int MaxRedirects = 10;

        private TcpClient _client;
        private BufferedMCLReader _reader;
        private BufferedMCLWriter _writer;
        private string _database;
        private int _soTimeout;
        private ILogger _logger;

        public void SetDatabase(string database)
        {
            _database = database;
        }

        public void SetSoTimeout(int milliseconds)
        {
            if (milliseconds < 0)
                throw new ArgumentOutOfRangeException(nameof(milliseconds), "timeout can't be negative");
            _soTimeout = milliseconds;
            if (_client != null)
            {
                _client.ReceiveTimeout = milliseconds;
                _client.SendTimeout = milliseconds;
            }
        }

        public void Debug(ILogger logger)
        {
            _logger = logger;
        }

        public int ReadTimeout
        {
            get => _client?.ReceiveTimeout ?? _soTimeout;
            set { if (_client != null) _client.ReceiveTimeout = value; }
        }

        public int WriteTimeout
        {
            get => _client?.SendTimeout ?? _soTimeout;
            set { if (_client != null) _client.SendTimeout = value; }
        }

        public BufferedMCLReader GetReader() => _reader;

        public BufferedMCLWriter GetWriter() => _writer;

        /// <summary>
        /// Connects and logs in; returns the server's informational messages.
        /// </summary>
        public List<string> Connect(string host, int port, string user, string password)
        {
            return Connect(host, port, user, password, 0);
        }

        private List<string> Connect(string host, int port, string user, string password, int redirects)
        {
            if (redirects > MaxRedirects)
                throw new MCLException("maximal number of redirects reached (" + MaxRedirects + ")");

            if (_client == null)
            {
                _client = new TcpClient { NoDelay = true, ReceiveTimeout = _soTimeout, SendTimeout = _soTimeout };
                _client.Connect(string.IsNullOrEmpty(host) ? "localhost" : host, port == 0 ? 50000 : port);
                var stream = _client.GetStream();
                _reader = new BufferedMCLReader(new BlockInputStream(stream), Encoding.UTF8);
                _writer = new BufferedMCLWriter(new BlockOutputStream(stream), Encoding.UTF8);
                _writer.RegisterReader(_reader);
                _logger?.Debug("MAPI socket connected to {Host}:{Port}", host, port);
            }

            var challenge = _reader.ReadLine();
            _reader.WaitForPrompt();
            _writer.WriteLine(GetChallengeResponse(challenge, user, password, "sql", _database));

            var warnings = new List<string>();
            var redirectList = new List<string>();
            var error = new StringBuilder();
            do
            {
                var line = _reader.ReadLine();
                if (line == null)
                    throw new IOException("Read from " + host + ":" + port + ": End of stream reached");
                switch (_reader.LineType)
                {
                    case BufferedMCLReader.ERROR:
                        error.Append('\n').Append(line.Substring(1));
                        break;
                    case BufferedMCLReader.INFO:
                        warnings.Add(line.Substring(1));
                        break;
                    case BufferedMCLReader.REDIRECT:
                        redirectList.Add(line.Substring(1));
                        break;
                }
            } while (_reader.LineType != BufferedMCLReader.PROMPT);

            if (error.Length > 0)
            {
                Close();
                throw new MCLException(error.ToString().Trim());
            }

            if (redirectList.Count > 0)
            {
                // Only the first redirect is used: "mapi:merovingian://proxy?database=x" asks to log
                // in again over this socket, "mapi:monetdb://host:port/database" names another server.
                var target = redirectList[0];
                if (!target.StartsWith("mapi:", StringComparison.Ordinal))
                    throw new MCLException("unsupported redirect: " + target);
                var uri = new Uri(target.Substring(5));
                if (uri.Scheme == "merovingian")
                {
                    warnings.AddRange(Connect(host, port, user, password, redirects + 1));
                }
                else if (uri.Scheme == "monetdb")
                {
                    Close();
                    var path = uri.AbsolutePath.TrimStart('/');
                    if (path.Length > 0)
                        _database = path;
                    warnings.AddRange(Connect(uri.Host, uri.Port, user, password, redirects + 1));
                }
                else
                {
                    throw new MCLException("unsupported scheme in redirect: " + target);
                }
            }
            return warnings;
        }

        /// <summary>
        /// Builds the login line for a challenge "salt:servertype:protocol:hashes:endian:pwhash:".
        /// Protocol 9 first hashes the password with the server's password hash, then hashes that
        /// hex text with the salt using the strongest algorithm both sides know.
        /// </summary>
        internal static string GetChallengeResponse(string challenge, string user, string password, string language, string database)
        {
            var tokens = (challenge ?? string.Empty).Split(':');
            if (tokens.Length <= 4)
                throw new MCLParseException("Server challenge string unusable! Challenge contains too few tokens: " + challenge);
            if (!int.TryParse(tokens[2].Trim(), out var version))
                throw new MCLParseException("Protocol version unparseable: " + tokens[2]);
            if (version != 9)
                throw new MCLException("Unsupported protocol version: " + version);
            if (tokens.Length <= 5)
                throw new MCLParseException("Server challenge string unusable! No password hash named: " + challenge);

            var salt = tokens[0];
            password = ToHex(Hash(tokens[5], Encoding.UTF8.GetBytes(password ?? string.Empty)));

            var offered = new HashSet<string>(tokens[3].ToUpperInvariant().Split(',', ' '));
            var algorithm = new[] { "SHA512", "SHA384", "SHA256", "SHA1", "MD5" }.FirstOrDefault(offered.Contains);
            if (algorithm == null)
                throw new MCLException("no supported password hashes in " + tokens[3]);
            var pwhash = "{" + algorithm + "}" + ToHex(Hash(algorithm, Encoding.UTF8.GetBytes(password + salt)));

            return (BitConverter.IsLittleEndian ? "LIT" : "BIG") + ":" + user + ":" + pwhash + ":" + language + ":" + (database ?? string.Empty) + ":";
        }

        private static byte[] Hash(string algorithm, byte[] data)
        {
            switch (algorithm.ToUpperInvariant())
            {
                case "SHA512": return SHA512.HashData(data);
                case "SHA384": return SHA384.HashData(data);
                case "SHA256": return SHA256.HashData(data);
                case "SHA1": return SHA1.HashData(data);
                case "MD5": return MD5.HashData(data);
                default: throw new MCLException("Unsupported password hash: " + algorithm);
            }
        }

        private static string ToHex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

        public void Close()
        {
            try { _client?.Close(); } catch (SocketException) { }
            _client = null;
            _reader = null;
            _writer = null;
        }

        /// <summary>
        /// Reads MAPI blocks and hands on their payload. After the last block of a message a prompt
        /// line is appended, so readers see where each server reply ends.
        /// </summary>
        internal sealed class BlockInputStream : Stream
        {
            private readonly Stream _inner;
            private byte[] _block = new byte[BLOCK + 8];
            private int _readPos;
            private int _length;

            public BlockInputStream(Stream inner)
            {
                _inner = inner;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (_readPos >= _length && !ReadBlock())
                    return 0;
                var n = Math.Min(count, _length - _readPos);
                Array.Copy(_block, _readPos, buffer, offset, n);
                _readPos += n;
                return n;
            }

            /// <summary>Fills the buffer with the next block; false at the end of the stream.</summary>
            private bool ReadBlock()
            {
                var header = new byte[2];
                if (!ReadFully(header, 2))
                    return false;
                var value = header[0] | (header[1] << 8);
                var size = value >> 1;
                var last = (value & 1) == 1;
                if (size > BLOCK)
                    throw new IOException("MAPI block too large: " + size);
                if (!ReadFully(_block, size))
                    throw new IOException("Connection to server lost while reading a block");
                _length = size;
                _readPos = 0;
                if (last)
                {
                    if (_length > 0 && _block[_length - 1] != (byte)'\n')
                        _block[_length++] = (byte)'\n';
                    foreach (var b in BufferedMCLReader.PromptBytes)
                        _block[_length++] = b;
                }
                return true;
            }

            private bool ReadFully(byte[] buffer, int count)
            {
                var got = 0;
                while (got < count)
                {
                    var n = _inner.Read(buffer, got, count - got);
                    if (n <= 0)
                        return false;
                    got += n;
                }
                return true;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        /// <summary>
        /// Collects written bytes into blocks; Flush sends what is buffered as the last block of the
        /// message.
        /// </summary>
        internal sealed class BlockOutputStream : Stream
        {
            private readonly Stream _inner;
            private readonly byte[] _block = new byte[BLOCK];
            private int _writePos;

            public BlockOutputStream(Stream inner)
            {
                _inner = inner;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                while (count > 0)
                {
                    if (_writePos == BLOCK)
                        WriteBlock(false);
                    var n = Math.Min(count, BLOCK - _writePos);
                    Array.Copy(buffer, offset, _block, _writePos, n);
                    _writePos += n;
                    offset += n;
                    count -= n;
                }
            }

            public override void Flush()
            {
                WriteBlock(true);
                _inner.Flush();
            }

            private void WriteBlock(bool last)
            {
                var value = (_writePos << 1) | (last ? 1 : 0);
                _inner.Write(new[] { (byte)(value & 0xFF), (byte)(value >> 8) }, 0, 2);
                _inner.Write(_block, 0, _writePos);
                _writePos = 0;
            }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
