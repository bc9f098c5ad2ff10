/*
 * Builds UPDATE statement text from a schema (default public), a table, "column = value" pairs and
 * a raw condition.
 */
using System.Collections.Generic;

namespace ServiceMonitor
{
    public class UpdateSqlBuilder
    {
        private string Schema = "public";
        private List<string> Sets = new List<string>();
        private string TableName { get; set; }
        private string WhereCondition;


        public UpdateSqlBuilder WithSchema(string schema)
        {
            Schema = schema;
            return this;
        }

        public UpdateSqlBuilder From(string tabelName)
        {
            TableName = tabelName;
            return this;
        }

        public UpdateSqlBuilder Set(string column, string value)
        {
            // The value is written verbatim: Set("a","1").Set("b","'x'") renders SET a = 1,b =
            // 'x'.
            Sets.Add(column + " = " + value);
            return this;
        }

        public UpdateSqlBuilder Where(string whereCondition)
        {
            WhereCondition = whereCondition;
            return this;
        }

        public override string ToString()
        {
            // WHERE is always emitted, so with no Where call the text ends in "WHERE ".
            return $"UPDATE \"{Schema}\".\"{TableName}\" SET {string.Join(",", Sets)} WHERE {WhereCondition}";
        }
    }
}
