using System.Collections.Generic;
using System.Linq;
using Sprache;

namespace SemanticModelDataProvider.Parsers.Bases
{
    /// <summary>
    /// Reads dotted attribute paths such as Customer.City or [Order Lines].[Unit Price]; a name
    /// in brackets may hold any character but the closing bracket.
    /// </summary>
    internal abstract class AttributeParser
    {
        protected Parser<char> Dot
        {
            get { return Parse.Char('.'); }
        }

        protected virtual Parser<string> NameWithBrackets
        {
            get
            {
                return from open in Parse.Char('[')
                       from name in Parse.CharExcept(']').AtLeastOnce().Text()
                       from close in Parse.Char(']')
                       select name;
            }
        }

        protected virtual Parser<string> NameWithoutBrackets
        {
            get { return Parse.LetterOrDigit.Or(Parse.Char('_')).AtLeastOnce().Text(); }
        }

        protected static string GetFullName(IEnumerable<string> names)
        {
            return string.Join(".", names.ToArray());
        }
    }
}
