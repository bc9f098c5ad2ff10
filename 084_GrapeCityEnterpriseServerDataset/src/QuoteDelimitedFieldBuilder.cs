using System.Text;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Reads one quoted field of a delimited value, starting just after its opening quote: a
    /// doubled quote stands for one quote, and only white space may come between the closing
    /// quote and the next delimiter (anything else makes the line malformed).
    /// </summary>
    internal class QuoteDelimitedFieldBuilder
    {
        private readonly StringBuilder _field = new StringBuilder();
        private readonly Regex _delimiterRegex;
        private readonly string _spaceChars;

        public QuoteDelimitedFieldBuilder(Regex delimiterRegex, string spaceChars)
        {
            _delimiterRegex = delimiterRegex;
            _spaceChars = spaceChars;
        }

        public bool FieldFinished { get; private set; }

        public string Field => _field.ToString();

        /// <summary>
        /// Position of the closing quote once the field is finished.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Length from the closing quote through the delimiter after it.
        /// </summary>
        public int DelimiterLength { get; private set; }

        public bool MalformedLine { get; private set; }

        public void BuildField(string line, int startAt)
        {
            Index = startAt;
            int length = line.Length;
            while (Index < length)
            {
                if (line[Index] == '"')
                {
                    // A quote at the very end closes the field.
                    if (Index + 1 == length)
                    {
                        FieldFinished = true;
                        DelimiterLength = 1;
                        Index += 1;
                        return;
                    }

                    // A doubled quote is an escaped quote.
                    if (line[Index + 1] == '"')
                    {
                        _field.Append('"');
                        Index += 2;
                        continue;
                    }

                    var delimiterMatch = _delimiterRegex.Match(line, Index + 1);
                    int limit = delimiterMatch.Success ? delimiterMatch.Index - 1 : length - 1;
                    for (int i = Index + 1; i <= limit; i++)
                    {
                        if (_spaceChars.IndexOf(line[i]) < 0)
                        {
                            MalformedLine = true;
                            return;
                        }
                    }

                    DelimiterLength = 1 + limit - Index;
                    if (delimiterMatch.Success)
                    {
                        DelimiterLength += delimiterMatch.Length;
                    }
                    FieldFinished = true;
                    return;
                }

                _field.Append(line[Index]);
                Index += 1;
            }
        }
    }
}
