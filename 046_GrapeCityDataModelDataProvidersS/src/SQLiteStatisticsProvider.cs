using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

// ReSharper disable once CheckNamespace
namespace GrapeCity.DataModel.DataProviders.SQLite
{
    internal sealed class SQLiteStatisticsProvider : StatisticsProvider
    {
        public SQLiteStatisticsProvider(SyntaxProvider syntaxProvider) : base(syntaxProvider)
        {
        }

        /// <summary>
        /// The row limit caps the sample, and the query is wrapped as a derived table so the alias
        /// follows it. Row counts use the base SELECT COUNT(1).
        /// </summary>
        public override string GetSampleFormat(string serverVersion, string tableName, string tableAlias, TableType tableType, int rowCount)
        {
            return string.Format("(SELECT * FROM {0} LIMIT {1}) {2}", tableName, rowCount, tableAlias);
        }
    }
}
