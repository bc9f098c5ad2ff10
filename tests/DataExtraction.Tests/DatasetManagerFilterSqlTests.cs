using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;
using Npgsql;
using Xunit;

namespace DataExtraction.Tests
{
    /// <summary>
    /// In 076 (DatasetManager), the SQL built for plain models and filters runs on
    /// PostgreSQL and returns the rows the filters ask for.
    /// </summary>
    public class DatasetManagerFilterSqlTests
    {
        private const string PgServer = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

        private class Meta : ICotMeta
        {
            public string QuotedSchemaAndName => "\"public\".\"sales\"";
            public ICotColumn[] Columns { get; } = { new Col("region", ColumnLogicalDataType.Text), new Col("amount", ColumnLogicalDataType.Number) };
            public bool? SupportSortColumns => false;
        }

        private record Col(string Name, ColumnLogicalDataType LogicalDataType) : ICotColumn;

        private static List<string> Run(string cs, string sql)
        {
            var rows = new List<string>();
            using var c = new NpgsqlConnection(cs);
            c.Open();
            using var r = new NpgsqlCommand(sql, c).ExecuteReader();
            while (r.Read())
            {
                var cells = new List<string>();
                for (var i = 0; i < r.FieldCount; i++) cells.Add(Convert.ToString(r.GetValue(i), System.Globalization.CultureInfo.InvariantCulture));
                rows.Add(string.Join("|", cells));
            }
            rows.Sort();
            return rows;
        }

        private static void WithSales(Action<string> test)
        {
            var db = "m076_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var admin = new NpgsqlConnection(PgServer)) { admin.Open(); new NpgsqlCommand($"create database {db}", admin).ExecuteNonQuery(); }
            var cs = $"{PgServer};Database={db}";
            try
            {
                Run(cs, "create table sales(region text, amount int); insert into sales values ('north',10),('south',5),('north',7),('east',2)");
                test(cs);
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                using var admin = new NpgsqlConnection(PgServer);
                admin.Open();
                new NpgsqlCommand($"drop database if exists {db} with (force)", admin).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A filter group holding one filter beside an empty nested group (RawModelSQLBuilderHelper
        /// and PivotModelSQLBuilderHelper ParseWhere).
        /// </summary>
        [Fact]
        public void Filter_group_with_an_empty_nested_group_gives_valid_sql()
        {
            WithSales(cs =>
            {
                const string filters = @"{ type: 'and', items: [
                    { columns: [{ columnId: 'region' }], filterBy: { type: 10, exclude: true, range: { items: [{ value: 'east' }] } } },
                    { type: 'and', items: [] } ] }";
                var json = @"{
                    tables: [{ id: 'raw', options: { capacity: 10, index: 0 }, dimensions: [
                        { column: { columnId: 'region' } },
                        { column: { columnId: 'amount' }, orderBy: { type: 'auto', order: 'descending' } } ],
                        filters: " + filters + @" }],
                    pivots: [{ id: 'pivot',
                        dimensions: [{ column: { columnId: 'region' }, orderBy: { type: 'auto', order: 'ascending' } }],
                        values: [{ aggregationType: 'sum', column: { columnId: 'amount' } }],
                        filters: " + filters + @" }]
                }";
                var sql = new CotSQLGenerator().GetSql(json, new Meta());

                Assert.Equal(new[] { "north|10", "north|7", "south|5" }, Run(cs, sql["raw"]));
                Assert.Equal(new[] { "north|1|17", "south|2|5" }, Run(cs, sql["pivot"]));
            });
        }

        private static DataSetDocument IndexedDataset(string column, string typeName, string op, object value) => new DataSetDocument
        {
            Name = "sales",
            Indexed = true,
            Fields = new List<DataSetField> { new DataSetField { Name = column, DataField = column, TypeName = typeName, FieldType = "Normal" } },
            Query = new DataSetQuery(),
            Filters = new List<DataSetFilter>
            {
                new DataSetFilter { Column = column, Operator = op, FilterValueDataType = "Constant", FilterValue = new FilterValue { First = value } }
            }
        };

        /// <summary>
        /// An indexed dataset whose filters are all constants and which defines no parameters
        /// (ContextualFilterSQLTranslator).
        /// </summary>
        [Fact]
        public void Constant_filter_of_a_dataset_without_parameters_is_translated()
        {
            WithSales(cs =>
            {
                var where = new ContextualFilterSQLTranslator(IndexedDataset("region", "String", "=", "north"), null, null).BuildFilterSQL();

                Assert.Equal(new[] { "10", "7" }, Run(cs, "select amount from sales where " + where));
            });
        }

        /// <summary>
        /// A Float constant filter translated on a server whose culture writes a decimal comma
        /// (ContextualFilterSQLTranslator).
        /// </summary>
        [Fact]
        public void Float_constant_filter_is_written_with_a_decimal_point_under_a_comma_culture()
        {
            WithSales(cs =>
            {
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                string where;
                try
                {
                    System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                    where = new ContextualFilterSQLTranslator(IndexedDataset("amount", "Float", ">", 6.5), null, null).BuildFilterSQL();
                }
                finally
                {
                    System.Globalization.CultureInfo.CurrentCulture = culture;
                }

                Assert.Equal(new[] { "10", "7" }, Run(cs, "select amount from sales where " + where));
            });
        }

