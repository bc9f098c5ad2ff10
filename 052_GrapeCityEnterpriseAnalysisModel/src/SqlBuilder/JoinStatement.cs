/*
 * Renders one joined table as SQL text. It indents the join body, joins the conditions with AND,
 * and substitutes body, alias and conditions into the template that a JoinSyntax holds for the
 * join type. Callers set Type, Body, Alias and Conditions before calling ToString.
 * NullableCondition parses conditions of the form "table.field = table.field" into table names and
 * field lists for TableJointer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    internal class JoinStatement
    {
        private readonly JoinSyntax _syntax;
        private readonly List<string> _conditions;

        internal JoinStatement(JoinSyntax syntax)
        {
            if (syntax == null)
            {
                throw new ArgumentNullException(nameof(syntax));
            }

            _syntax = syntax;
            _conditions = new List<string>();
        }

        internal enum JoinType
        {
            LeftOuter,
            Inner,
            RightOuter,
            Cross
        }

        internal JoinType Type { get; set; }

        internal bool OneToManyBody { get; set; }

        internal string Body { get; set; }

        internal string Alias { get; set; }

        internal List<string> Conditions
        {
            get { return _conditions; }
        }

        /// <summary>
        /// Example: ["a.x = b.y", "a.z = b.w"] yields left table a with fields [x, z] and right
        /// table b with fields [y, w]. Only the first condition's table names are kept, and each
        /// condition needs an '=' with a dotted name on each side, or the indexing throws.
        /// </summary>
        private StringBuilder NullableCondition(List<string> conditions)
        {
            List<string> leftValues = new List<string>();
            List<string> rightValues = new List<string>();
            string leftTableName = null;
            string rightTableName = null;

            foreach (var condition in conditions)
            {
                var joinCondition = condition.Split('=', StringSplitOptions.RemoveEmptyEntries);

                var (leftTableName1, leftFieldName) = this.SplitTableNameAndField(joinCondition[0]);
                var (rightTableName1, rightFieldName) = this.SplitTableNameAndField(joinCondition[1]);

                leftTableName = leftTableName ?? leftTableName1;
                rightTableName = rightTableName ?? rightTableName1;
                leftValues.Add(leftFieldName);
                rightValues.Add(rightFieldName);
            }

            var tableJointer = new TableJointer(key => key);

            var setClause = tableJointer.NullableCondition(leftTableName, leftValues.ToArray(), rightTableName, rightValues.ToArray());

            return setClause;
        }


        private (string tableName, string fieldName) SplitTableNameAndField(string fullName)
        {
            // Only the first two segments are used, so "s.t.f" gives table s and field t; a name
            // without a dot throws IndexOutOfRangeException.
            var fullNameSegments = fullName.Trim().Split('.', StringSplitOptions.RemoveEmptyEntries);
            return (fullNameSegments[0], fullNameSegments[1]);
        }

        public override string ToString()
        {
            var joinBodyBuilder = new StringBuilder();
            // After the leading newline and indent, every body line gets one more indent, so the
            // first line has two indents and later lines one. A null Body makes StringReader
            // throw.
            joinBodyBuilder.AppendLine().Append(Consts.Indent4Spaces);
            using (var sr = new StringReader(Body))
            {
                for (var line = sr.ReadLine(); line != null; line = sr.ReadLine())
                {
                    joinBodyBuilder.Append(Consts.Indent4Spaces).AppendLine(line);
                }
            }

            var joinConditionBuilder = new StringBuilder();
            joinConditionBuilder.AppendLine().Append(Consts.Indent4Spaces);
            joinConditionBuilder.AppendLine(string.Join($" AND {Environment.NewLine}{Consts.Indent4Spaces}", _conditions.ToArray()));
            // With no conditions the joined string is empty, so an empty line comes before "1 =
            // 1", a predicate that is always true.
            if (_conditions.Count == 0)
            {
                joinConditionBuilder.AppendLine("1 = 1");
            }

            string joinStatementSyntax;
            switch (Type)
            {
                case JoinType.LeftOuter:
                    joinStatementSyntax = _syntax.LeftOuter;
                    break;
                case JoinType.Inner:
                    joinStatementSyntax = _syntax.Inner;
                    break;
                case JoinType.RightOuter:
                    joinStatementSyntax = _syntax.RightOuter;
                    break;
                // Cross has no template in JoinSyntax and ends here, as does any undefined enum
                // value.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The template takes {0} as the indented body, {1} as the alias and {2} as the
            // condition block.
            var ret = string.Format(joinStatementSyntax, joinBodyBuilder, Alias, joinConditionBuilder);
            return ret;
        }
    }
}
