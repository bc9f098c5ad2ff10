// Test fixture: a small SQLite data provider over Microsoft.Data.Sqlite, so the semantic layer can
// be run against a real database until the SQLite provider part (046) is in the build.
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using Microsoft.Data.Sqlite;
using SchemaType = GrapeCity.DataModel.SemanticModeling.Data.SchemaType;
using DbConnection = System.Data.Common.DbConnection;
using Index = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Index;

namespace Semantic.Tests;

public sealed class SqliteTestProviderFactory : DataProviderFactory
{
    public override string Name => "SQLITE";

    public override SyntaxProvider CreateSyntaxProvider() => new Syntax();

    public override StatisticsProvider CreateStatisticsProvider() => new Statistics(new Syntax());

    public override SchemaProvider CreateSchemaProvider() => new Schema();

    public override DbProviderFactory CreateDbProviderFactory() => SqliteFactory.Instance;

    private sealed class Syntax : SyntaxProvider
    {
        public override LiteralFormatter LiteralFormatter { get; } = new Literals();
        public override FunctionFormatter FunctionFormatter { get; } = new Functions();
        public override string DelimitedIdentifierFormat => "\"{0}\"";
        public override string TrueConstant => "1";
        public override string FalseConstant => "0";
    }

    private sealed class Literals : LiteralFormatter
    {
        protected override string FormatString(string value) => $"'{value.Replace("'", "''")}'";
    }

    private sealed class Statistics : StatisticsProvider
    {
        public Statistics(SyntaxProvider syntaxProvider) : base(syntaxProvider)
        {
        }

        public override string GetSampleFormat(string serverVersion, string tableName, string tableAlias, TableType tableType, int rowCount)
            => $"(SELECT * FROM {tableName} LIMIT {rowCount}) {tableAlias}";
    }

    private sealed class Functions : FunctionFormatter
    {
        public override string FormatDateAdd(string interval, string units, string datetime) => $"datetime({datetime}, ({units}) || ' ' || {interval})";
        public override string FormatDateDiff(string interval, string startDate, string endDate) => $"CAST(julianday({endDate}) - julianday({startDate}) AS INTEGER)";
        public override string FormatNow() => "datetime('now')";
        public override string FormatDay(string date) => $"CAST(strftime('%d', {date}) AS INTEGER)";
        public override string FormatMonth(string date) => $"CAST(strftime('%m', {date}) AS INTEGER)";
        public override string FormatYear(string date) => $"CAST(strftime('%Y', {date}) AS INTEGER)";
        public override string FormatDayOfWeek(string date) => $"(CAST(strftime('%w', {date}) AS INTEGER) + 1)";
        public override string FormatDayOfYear(string date) => $"CAST(strftime('%j', {date}) AS INTEGER)";
        public override string FormatQuarter(string date) => $"((CAST(strftime('%m', {date}) AS INTEGER) + 2) / 3)";
        public override string FormatHour(string date) => $"CAST(strftime('%H', {date}) AS INTEGER)";
        public override string FormatMinute(string date) => $"CAST(strftime('%M', {date}) AS INTEGER)";
        public override string FormatSecond(string date) => $"CAST(strftime('%S', {date}) AS INTEGER)";
        public override string FormatDate(string year, string month, string day) => $"date(printf('%04d-%02d-%02d', {year}, {month}, {day}))";
        public override string FormatDateOnly(string date) => $"date({date})";
        public override string FormatDateTime(string year, string month, string day, string hour, string minute) => $"datetime(printf('%04d-%02d-%02d %02d:%02d:00', {year}, {month}, {day}, {hour}, {minute}))";
        public override string FormatToday() => "date('now')";
    }