        /// <summary>
        /// A SQL expression field using a parameter whose name holds an underscore
        /// (DatasetModelValidators).
        /// </summary>
        [Fact]
        public void Sql_expression_with_a_defined_underscore_parameter_passes_validation()
        {
            var doc = new DataSetDocument
            {
                Name = "sales",
                Fields = new List<DataSetField> { new DataSetField { Name = "over_min", DataField = "amount - @min_amount", FieldType = "SqlExpression", TableName = "sales" } },
                Query = new DataSetQuery { QueryParameters = new List<DataSetQueryParameter> { new DataSetQueryParameter { Name = "min_amount", ParameterType = "Constant", ParameterValue = "3", DataType = "Integer" } } }
            };

            var result = new DatasetModelValidators.CheckParametersValidator().Validate(new DatasetModelValidatorContext { DatasetDoc = doc }, null);

            Assert.True(result == null || result.Count == 0, string.Join(",", result?.Select(r => $"E_{r.ErrorCode}") ?? Enumerable.Empty<string>()));
        }
        private class EventsMeta : ICotMeta
        {
            public string QuotedSchemaAndName => "\"public\".\"events\"";
            public ICotColumn[] Columns { get; } = { new Col("name", ColumnLogicalDataType.Text), new Col("at", ColumnLogicalDataType.DateTime) };
            public bool? SupportSortColumns => false;
        }

        /// <summary>
        /// A DateTime parameter compared with a DateTime column keeps its value, time included
        /// (CotParameterAndSQLClasueGenerator).
        /// </summary>
        [Fact]
        public void DateTime_parameter_against_a_datetime_column_filters_by_date_and_time()
        {
            WithSales(cs =>
            {
                Run(cs, "create table events(name text, at timestamp); insert into events values ('a','2024-03-05 09:00'),('b','2024-03-05 15:00'),('c','2024-03-06 08:00')");
                var parameters = new CotParameterModel
                {
                    FilterConditions = new DataSetFilterTree
                    {
                        ConditionType = ConditionType.AndGroup,
                        ConditionItems = new List<DataSetFilterTree>
                        {
                            new DataSetFilterTree { ConditionType = ConditionType.Rule, Column = "at", Operator = ">=", FilterValueDataType = "Parameter", FilterValue = new FilterValue { First = "from" } }
                        }
                    },
                    Parameters = { ["@from"] = (typeof(DateTime), "2024-03-05 12:00:00") }
                };
                var model = AggregationModel.FromJson(@"{ tables: [{ id: 'raw', options: { capacity: 10, index: 0 }, dimensions: [
                    { column: { columnId: 'name' }, orderBy: { type: 'auto', order: 'ascending' } } ] }] }");

                var sql = new CotSQLGenerator().GetSql(model, new EventsMeta(), parameters, out var values);

                var rows = new List<string>();
                using (var c = new NpgsqlConnection(cs))
                {
                    c.Open();
                    using var command = new NpgsqlCommand(sql["raw"], c);
                    foreach (var v in values) command.Parameters.AddWithValue(v.Key.TrimStart('@'), v.Value);
                    using var r = command.ExecuteReader();
                    while (r.Read()) rows.Add(r.GetString(0));
                }
                Assert.Equal(new[] { "b", "c" }, rows.OrderBy(x => x));
            });
        }

        /// <summary>
        /// A constant text that also reads as a date, compared with a text column, stays the text
        /// it is (CotParameterAndSQLClasueGenerator).
        /// </summary>
        [Fact]
        public void Constant_text_that_reads_as_a_date_against_a_text_column_matches_that_text()
        {
            WithSales(cs =>
            {
                Run(cs, "insert into sales values ('2024-3-5',1)");
                var parameters = new CotParameterModel
                {
                    FilterConditions = new DataSetFilterTree
                    {
                        ConditionType = ConditionType.AndGroup,
                        ConditionItems = new List<DataSetFilterTree>
                        {
                            new DataSetFilterTree { ConditionType = ConditionType.Rule, Column = "region", Operator = "=", FilterValueDataType = "Constant", FilterValue = new FilterValue { First = "2024-3-5" } }
                        }
                    }
                };
                var model = AggregationModel.FromJson(@"{ tables: [{ id: 'raw', options: { capacity: 10, index: 0 }, dimensions: [
                    { column: { columnId: 'region' } }, { column: { columnId: 'amount' } } ] }] }");

                var sql = new CotSQLGenerator().GetSql(model, new Meta(), parameters, out var values);

                Assert.Empty(values);
                Assert.Equal(new[] { "2024-3-5|1" }, Run(cs, sql["raw"]));
            });
        }
    }
}
