/*
 * Builds DELETE statement text from a schema (default public), a table name and a raw condition
 * string, each set through chained calls.
 */
namespace ServiceMonitor
{
    public class DeleteSqlBuilder
    {
        private string Schema = "public";
        private string TableName { get; set; }
        private string WhereCondition;


        public DeleteSqlBuilder WithSchema(string schema)
        {
            Schema = schema;
            return this;
        }

        public DeleteSqlBuilder From(string tabelName)
        {
            TableName = tabelName;
            return this;
        }

        public DeleteSqlBuilder Where(string whereCondition)
        {
            WhereCondition = whereCondition;
            return this;
        }

        public override string ToString()
        {
            // Schema and table are double-quoted; WHERE is always emitted, so with no Where call
            // the text ends in "WHERE ".
            return $"DELETE FROM \"{Schema}\".\"{TableName}\" WHERE {WhereCondition}";
        }
    }
}
