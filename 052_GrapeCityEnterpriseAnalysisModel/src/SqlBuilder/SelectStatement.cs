/*
 * Assembles a SELECT query from lists and strings that callers fill: modifiers, fields, source
 * text, alias, joins, filter, grouping and ordering. ToString emits the parts in a fixed order:
 * the select template, then the alias, each join's own text, the where clause, group by and order
 * by, all formatted with the templates of a SelectSyntax. The filter can only grow through
 * AppendWhere, which combines clauses with and.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    internal class SelectStatement
    {
        private readonly SelectSyntax _syntax;
        private readonly List<string> _modifiers;
        private readonly List<string> _fields;
        private readonly List<JoinStatement> _joins;
        private readonly List<string> _orderBy;
        private readonly List<string> _groupBy;

        public SelectStatement(SelectSyntax syntax)
        {
            if (syntax == null)
            {
                throw new ArgumentNullException(nameof(syntax));
            }

            _syntax = syntax;
            _modifiers = new List<string>();
            _fields = new List<string>();
            _joins = new List<JoinStatement>();
            _orderBy = new List<string>();
            _groupBy = new List<string>();
        }

        /// <summary>
        /// True as soon as any join is RightOuter; joins of other types never make it true.
        /// </summary>
        public bool HasOneToMany { get { return _joins.Any(join => join.Type == JoinStatement.JoinType.RightOuter); } }

        public List<string> Modifiers
        {
            get { return _modifiers; }
        }

        public List<string> Fields
        {
            get { return _fields; }
        }

        public string From { get; set; }

        public string Alias { get; set; }

        public List<JoinStatement> Joins
        {
            get { return _joins; }
        }

        public string Where { get; private set; }

        public List<string> OrderBy
        {
            get { return _orderBy; }
        }

        public List<string> GroupBy
        {
            get { return _groupBy; }
        }

        public override string ToString()
        {
            var fieldListBuilder = new StringBuilder();
            // Modifiers go on the first line separated by spaces, so with no modifiers that line
            // is empty; fields follow on their own indented lines.
            fieldListBuilder.AppendLine(string.Join(" ", this._modifiers.ToArray())).Append(Consts.Indent4Spaces);
            if (_fields.Count == 0)
            {
                // An empty field list selects every column.
                fieldListBuilder.AppendLine("*");
            }
            else
            {
                fieldListBuilder.AppendLine(string.Join($",{Environment.NewLine}{Consts.Indent4Spaces}", _fields.ToArray()));
            }

            var tableNameBuilder = new StringBuilder();
            // A one-line source is copied as is; for a source spanning several lines, every line
            // after the first gets an indent. A null From makes StringReader throw.
            using (var sr = new StringReader(From))
            {
                var tableNameLines = new List<string>();

                for (var line = sr.ReadLine(); line != null; line = sr.ReadLine())
                {
                    tableNameLines.Add(line);
                }

                if (tableNameLines.Count == 1)
                {
                    tableNameBuilder.AppendLine(tableNameLines[0]);
                }
                else
                {
                    tableNameBuilder.AppendLine(string.Join(Environment.NewLine +  Consts.Indent4Spaces, tableNameLines.ToArray()));
                }
            }

            var selectStatementBuilder = new StringBuilder();
            // The Select template takes {0} as the field block and {1} as the source block, and
            // each later clause is appended only when it has content.
            selectStatementBuilder.AppendFormat(_syntax.Select, fieldListBuilder, tableNameBuilder);


            if (!string.IsNullOrEmpty(Alias))
            {
                selectStatementBuilder.AppendFormat(_syntax.Alias, Alias).AppendLine();
            }

            foreach (var join in this.Joins)
            {
                selectStatementBuilder.Append(join.ToString());
            }

            if (!string.IsNullOrEmpty(Where))
            {
                selectStatementBuilder.AppendFormat(_syntax.Where, Where).AppendLine();
            }

            if (this._groupBy.Count > 0)
            {
                selectStatementBuilder.AppendFormat(_syntax.GroupBy, string.Join(", ", this._groupBy.ToArray())).AppendLine();
            }

            if (this._orderBy.Count > 0)
            {
                selectStatementBuilder.AppendFormat(_syntax.OrderBy, string.Join(", ", this._orderBy.ToArray())).AppendLine();
            }

            return selectStatementBuilder.ToString();
        }

        /// <summary>
        /// Null or empty clauses are ignored. Example: AppendWhere("a=1") then AppendWhere("b=2")
        /// gives "(a=1) and (b=2)", and a third call with "c=3" gives "((a=1) and (b=2)) and
        /// (c=3)".
        /// </summary>
        public void AppendWhere(string filterClause)
        {
            if (string.IsNullOrEmpty(filterClause)) return;

            // Both clauses are parenthesised around "and", so filters combine as in (a or b)
            // and (c or d).
            Where = string.IsNullOrEmpty(Where) ? filterClause : $"({Where}) and ({filterClause})";
        }
    }

}
