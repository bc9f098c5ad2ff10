/*
 * Builds SELECT statement text from optional columns, a schema (default public), a table and a raw
 * WHERE string, all set through chained calls.
 */
using System.Collections.Generic;
using System.Text;

namespace ServiceMonitor
{
    public class SelectSqlBuilder
    {
        private List<string> _Columns = new List<string>();
        private string Schema = "public";
        private List<string> OrderBys = new List<string>();
        private string TableName { get; set; }
        private string WhereCondition;


        public SelectSqlBuilder From(string tableName)
        {
            TableName = tableName;
            return this;
        }

        public SelectSqlBuilder WithSchema(string schema)
        {
            Schema = schema;
            return this;
        }

        public SelectSqlBuilder Column(string column)
        {
            _Columns.Add(column);
            return this;
        }

        public SelectSqlBuilder Columns(IList<string> columns)
        {
            _Columns.AddRange(columns);
            return this;
        }

        public SelectSqlBuilder Where(string whereCondition)
        {
            WhereCondition = whereCondition;
            return this;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("select ");

            // With no columns the text is "select  * "; columns are joined with commas and left
            // unquoted, while schema and table are always quoted.
            if(_Columns.Count == 0)
            {
                sb.Append(" * ");
            }
            else
            {
                sb.Append(string.Join(",",_Columns));
            }
            sb.Append($" FROM \"{Schema}\".\"{TableName}\"");

            // WHERE appears only for a non-empty condition:
            // Column("a").Column("b").From("t").Where("x = 1") gives select a,b FROM "public"."t"
            // WHERE x = 1.
            if(!string.IsNullOrEmpty(WhereCondition))
            {
                sb.Append($"  WHERE {WhereCondition}");
            }
            return sb.ToString();
        }
    }
}
