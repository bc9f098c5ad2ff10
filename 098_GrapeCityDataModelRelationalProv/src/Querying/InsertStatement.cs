/*
 * Renders an insert command from an InsertSyntax. With From set, the output is the insert keyword,
 * Where and From; otherwise it is the insert keyword, Where, the values keyword and Values joined
 * by commas.
 */
using System;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal class InsertStatement
    {
        private readonly InsertSyntax _syntax;

        public InsertStatement(InsertSyntax syntax)
        {
            if (syntax == null)
            {
                throw new ArgumentNullException("syntax");
            }

            _syntax = syntax;
        }

        public string Where
        {
            get;
            set;
        }

        public object[] Values
        {
            get;
            set;
        }


        public string From
        {
            get;
            set;
        }


        public override string ToString()
        {
            // With From set, Values is ignored. Otherwise Values must be non-null, because
            // string.Join throws ArgumentNullException for a null array; Values {1, "'a'"} becomes
            // "1, 'a'".
            if (!string.IsNullOrEmpty(From))
            {
                return string.Format(
                    "{0} {1} {2}", _syntax.Insert, Where, From);
            }
            return string.Format(
                "{0} {1} {2} {3}", _syntax.Insert,Where, _syntax.Values, string.Join(", ", Values));
        }
    }
}
