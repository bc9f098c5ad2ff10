/*
 * Exposes a JSON source as one table named DefaultTable, in one of two modes chosen from the
 * connection string. In legacy mode, tokens selected by JSONPATH are sampled to infer columns and
 * the sampled rows load at open; a command finishes loading if sampling stopped early. In
 * pre-query mode, a PREQUERY select is parsed while connection-string properties are read, and it
 * is dry-run once to learn its result columns. At open it runs in memory with @source bound to the
 * JSON. Token and schema accessors throw in pre-query mode, and the token cache is cleared
 * whenever the connection string changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Json;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    public class JsonConnectionImpl: FileDataSourceConnection<JsonConnectionImpl>
    {
        /// <summary>
        /// Path used to select row tokens. It defaults to "$" in legacy mode and is kept as given,
        /// possibly empty, in pre-query mode.
        /// </summary>
        private string _jsonPath;
        /// <summary>
        /// Columns inferred by the last legacy open. This is null until then, and it is handed to
        /// the base as the schema definitions object.
        /// </summary>
        private IEnumerable<JsonColumnSchema> _columnScheme;
        /// <summary>
        /// Lazily loaded row tokens; null means they are not yet loaded for the current connection
        /// string.
        /// </summary>
        private IEnumerable<JToken> _jTokens;

        /// <summary>
        /// Parsed PREQUERY statement; a non-null value puts the connection into pre-query mode.
        /// </summary>
        private GrapeCity.Enterprise.Data.DataSource.Common.Statement.SelectStatement _preQuery;
        /// <summary>
        /// Result columns from the dry run of the pre-query, reported by GetColumnsSchema without
        /// reading the file.
        /// </summary>
        private (string columnName, Type clrDataType)[] _preQueryResultColumns;

        public JsonConnectionImpl() : base() { }
        public JsonConnectionImpl(string connectionString) : base(connectionString) { }

        public override string ConnectionString
        {
            get => base.ConnectionString;
            set
            {
                base.ConnectionString = value;
                // Dropping the cached tokens makes the next JTokens read load from the new source.
                // The state is forced to Closed so the connection must be reopened.
                _jTokens = null;
                _state = ConnectionState.Closed;
            }
        }

        public IEnumerable<JsonColumnSchema> ColumnSchemas
        {
            get
            {
                ThrowExceptionIfInPreQuery();
                // The as cast yields null when the stored definitions are not a JsonColumnSchema
                // sequence.
                return SchemaDefinitions as IEnumerable<JsonColumnSchema>;
            }
            set
            {
                ThrowExceptionIfInPreQuery();
                SchemaDefinitions = value;
            }
        }

        public bool UsingPreQuery => _preQuery != null;

        internal IEnumerable<JToken> JTokens
        {
            get
            {
                ThrowExceptionIfInPreQuery();

                if (_jTokens == null)
                {

                    // The source stream is disposed as soon as the tokens have been selected.
                    using (var stream = SourceLoader.Load(ConnectionString))
                    {
                        _jTokens = JsonPathHelper.SelectJsonTokens(stream, _jsonPath);
                    }

                    try
                    {
                        // Enumerating at least the first token here lets a JsonException raised
                        // during enumeration be reported as InvalidJsonPath with the path
                        // attached.
                        var _ = _jTokens.Any();
                    }
                    catch (JsonException ex)
                    {
                        throw new GcException(GcErrorCode.InvalidJsonPath, ex).AddInfo("JsonPath", _jsonPath);
                    }
                }

                return _jTokens;
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            if (this.State != ConnectionState.Open)
            {
                throw new GcException(GcErrorCode.CommandWithClosedConnection);
            }

            return new JsonCommandImpl(this, SourceDescription, _jsonPath);
        }

        protected override DataTable GetTablesSchema(string[] restrictionValues)
        {
            if (this.State != ConnectionState.Open)
            {
                throw new GcException(GcErrorCode.GetSchemaWithClosedConnection);
            }

            // Only the single table DefaultTable exists. No restrictions, or a list naming it in
            // any letter case, returns it; anything else throws.
            if (restrictionValues == null || restrictionValues.Length == 0 || restrictionValues.Contains("DefaultTable", StringComparer.OrdinalIgnoreCase))
            {
                DataTable dt = new DataTable("Tables");
                dt.Columns.Add("TableName");
                dt.Rows.Add(new object[] { "DefaultTable" });

                return dt;
            }
            else
            {
                throw new GcException(GcErrorCode.InvalidRestrictionValues).AddInfo("RestrictionValues", restrictionValues);
            }
        }

        protected override DataTable GetColumnsSchema(string[] restrictionValues)
        {
            if (this.State != ConnectionState.Open)
            {
                throw new GcException(GcErrorCode.GetSchemaWithClosedConnection);
            }

            if (restrictionValues == null || restrictionValues.Length == 0 || restrictionValues.Contains("DefaultTable", StringComparer.OrdinalIgnoreCase))
            {
                DataTable dtSchema = new DataTable("Columns");
                dtSchema.Columns.Add("ColumnName", typeof(string));
                dtSchema.Columns.Add("DataType", typeof(Type));
                dtSchema.Columns.Add("JSONPath", typeof(string));
                dtSchema.Columns.Add("AllowDBNull", typeof(bool));
                dtSchema.Columns.Add("TableName", typeof(string));

                // Pre-query columns have no JSON path and are always reported as nullable.
                if (_preQuery != null)
                {
                    foreach (var column in _preQueryResultColumns)
                    {
                        dtSchema.Rows.Add(column.columnName, column.clrDataType, null, true, "DefaultTable");
                    }
                }
                else
                {
                    foreach (var r in this.ColumnSchemas)
                    {
                        dtSchema.Rows.Add(r.ColumnName, r.DataType, r.JSONPath, r.AllowNull, "DefaultTable");
                    }
                }

                return dtSchema;
            }
            else
            {
                throw new GcException(GcErrorCode.InvalidRestrictionValues).AddInfo("RestrictionValues", restrictionValues);
            }
        }

        /// <summary>
        /// Returns whatever the last legacy open inferred, or null if no open has run yet.
        /// </summary>
        protected override object LoadSchemaDefinitionsObject() => _columnScheme;

        protected override object LoadUserDefinitionSchema()
        {
            // User-defined schemas are filtered to the JSON kind; any other ColumnSchema entries
            // are dropped.
            return LoadColumnSchemas().OfType<JsonColumnSchema>();
        }

        protected override ColumnSchema GetColumnSchemaWithSpecificValue(JObject jObject)
        {
            // Adds the JSON-specific JSONPath property read from the schema object.
            return new JsonColumnSchema()
            {
                JSONPath = jObject.GetValue("JSONPath").Value<string>()
            };
        }

        protected override void ParseExtraPropertiesFromConnectionString()
        {
            string preQuery = ConnectionStringBuilder.GetItem("PREQUERY");

            if (!string.IsNullOrEmpty(preQuery))
            {
                // The pre-query must mention @source (case-sensitive), since that is the only
                // parameter bound to the JSON data.
                if (!preQuery.Contains("@source"))
                {
                    throw new GcException(GcErrorCode.JsonPreQueryIncomplete).AddInfo("PreQuery", preQuery);
                }

                // Unlike legacy mode, an empty JSONPATH is not defaulted here, so ReadFileJson
                // then binds the whole document as @source.
                _jsonPath = ConnectionStringBuilder.GetItem("JSONPATH");

                ParsePreQuery(preQuery);

                // Returns early, so the legacy default path and the logging below are skipped.
                return;
            }

            _jsonPath = ConnectionStringBuilder.GetItem("JSONPATH");

            if (string.IsNullOrEmpty(_jsonPath))
            {
                // An empty path selects the document root.
                _jsonPath = "$";
            }
            Logger?.Debug($"Using parser config: JSONPATH=[{_jsonPath}]");
        }

        protected override List<FileDataTable> OpenReadFileDataTable()
        {
            if (_preQuery == null)
            {
                return OpenReadFileDataTableLegacy();
            }

            return OpenReadFileDataTablePreQuery();
        }

        private List<FileDataTable> OpenReadFileDataTableLegacy()
        {
            var decoder = new JsonSchemaDiscovery(JTokens);
            // Infers columns from the tokens under SchemaInferPolicy and returns the sampled rows
            // in vals as name-to-value dictionaries.
            _columnScheme = decoder.GetColumnsSchema(SchemaInferPolicy, out var vals);

            List<object[]> rows = new List<object[]>();
            int columnCount = _columnScheme.Count();
            foreach (var row in vals)
            {
                object[] rowVal = new object[columnCount];
                int index = 0;
                // Values are placed in schema column order. A row lacking a column gets null at
                // that position, so every row has exactly columnCount cells.
                foreach (var col in _columnScheme)
                {
                    if (row.TryGetValue(col.ColumnName, out var val))
                    {
                        rowVal[index++] = val;
                    }
                    else
                    {
                        rowVal[index++] = null;
                    }
                }
                rows.Add(rowVal);
            }

            var fdt = new FileDataTable()
            {
                TableName = "DefaultTable",
                UseDBNullAsDefaultValue = true,
                Columns = _columnScheme.Select(c => (c.ColumnName, c.DataType)).ToArray(),
                ConverterFactory = new FileDataTable.ColumnConverterFactory().AddConverter<DateTime>((o) =>
                {
                    // DateTime values pass through unchanged. Strings are tried with the current
                    // culture first, then with the invariant culture, whose Parse throws if the
                    // text still does not parse.
                    if (typeof(DateTime) == o.GetType())
                    {
                        return o;
                    }
                    else
                    {
                        return DateTime.TryParse((string)o, out var ret)
                            ? ret
                            : DateTime.Parse((string)o, CultureInfo.InvariantCulture);
                    }
                })
            };
            fdt.AppendRowsWithoutTypeInference(rows);
            // Loading counts as finished when sampling was unlimited (policy 0 or less) or covered
            // every token. For example, policy 100 with 250 tokens leaves the table unfinished for
            // the command to complete.
            fdt.Finished = SchemaInferPolicy <= 0 || SchemaInferPolicy >= JTokens.Count();
            var log = fdt.Finished ? "fully" : "partially";
            Logger?.Debug($"Json file data {log} loaded. ColumnCount={fdt.Columns.Length}");

            return new List<FileDataTable>() { fdt };
        }

        private List<FileDataTable> OpenReadFileDataTablePreQuery()
        {
            var jsonRoot = ReadFileJson();
            var executor = new MemorySqlExecutor(null, false);
            var parameters = new Dictionary<string, object>()
            {
                { "@source", jsonRoot }
            };
            // Runs the parsed select in memory with @source bound to the loaded JSON. All rows are
            // materialized, so the table is finished at open.
            var result = executor.Execute(_preQuery, parameters);

            var fdt = new FileDataTable()
            {
                TableName = "DefaultTable",
                Columns = result.GetColumns(),
                Rows = result.GetRows().Cast<object[]>().ToList(),
                Finished = true,
                UseDBNullAsDefaultValue = true,
            };

            return new List<FileDataTable>() { fdt };
        }

        private JToken ReadFileJson()
        {
            try
            {
                // The file is read as UTF-8, with JSON comments and line info ignored.
                using (Stream stream = SourceLoader.Load(ConnectionString))
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                using (var jr = new JsonTextReader(sr))
                {
                    JsonLoadSettings settings = new JsonLoadSettings()
                    {
                        CommentHandling = CommentHandling.Ignore,
                        LineInfoHandling = LineInfoHandling.Ignore,
                    };
                    JToken jsonRoot = JToken.Load(jr, settings);

                    if (!string.IsNullOrEmpty(_jsonPath))
                    {
                        try
                        {
                            // With errorWhenNoMatch false, a path that matches nothing gives an
                            // empty array rather than an error. Any matches are gathered into one
                            // JArray.
                            var tokens = jsonRoot.SelectTokens(_jsonPath, false);
                            JArray jArray = new JArray();
                            foreach (var token in tokens)
                            {
                                jArray.Add(token);
                            }
                            return jArray;
                        }
                        catch (JsonException ex)
                        {
                            throw new GcException(GcErrorCode.InvalidJsonPath, ex).AddInfo("JsonPath", _jsonPath);
                        }
                    }
                    else
                    {
                        return jsonRoot;
                    }
                }
            }
            catch (GcException)
            {
                // A GcException from the path check is rethrown unchanged so it is not rewrapped.
                // Every other failure, such as an unreadable or malformed file, becomes
                // InvalidJsonText.
                throw;
            }
            catch (Exception ex)
            {
                throw new GcException(GcErrorCode.InvalidJsonText, ex);
            }
        }

        private void ParsePreQuery(string preQuery)
        {
            try
            {
                var sqlParser = new GcSqlParser(null);
                // A parse failure, or a statement that is not a select and so fails the cast,
                // surfaces as JsonPreQueryNotSupported.
                _preQuery = (GrapeCity.Enterprise.Data.DataSource.Common.Statement.SelectStatement)sqlParser.Parse(preQuery);
            }
            catch (Exception ex)
            {
                throw new GcException(GcErrorCode.JsonPreQueryNotSupported, ex);
            }

            var executor = new MemorySqlExecutor(null, false);
            var parameters = new Dictionary<string, object>()
            {
                { "@source", "{}" }
            };
            // Dry run with @source bound to the string "{}", so the result column names and types
            // are known before any file is read.
            _preQueryResultColumns = executor.Execute(_preQuery, parameters).GetColumns();
        }

        private void ThrowExceptionIfInPreQuery()
        {
            // Guards members that only apply in legacy mode.
            if (_preQuery != null)
            {
                throw new GcException(GcErrorCode.NotSupportedOperation);
            }
        }
    }
}