    /// <summary>
    /// Reads tables, columns, indexes and foreign keys from sqlite_master and the table pragmas.
    /// </summary>
    private sealed class Schema : SchemaProvider
    {
        protected override IEnumerable<SchemaItem> GetSchemaImpl(DbConnection connection, SchemaType schemaType, ISchemaFilter filter)
        {
            var tables = Query(connection, "SELECT name, type FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite_%'", r => (Name: r.GetString(0), Type: r.GetString(1)))
                .Where(t => filter?.SchemaItemName == null || t.Name == filter.SchemaItemName).ToList();
            switch (schemaType)
            {
                case SchemaType.Tables:
                case SchemaType.TablesWithColumns:
                case SchemaType.Full:
                    return tables.Select(t => t.Type == "view"
                        ? (SchemaItem)new View(string.Empty, t.Name, Columns(connection, t.Name))
                        : new Table(string.Empty, t.Name, Columns(connection, t.Name))).ToList();
                case SchemaType.Indexes:
                    return tables.SelectMany(t => Indexes(connection, t.Name)).ToList();
                case SchemaType.ForeignKeys:
                    return tables.SelectMany(t => ForeignKeys(connection, t.Name)).ToList();
                default:
                    return Enumerable.Empty<SchemaItem>();
            }
        }

        private static List<Column> Columns(DbConnection connection, string table)
            => Query(connection, $"PRAGMA table_info(\"{table}\")", r => new Column(
                r.GetString(1), ClrType(r.GetString(2)), -1, r.GetInt64(3) == 0 && r.GetInt64(5) == 0,
                r.GetInt64(5) > 0 && r.GetString(2).Equals("INTEGER", StringComparison.OrdinalIgnoreCase), false));

        private static IEnumerable<SchemaItem> Indexes(DbConnection connection, string table)
        {
            var primaryKey = Query(connection, $"PRAGMA table_info(\"{table}\")", r => (Name: r.GetString(1), Pk: r.GetInt64(5)))
                .Where(c => c.Pk > 0).OrderBy(c => c.Pk).Select(c => new IndexedColumn(c.Name)).ToList();
            if (primaryKey.Count > 0)
                yield return new Index(string.Empty, "PK_" + table, true, true, primaryKey);
            foreach (var index in Query(connection, $"PRAGMA index_list(\"{table}\")", r => (Name: r.GetString(1), Unique: r.GetInt64(2) == 1, Origin: r.GetString(3))))
            {
                if (index.Origin == "pk") continue;
                var columns = Query(connection, $"PRAGMA index_info(\"{index.Name}\")", r => new IndexedColumn(r.GetString(2)));
                yield return new Index(string.Empty, index.Name, false, index.Unique, columns);
            }
        }

        private static IEnumerable<SchemaItem> ForeignKeys(DbConnection connection, string table)
            => Query(connection, $"PRAGMA foreign_key_list(\"{table}\")", r => (Id: r.GetInt64(0), Target: r.GetString(2), From: r.GetString(3), To: r.GetString(4)))
                .GroupBy(fk => fk.Id)
                .Select(g => new ForeignKey(string.Empty, $"FK_{table}_{g.Key}", "PK_" + g.First().Target,
                    g.Select(fk => new ConstraintRelation(new ColumnReference(string.Empty, fk.Target, fk.To), new ColumnReference(string.Empty, table, fk.From))).ToList()));

        private static Type ClrType(string declared)
        {
            var t = declared.ToUpperInvariant();
            if (t.Contains("INT")) return typeof(long);
            if (t.Contains("CHAR") || t.Contains("TEXT") || t.Contains("CLOB")) return typeof(string);
            if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB")) return typeof(double);
            if (t.Contains("DEC") || t.Contains("NUM")) return typeof(decimal);
            if (t.Contains("DATE") || t.Contains("TIME")) return typeof(DateTime);
            if (t.Contains("BOOL")) return typeof(bool);
            return typeof(byte[]);
        }

        private static List<T> Query<T>(DbConnection connection, string sql, Func<DbDataReader, T> read)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var result = new List<T>();
            while (reader.Read()) result.Add(read(reader));
            return result;
        }
    }
}
