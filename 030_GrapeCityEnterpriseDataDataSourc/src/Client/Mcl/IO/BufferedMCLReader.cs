using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.IO
{
    /// <summary>
    /// Reads the server's reply line by line and classifies each line by its first character.
    /// </summary>
    internal sealed class BufferedMCLReader
    {
        public const int UNKNOWN = 0;
        public const int ERROR = '!';
        public const int HEADER = '%';
        public const int RESULT = '[';
        public const int SOHEADER = '&';
        public const int REDIRECT = '^';
        public const int INFO = '#';
        /// <summary>The line "\u0001\u0001" that ends each reply.</summary>
        public const int PROMPT = 1;
        /// <summary>The line "\u0001\u0002": the server waits for more input.</summary>
        public const int MORE = 2;

        internal static readonly byte[] PromptBytes = { 1, 1, (byte)'\n' };

        private readonly TextReader _reader;

        public BufferedMCLReader(Stream stream, Encoding encoding)
        {
            _reader = new StreamReader(stream, encoding, false);
        }

        internal BufferedMCLReader(TextReader reader)
        {
            _reader = reader;
        }

        /// <summary>The type of the line last read.</summary>
        public int LineType { get; private set; } = UNKNOWN;

        /// <summary>Reads one line; null at the end of the stream.</summary>
        public string ReadLine()
        {
            var line = _reader.ReadLine();
            LineType = GetLineType(line);
            return line;
        }

        internal static int GetLineType(string line)
        {
            if (string.IsNullOrEmpty(line))
                return UNKNOWN;
            switch (line[0])
            {
                case '!': return ERROR;
                case '%': return HEADER;
                case '[': return RESULT;
                case '=': return RESULT;
                case '&': return SOHEADER;
                case '^': return REDIRECT;
                case '#': return INFO;
                case '\u0001':
                    if (line.Length == 2 && line[1] == '\u0001') return PROMPT;
                    if (line.Length == 2 && line[1] == '\u0002') return MORE;
                    return UNKNOWN;
                default: return UNKNOWN;
            }
        }

        /// <summary>
        /// Forgets the last line's type; called when a new message is sent, since the prompt seen
        /// belongs to the previous reply.
        /// </summary>
        public void Advance()
        {
            LineType = UNKNOWN;
        }

        /// <summary>
        /// Skips to the prompt; returns the error lines met on the way (without their '!'), one a
        /// line, or null when there were none.
        /// </summary>
        public string WaitForPrompt()
        {
            var errors = new StringBuilder();
            while (LineType != PROMPT)
            {
                var line = ReadLine();
                if (line == null)
                    throw new IOException("Connection to server lost!");
                if (LineType == ERROR)
                    errors.Append('\n').Append(line.Substring(1));
            }
            return errors.Length == 0 ? null : errors.ToString().Trim();
        }
    }
}
