namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

    /// <summary>
    /// The SQL dialect of a database: identifier quoting, literal and function formatting, paging.
    /// </summary>
    public abstract class SyntaxProvider
    {
        public virtual char[] RestrictedSymbols
        {
            get
            {
                return "'\\ \"%|=+-)(*&^$!`~:;<>,.?/[]{}".ToCharArray();
            }
        }

        public virtual int MaxIdentifierLength
        {
            get { return 128; }
        }

        public abstract LiteralFormatter LiteralFormatter { get; }

        public abstract FunctionFormatter FunctionFormatter { get; }

        /// <summary>
        /// The generator of local (uploaded) entity tables; null where the database takes none.
        /// </summary>
        public virtual LocalEntityGenerator LocalEntityGenerator => null;

        public virtual string ParameterReferenceFormat { get { return "@{0}"; } }

        public virtual string TrueConstant { get { return "CAST(1 AS BIT)"; } }

        public virtual string FalseConstant { get { return "CAST(0 AS BIT)"; } }

        /// <summary>
        /// Whether boolean expressions stand as values and conditions: true where the true constant
        /// is the literal TRUE, not a number or a cast such as CAST(1 AS BIT).
        /// </summary>
        public virtual bool IsSupportBoolean => string.Equals(TrueConstant, "TRUE", StringComparison.OrdinalIgnoreCase);

        public abstract string DelimitedIdentifierFormat { get; }

        /// <summary>
        /// The opening quote of an identifier, the text before "{0}" in DelimitedIdentifierFormat.
        /// </summary>
        public virtual char BeginDelimited => DelimitedIdentifierFormat[0];

        /// <summary>
        /// The closing quote of an identifier, the text after "{0}" in DelimitedIdentifierFormat.
        /// </summary>
        public virtual char EndDelimited => DelimitedIdentifierFormat[DelimitedIdentifierFormat.Length - 1];

        public virtual string SchemaSeparator => ".";

        /// <summary>
        /// Quotes an identifier; a closing quote inside the name is doubled.
        /// </summary>
        public string Format(string identifier)
        {
            var end = EndDelimited.ToString();
            return string.Format(DelimitedIdentifierFormat, identifier?.Replace(end, end + end));
        }

        /// <summary>
        /// Removes the identifier quotes from every part of a binding such as "[dbo].[Orders]".
        /// </summary>
        public virtual string RemoveDelimited(string banding)
        {
            if (string.IsNullOrEmpty(banding))
                return banding;
            return string.Join(SchemaSeparator, SplitParts(banding));
        }

        /// <summary>
        /// Splits a table binding into its prefix (schema, or database and schema) and the table
        /// name, both without quotes: "[dbo].[Orders]" gives ("dbo", "Orders").
        /// </summary>
        public virtual (string prefix, string path) SplitDataBinding(string banding)
        {
            var parts = SplitParts(banding ?? string.Empty);
            if (parts.Count == 0)
                return (null, null);
            if (parts.Count == 1)
                return (null, parts[0]);
            return (string.Join(SchemaSeparator, parts.Take(parts.Count - 1)), parts[parts.Count - 1]);
        }

        private List<string> SplitParts(string banding)
        {
            var parts = new List<string>();
            var separator = SchemaSeparator;
            var sb = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < banding.Length; i++)
            {
                var c = banding[i];
                if (!quoted && c == BeginDelimited)
                {
                    quoted = true;
                }
                else if (quoted && c == EndDelimited)
                {
                    if (i + 1 < banding.Length && banding[i + 1] == EndDelimited)
                    {
                        sb.Append(c);
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (!quoted && string.CompareOrdinal(banding, i, separator, 0, separator.Length) == 0)
                {
                    parts.Add(sb.ToString());
                    sb.Clear();
                    i += separator.Length - 1;
                }
                else
                {
                    sb.Append(c);
                }
            }
            parts.Add(sb.ToString());
            return parts;
        }

        /// <summary>
        /// Whether results of this database are filtered again in memory.
        /// </summary>
        public virtual bool NeedMemoryFilter()
        {
            return false;
        }

        /// <summary>
        /// The CLR type an aggregate function returns for a column of the given type.
        /// </summary>
        public virtual Type GetFunctionReturnType(DataType type, Type typeName, string functionName)
        {
            return typeName;
        }

        public virtual NullValueConverter GetNullValueConverter()
        {
            return new NullValueConverter(FunctionFormatter);
        }

        /// <summary>
        /// The largest number of parameters one command may carry.
        /// </summary>
        public virtual int GetParameterLimit()
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Standard paging: ORDER BY the sort columns, then OFFSET ... ROWS FETCH NEXT ... ROWS ONLY.
        /// </summary>
        public virtual QueryInfo LimitOffset(QueryInfo query, IEnumerable<SortDataField> sortColumns, long? limit, long? offset)
        {
            var sort = string.Join(",", sortColumns.Select(field => " " + Format(field.Name) + " " + (field.Ascending ? "ASC" : "DESC")));
            var sb = new StringBuilder();
            sb.Append(query.Query);
            sb.Append(Environment.NewLine + " ORDER BY " + (string.IsNullOrEmpty(sort) ? "(SELECT NULL)" : sort) + " ");
            sb.Append(Environment.NewLine + string.Format(" OFFSET {0} ROWS", offset ?? 0));
            if (limit.HasValue)
            {
                sb.Append(string.Format(" FETCH NEXT {0} ROWS ONLY", limit));
            }
            return new QueryInfo(sb.ToString(), query.DataFields);
        }
    }
}
