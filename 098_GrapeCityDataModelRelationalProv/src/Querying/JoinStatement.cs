/*
 * Renders one join clause by indenting Body, joining Conditions with AND, and substituting body,
 * Alias and conditions into the JoinSyntax format chosen by Type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal class JoinStatement
    {
        /// <summary>
        /// LeftOuter is an alias with the same value as Outer, so the enum has only two distinct
        /// values, and an unset Type counts as Outer.
        /// </summary>
        internal enum JoinType
        {
            Outer,
            LeftOuter = Outer,
            Inner
        }

        private readonly JoinSyntax _syntax;
        private readonly List<string> _conditions;

        public JoinStatement(JoinSyntax syntax)
        {
            if (syntax == null)
            {
                throw new ArgumentNullException("syntax");
            }

            _syntax = syntax;
            _conditions = new List<string>();
        }



        public JoinType Type
        {
            get;
            set;
        }

        public string Body
        {
            get;
            set;
        }

        public string Alias
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the live list, so callers add conditions to it directly; it is never null.
        /// </summary>
        public List<string> Conditions
        {
            get
            {
                return _conditions;
            }
        }

        public override string ToString()
        {

            var formattedBody = new StringBuilder();
            // The first body line gets these four spaces plus four more from the loop, while later
            // lines get only four. A null Body makes the StringReader constructor throw
            // ArgumentNullException.
            formattedBody.AppendLine().Append("    ");
            var bodyReader = new StringReader(Body);
            var bodyLine = bodyReader.ReadLine();
            while (bodyLine != null)
            {
                formattedBody.Append("    ").AppendLine(bodyLine);
                bodyLine = bodyReader.ReadLine();
            }

            var formattedConditions = new StringBuilder();
            formattedConditions.AppendLine().Append("    ");
            // Conditions "a.x = b.x" and "a.y = b.y" become "a.x = b.x AND " followed by "    a.y
            // = b.y" on the next line. An empty list yields a blank line here, and the "1 = 1"
            // placeholder is then added so the condition slot is never empty.
            formattedConditions.AppendLine(string.Join(" AND " + Environment.NewLine + "    ", _conditions.ToArray()));
            if (_conditions.Count == 0)
            {
                formattedConditions.AppendLine("1 = 1");
            }

            string syntaxFormat;
            switch (Type)
            {
                case JoinType.Outer:
                    syntaxFormat = _syntax.LeftOuter;
                    break;
                case JoinType.Inner:
                    syntaxFormat = _syntax.Inner;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // In the chosen format, {0} is the indented body, {1} the alias and {2} the
            // conditions.
            return string.Format(syntaxFormat, formattedBody, Alias, formattedConditions);
        }
    }
}
