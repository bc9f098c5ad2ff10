using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Parser
{
    /// <summary>
    /// Splits a tuple line such as "[ 1,\t\"a\\tb\",\tNULL\t]" into its values: quoted values are
    /// unescaped, an unquoted NULL becomes null, anything else is kept as written.
    /// </summary>
    internal static class TupleLineParser
    {
        public static string[] Parse(string line, int columnCount)
        {
            if (line == null || line.Length < 2 || (line[0] != '[' && line[0] != '='))
                throw new MCLParseException("invalid tuple line: " + line);
            var values = new string[columnCount];
            // A "=" line holds one unquoted value.
            if (line[0] == '=')
            {
                values[0] = line.Substring(1);
                return values;
            }
            var pos = 1;
            while (pos < line.Length && line[pos] == ' ')
                pos++;
            for (var column = 0; column < columnCount; column++)
            {
                if (pos >= line.Length)
                    throw new MCLParseException("too few values in tuple line: " + line, pos);
                if (line[pos] == '"')
                {
                    var value = new StringBuilder();
                    pos++;
                    while (pos < line.Length && line[pos] != '"')
                    {
                        if (line[pos] == '\\' && pos + 1 < line.Length)
                        {
                            pos++;
                            switch (line[pos])
                            {
                                case 'n': value.Append('\n'); break;
                                case 't': value.Append('\t'); break;
                                case 'r': value.Append('\r'); break;
                                case 'f': value.Append('\f'); break;
                                case '0': case '1': case '2': case '3':
                                    if (pos + 2 < line.Length && IsOctal(line[pos + 1]) && IsOctal(line[pos + 2]))
                                    {
                                        value.Append((char)(((line[pos] - '0') << 6) | ((line[pos + 1] - '0') << 3) | (line[pos + 2] - '0')));
                                        pos += 2;
                                    }
                                    else
                                    {
                                        value.Append(line[pos]);
                                    }
                                    break;
                                default: value.Append(line[pos]); break;
                            }
                        }
                        else
                        {
                            value.Append(line[pos]);
                        }
                        pos++;
                    }
                    values[column] = value.ToString();
                    pos++; // closing quote
                }
                else
                {
                    var end = line.IndexOf(column == columnCount - 1 ? "\t]" : ",\t", pos, System.StringComparison.Ordinal);
                    if (end < 0)
                        throw new MCLParseException("unterminated value in tuple line: " + line, pos);
                    var value = line.Substring(pos, end - pos);
                    values[column] = value == "NULL" ? null : value;
                    pos = end;
                }
                // skip the ",\t" separator (or the closing "\t]")
                pos += 2;
            }
            return values;
        }

        private static bool IsOctal(char c) => c >= '0' && c <= '7';
    }
}
