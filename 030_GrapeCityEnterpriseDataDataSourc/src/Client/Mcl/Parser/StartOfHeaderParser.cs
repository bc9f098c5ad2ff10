using System;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Parser
{
    /// <summary>
    /// Parses a start-of-header line such as "&amp;1 0 2 3 2": the digit after '&amp;' gives the
    /// response kind, the space-separated fields after it are read in turn with GetNext*.
    /// </summary>
    internal sealed class StartOfHeaderParser
    {
        public const int Q_PARSE = '0';
        public const int Q_TABLE = '1';
        public const int Q_UPDATE = '2';
        public const int Q_SCHEMA = '3';
        public const int Q_TRANS = '4';
        public const int Q_PREPARE = '5';
        public const int Q_BLOCK = '6';
        public const int Q_UNKNOWN = 0;

        private string[] _fields = Array.Empty<string>();
        private int _next;

        public int Parse(string line)
        {
            if (line == null || line.Length < 2 || line[0] != '&')
                throw new MCLParseException("invalid start of header: " + line);
            _fields = line.Length > 3 ? line.Substring(3).Split(' ', StringSplitOptions.RemoveEmptyEntries) : Array.Empty<string>();
            _next = 0;
            var kind = line[1];
            return kind >= '0' && kind <= '6' ? kind : Q_UNKNOWN;
        }

        public string GetNextAsString()
        {
            if (_next >= _fields.Length)
                throw new MCLParseException("unexpected end of start of header");
            return _fields[_next++];
        }

        public int GetNextAsInt()
        {
            var field = GetNextAsString();
            if (!int.TryParse(field, out var value))
                throw new MCLParseException("expected a number in start of header, found: " + field);
            return value;
        }

        public long GetNextAsLong()
        {
            var field = GetNextAsString();
            if (!long.TryParse(field, out var value))
                throw new MCLParseException("expected a number in start of header, found: " + field);
            return value;
        }
    }
}
