/*
 * Builds multi-row INSERT statement text: chained calls collect columns and value rows, and
 * ToString assembles them, quoting only schema and table.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ServiceMonitor
{
    public class InsertSqlBuilder
    {
        private List<string> _Columns = new List<string>();
        private string Schema = "public";
        private string TableName { get; set; }

        /// <summary>
        /// Holds one entry per SubstitutingParam call; each inner list is one VALUES row whose
        /// strings are written verbatim, so callers supply any quoting or placeholders.
        /// </summary>
        private List<IList<string>> _Values = new List<IList<string>>();

        public InsertSqlBuilder InsertInto(string tabelName)
        {
            TableName = tabelName;
            return this;
        }

        public InsertSqlBuilder WithSchema(string schema)
        {
            Schema = schema;
            return this;
        }

        public InsertSqlBuilder Column(string column)
        {
            _Columns.Add(column);
            return this;
        }

        public InsertSqlBuilder Columns(IList<string> column)
        {
            _Columns.AddRange(column);
            return this;
        }

        public InsertSqlBuilder SubstitutingParam(IList<string> values)
        {
            _Values.Add(values);
            return this;
        }

        public override string ToString()
        {
            // With no table, no column or no row the result is an empty string rather than a
            // partial statement.
            if(_Columns.Count < 1 || _Values.Count < 1 || string.IsNullOrEmpty(TableName))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder("INSERT INTO ");

            // An empty schema drops the qualifier, giving INSERT INTO "t".
            if(!string.IsNullOrEmpty(Schema))
            {
                sb.Append($"\"{Schema}\".");
            }

            sb.Append($"\"{TableName}\" (");
            sb.Append(string.Join(",", _Columns));
            sb.Append(") VALUES ");

            List<string> parts = new List<string>();

            for (int i = 0; i < _Values.Count; i++ )
            {
                parts.Add("(" + string.Join(",", _Values[i]) + ")");
            }

            // Example: columns a,b and rows [1,2],[3,4] give INSERT INTO "public"."t" (a,b) VALUES
            // (1,2),(3,4).
            sb.AppendJoin(",", parts);

            return sb.ToString();
        }
    }
}
