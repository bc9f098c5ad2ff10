/*
 * Inner connection for one CSV source, exposed as a single table named DefaultTable. The
 * connection string supplies parser options and the column-naming mode. Loading the data reads the
 * source stream, parses it with CsvParser, derives column schemas with CsvAnalyser and builds a
 * FileDataTable, whose inferred column types are copied back into ColumnSchemas. CreateDbCommand
 * and the schema queries require the Open state. GetColumnsSchema reads the ColumnSchemas left by
 * the load, and setting a new connection string clears them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Csv.Internal
{
    /// <summary>
    ///     提供专用于 Csv 数据库的 <see cref="System.Data.Common.DbConnection" />。
    /// </summary>
    public class CsvConnectionImpl : FileDataSourceConnection<CsvConnectionImpl>
    {
        /// <summary>
        /// Built by ParseExtraPropertiesFromConnectionString and handed to the parser and to every
        /// command this connection creates.
        /// </summary>
        private CsvParseConfiguration _csvParseConfiguration;

        /// <summary>
        ///     初始化 <see cref="CsvConnectionImpl" /> 的新实例。
        /// </summary>
        public CsvConnectionImpl()
        {
        }

        /// <summary>
        ///     初始化 <see cref="CsvConnectionImpl" /> 的新实例。
        /// </summary>
        public CsvConnectionImpl(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// 是否自动生成列名
        /// </summary>
        public bool AutoGenerateColumnName { get; private set; }

        /// <summary>
        /// 云端Csv数据集所有的列
        /// </summary>
        public IEnumerable<CsvColumnSchema> ColumnSchemas { get; set; }


        /// <summary>
        /// Csv文件扫描解析之后，生成的文本数据
        /// </summary>
        internal IEnumerable<IEnumerable<string>> CsvDocument { get; private set; }

        /// <summary>
        /// 获取或设置连接字符串
        /// </summary>
        public override string ConnectionString
        {
            get { return base.ConnectionString; }
            set
            {
                base.ConnectionString = value;
                ColumnSchemas = null;
                // Marking the connection closed means commands and schema queries are refused
                // until it is opened again under the new settings.
                _state = ConnectionState.Closed;
            }
        }

        /// <inheritdoc />
        protected override void ParseExtraPropertiesFromConnectionString()
        {
            // Missing items stay null, so the parser falls back to its own defaults; a non-numeric
            // Codepage also becomes null, which the parser reads as 65001 (UTF-8).
            _csvParseConfiguration = new CsvParseConfiguration
            {
                LineDelimiter = ConnectionStringBuilder.GetItem("LineDelimiter"),
                ColumnDelimiter = ConnectionStringBuilder.GetItem("ColumnDelimiter"),
                QuoteMark = ConnectionStringBuilder.GetItem("QuoteMark"),
                Codepage = int.TryParse(ConnectionStringBuilder.GetItem("Codepage"),
                    out var t)
                    ? t
                    : null
            };

            // The parsed AutoColumnName value is negated, and a missing or unparseable value
            // counts as true. AutoColumnName=false gives generated F1, F2… names and treats the
            // first row as data. A value of true, or no value, takes the names from the first row.
            AutoGenerateColumnName =
                !(bool.TryParse(ConnectionStringBuilder.GetItem("AutoColumnName"),
                    out var b) ? b : true);
            // Drops any text parsed under earlier settings.
            CsvDocument = null;

            this.Logger?.Debug($"Using parser config: LineDelimiter=[{_csvParseConfiguration.LineDelimiter}] ColumnDelimiter=[{_csvParseConfiguration.ColumnDelimiter}] QuoteMark=[{_csvParseConfiguration.QuoteMark}] Codepage=[{_csvParseConfiguration.Codepage}]");
            this.Logger?.Debug($"Using parser config: AutoGenerateColumnName=[{AutoGenerateColumnName}]");
        }

        /// <inheritdoc />
        protected override DbCommand CreateDbCommand()
        {
            if (ConnectionState.Open != _state)
            {
                throw new GcException(GcErrorCode.ConnectionIsNotOpen);
            }

            return new CsvCommandImpl(this, SourceDescription, _csvParseConfiguration);
        }

        /// <inheritdoc />
        protected override DataTable GetTablesSchema(string[] restrictionValues)
        {
            if (ConnectionState.Open != _state)
            {
                throw new GcException(GcErrorCode.ConnectionIsClosed);
            }

            // Restrictions pass only when absent, empty, or containing DefaultTable
            // case-insensitively; for example {"Sheet1"} throws, while {null, "defaulttable"}
            // passes.
            if (restrictionValues != null
                && restrictionValues.Length > 0
                && !restrictionValues.Contains("DefaultTable", StringComparer.OrdinalIgnoreCase))
            {
                throw new GcException(GcErrorCode.InvalidRestrictionValues)
                    .AddInfo("RestrictionValues", restrictionValues);
            }

            var schema = new DataTable("Tables");
            schema.Columns.Add("TableName");
            schema.Rows.Add("DefaultTable");
            return schema;
        }

        /// <inheritdoc />
        protected override DataTable GetColumnsSchema(string[] restrictionValues)
        {
            if (ConnectionState.Open != _state)
            {
                throw new GcException(GcErrorCode.ConnectionIsClosed);
            }

            if (restrictionValues != null
                && restrictionValues.Length > 0
                && !restrictionValues.Contains("DefaultTable", StringComparer.OrdinalIgnoreCase))
            {
                throw new GcException(GcErrorCode.InvalidRestrictionValues)
                    .AddInfo("RestrictionValues", restrictionValues);
            }

            var schema = new DataTable("Columns");
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("DataType", typeof(Type));
            schema.Columns.Add("FieldType", typeof(string));
            schema.Columns.Add("AllowDBNull", typeof(bool));
            schema.Columns.Add("TableName", typeof(string));
            // ColumnSchemas is filled by OpenReadFileDataTable, which also sets each DataType from
            // the inferred table column.
            foreach (var column in ColumnSchemas)
            {
                schema.Rows.Add(column.ColumnName, column.DataType, column.DataType.ToString(), column.AllowNull,
                    "DefaultTable");
            }

            return schema;
        }

        /// <summary>
        /// Loads the schema definitions object.
        /// </summary>
        protected override object LoadSchemaDefinitionsObject()
        {
            return null;
        }

        /// <summary>
        /// Loads the user definition schema.
        /// </summary>
        protected override object LoadUserDefinitionSchema()
        {
            // OfType keeps only the loaded schemas that are CsvColumnSchema instances.
            return LoadColumnSchemas().OfType<CsvColumnSchema>();
        }


        [SuppressMessage("ReSharper", "PossibleInvalidCastExceptionInForeachLoop")]
        protected override ColumnSchema GetColumnSchemaWithSpecificValue(JObject jObject)
        {
            // Only the CSV-specific Index is read here, and the JSON value must convert to int.
            return new CsvColumnSchema
            {
                Index = jObject.GetValue("Index").Value<int>()
            };
        }

        /// <summary>
        /// Opens the read file data table.
        /// </summary>
        /// <returns>所有表的数据文件</returns>
        protected override List<FileDataTable> OpenReadFileDataTable()
        {
            // The whole source is parsed into memory before the stream is disposed; CsvParser
            // throws on an empty source.
            using (var stream = this.SourceLoader.Load(ConnectionString))
            {
                CsvDocument = new CsvParser(_csvParseConfiguration).Parse(stream);
            }

            var analyser = new CsvAnalyser(AutoGenerateColumnName);
            // Schemas come from the first parsed row, which is the header, or the first data row
            // when names are generated.
            var columnSchemas = analyser.ReadColumnSchema(CsvDocument.First()).ToList();
            IEnumerable<IEnumerable<object>> csvDataRows;
            
            // The counts differ only when the analyser skipped empty or repeated headers. Each row
            // is then filtered to the surviving source positions; for example, header a,,b keeps
            // cells 0 and 2 of every row, and the header row itself is then skipped.
            if (CsvDocument.First().Count() != columnSchemas.Count())
            {
                var validRangeColumnIndexes = new HashSet<int>(columnSchemas.Select(s => s.Index));
                csvDataRows = CsvDocument
                    .Select(s => s.Where((v, i) => validRangeColumnIndexes.Contains(i)))
                    .Skip(AutoGenerateColumnName ? 0 : 1);
            }
            else
            {
                // With generated names every row, including the first, is data.
                csvDataRows = CsvDocument.Skip(AutoGenerateColumnName ? 0 : 1);
            }
            // Table columns are named after the cleaned schema names, and CsvTypeInfer types the
            // values from each string cell.
            var fileDataTable = new FileDataTable("DefaultTable",
                columnSchemas.Select(c => c.ColumnName).ToArray(),
                csvDataRows,true, o => CsvTypeInfer.Infer((string) o),
                FileDataTable.ColumnConverterFactory.Default);
            fileDataTable.Finished = true;
            
            foreach (var schema in columnSchemas)
            {
                // Each schema takes the type inferred for the table column with the same name,
                // which GetColumnsSchema later reports.
                schema.DataType = fileDataTable.Columns.FirstOrDefault(s => s.Item1 == schema.ColumnName).Item2;
            }

            ColumnSchemas = columnSchemas;

            this.Logger?.Debug($"Csv file data loaded. RowCount={fileDataTable.Rows.Count}. ColumnCount={columnSchemas.Count()}");

            // A one-element list, matching the single DefaultTable reported by GetTablesSchema.
            return new List<FileDataTable> {fileDataTable};
        }
    }
}
