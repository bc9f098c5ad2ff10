using System;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Parser
{
    /// <summary>
    /// Parses a result header line such as "% sys.t,\tsys.t # table_name": the values before " # "
    /// are separated by ",\t", the word after it says which header this is.
    /// </summary>
    internal sealed class HeaderLineParser
    {
        public const int NAME = 1;
        public const int LENGTH = 2;
        public const int TYPE = 3;
        public const int TABLE = 4;
        public const int UNKNOWN = 0;

        public string[] Values { get; private set; } = Array.Empty<string>();

        public int Parse(string line)
        {
            var hash = line.LastIndexOf(" # ", StringComparison.Ordinal);
            if (line.Length < 2 || line[0] != '%' || hash < 0)
                throw new MCLParseException("invalid header line: " + line);
            Values = line.Substring(1, hash - 1).Trim().Split(",\t");
            switch (line.Substring(hash + 3).Trim())
            {
                case "name": return NAME;
                case "length": return LENGTH;
                case "type": return TYPE;
                case "table_name": return TABLE;
                default: return UNKNOWN;
            }
        }
    }
}
