/*
 * Exposes an Excel workbook as a file-based ADO.NET connection whose tables are held in
 * FileDataCache. When opened without a schema, the whole file is read through SourceLoader and
 * GcExcelHelper. When the connection string carries a SchemaDefinition JSON, opening only builds
 * empty, unfinished placeholder tables from that schema. GetFileDataTablesWithSchema later reads
 * the workbook and checks each sheet and header against the schema. It then converts every cell,
 * and on any mismatch it resets the cache to the placeholders and throws. Setting ConnectionString
 * parses the schema and returns the connection to Closed, and commands and schema queries require
 * the Open state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.DataType;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Data.DataSource.Excel.Internal
{
    /// <summary>
    /// Holds the loaded workbook, the optional user schema and the parser options that the loading
    /// paths share.
    /// </summary>
    public class ExcelConnectionImpl : FileDataSourceConnection<ExcelConnectionImpl>
    {
        /// <summary>
        /// Set by whichever loading path ran last; cleared whenever the connection string changes.
        /// </summary>
        internal GrapeCity.Documents.Excel.Workbook Workbook{ get;private set;}

        /// <summary>
        /// When non-null, tables, columns and types come from this schema instead of from the
        /// file's contents.
        /// </summary>
        internal GrapeCity.Data.DataSource.Common.DataType.UserSchema UserSchema{ get;private set;}
        /// <summary>
        /// Filled from connection-string items in ParseExtraPropertiesFromConnectionString and read
        /// by every loading path.
        /// </summary>
        internal GcExcelHelper.ExcelOptionModel ExcelOptionModel { get; private set; } =
            new GcExcelHelper.ExcelOptionModel();

        private object _syncRoot = new object();

        /// <summary>
        /// Copies the connection's schema inference policy into the option model so GcExcelHelper
        /// sees it.
        /// </summary>
        public ExcelConnectionImpl()
        {
            this.ExcelOptionModel.SchemaInferPolicy = this.SchemaInferPolicy;
        }

        public ExcelConnectionImpl(string connectionString) : base(connectionString)
        {
            this.ExcelOptionModel.SchemaInferPolicy = this.SchemaInferPolicy;
        }

        /// <summary>
        /// Produces the initial table cache at open time; with a user schema no file is read here.
        /// </summary>
        protected override List<FileDataTable> OpenReadFileDataTable()
        {
            if (UserSchema != null)
            {
                return CreateEmptyFileCache();
            }

            List<FileDataTable> FileDataTable_res = new List<FileDataTable>();
            // The stream is disposed after parsing, but the parsed Workbook stays in the property.
            using (var stream = SourceLoader.Load(ConnectionString))
            {
                Workbook = GcExcelHelper.LoadExcelData(stream, ExcelOptionModel.Password);
                FileDataTable_res = GcExcelHelper.LoadExcelFileDataTables(
                    Workbook,
                    ExcelOptionModel
                );
            }

            // A workbook that yields no tables fails the open instead of returning an empty
            // connection.
            if (!FileDataTable_res.Any())
            {
                throw new GcException(GcErrorCode.ValidTableNotFound);
            }

            // Any table whose Finished flag is false makes the log report a partial load.
            var result = FileDataTable_res.Any(t => t.Finished == false) ? "partially" : "fully";
            Logger?.Debug($"Excel file data {result} loaded. SheetCount={FileDataTable_res.Count}.");

            return FileDataTable_res;
        }

        /// <summary>
        /// Builds one row-less table per schema table, named and typed from the schema's new names
        /// and CLR types. Finished is false, so GetFileDataTablesWithSchema knows the rows still
        /// have to be read. The ThrowError paths and the cast error path also call this to reset
        /// the cache, so the next call reloads from the file.
        /// </summary>
        private List<FileDataTable> CreateEmptyFileCache()
        {
            var FileDataTable_res = new List<FileDataTable>();
            foreach (var table in UserSchema.Tables)
            {
                var dataTable = new FileDataTable
                {
                    TableName = table.NewTableName,
                    Columns = table.Columns
                        .Select(c => (c.NewColumnName, UserSchema.GetClrType(c.DataType))).ToArray(),
                    Rows = new List<object[]>(),
                    UseDBNullAsDefaultValue = ExcelOptionModel.AllowDBNull,
                    Finished = false,
                    ConverterFactory = null,
                };
                FileDataTable_res.Add(dataTable);
            }

            return FileDataTable_res;
        }

        public override string ConnectionString
        {
            get => base.ConnectionString;
            set
            {
                // UserSchema and Workbook are cleared first, so a new string without
                // SchemaDefinition goes back to whole-file loading.
                base.ConnectionString = value;
                this.UserSchema = null;
                this.Workbook = null;
                try
                {
                    // Deserialize from original string.
                    var s = new GCConnectionStringBuilder(value);
                    // A missing item or an empty value leaves UserSchema null; parse or JSON
                    // errors are swallowed with the same result.
                    var schemaDefinition = s.GetItem("SchemaDefinition");
                    if (!string.IsNullOrEmpty(schemaDefinition))
                    {
                        this.UserSchema = JsonConvert.DeserializeObject<UserSchema>(schemaDefinition);

                        // disable cache
                        CacheSettings.Enabled = false;
                        // We must notice that we should load the whole excel file
                        // and then modify DataTable metadata if we want to load from cache file at the first time.
                        // So I think we must never read data from local cache file and an option around here is better.
                    }
                }
                catch
                {
                    // we know it is a invalid schema property.
                }

                // User may still call Open method after set connection string which contains schema definition.
                this._state = ConnectionState.Closed;
            }
        }

        /// <summary>
        /// Commands can only be created while the state is Open.
        /// </summary>
        protected override DbCommand CreateDbCommand()
        {
            if (ConnectionState.Open != _state)
                throw new GcException(GcErrorCode.CommandRequireOpenConnection);

            return new ExcelCommandImpl(this);
        }

        /// <summary>
        /// Missing items fall back to false, false and true. bool.Parse throws on any text other
        /// than true or false, ignoring case.
        /// </summary>
        protected override void ParseExtraPropertiesFromConnectionString()
        {
            ExcelOptionModel.AllowHiddenSheets = bool.Parse(ConnectionStringBuilder.GetItem("AllowHiddenSheets") ?? "false");
            ExcelOptionModel.AllowDBNull = bool.Parse(ConnectionStringBuilder.GetItem("AllowDBNull") ?? "false");
            ExcelOptionModel.AutoColumnName = bool.Parse(ConnectionStringBuilder.GetItem("AutoColumnName") ?? "true");
            ExcelOptionModel.Password = ConnectionStringBuilder.GetItem("FilePassword");
            Logger?.Debug($"Using parser config: {nameof(ExcelOptionModel.AllowHiddenSheets)}=[{ExcelOptionModel.AllowHiddenSheets}] " +
                         $"{nameof(ExcelOptionModel.AllowDBNull)}=[{ExcelOptionModel.AllowDBNull}] " +
                         $"{nameof(ExcelOptionModel.AutoColumnName)}=[{ExcelOptionModel.AutoColumnName}]");
        }

        /// <summary>
        /// Returns one TableName row per table. A null or empty restriction array returns all
        /// tables; otherwise names match case-insensitively. With a user schema the names come from
        /// the schema, so they are known before any rows are read.
        /// </summary>
        protected override DataTable GetTablesSchema(string[] restrictionValues)
        {
            if (ConnectionState.Open != _state)
                throw new GcException(GcErrorCode.SchemaRequireOpenConnection);

            var result = new DataTable("Tables");
            result.Columns.Add("TableName");
            if (UserSchema != null)
            {
                foreach (var t in UserSchema.Tables.Where(f =>
                                restrictionValues == null || restrictionValues.Length == 0 ||
                                restrictionValues.Contains(f.NewTableName, StringComparer.InvariantCultureIgnoreCase)))
                {
                    result.Rows.Add(t.NewTableName);
                }
            }
            else
            {
                foreach (var t in FileDataCache.Where(f =>
                                restrictionValues == null || restrictionValues.Length == 0 ||
                                restrictionValues.Contains(f.TableName, StringComparer.InvariantCultureIgnoreCase)))
                {
                    result.Rows.Add(t.TableName);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns one row per column. FieldType is the CLR type's ToString text, and AllowDBNull
        /// repeats the connection-wide option for every column.
        /// </summary>
        protected override DataTable GetColumnsSchema(string[] restrictionValues)
        {
            if (ConnectionState.Open != _state)
                throw new GcException(GcErrorCode.SchemaRequireOpenConnection);

            var dt = new DataTable("Columns");
            dt.Columns.Add("ColumnName", typeof(string));
            dt.Columns.Add("DataType", typeof(Type));
            dt.Columns.Add("FieldType", typeof(string));
            dt.Columns.Add("AllowDBNull", typeof(bool));
            dt.Columns.Add("TableName", typeof(string));

            if (UserSchema != null)
            {
                foreach (var t in UserSchema.Tables.Where(f =>
                             restrictionValues == null || restrictionValues.Length == 0 ||
                             restrictionValues.Contains(f.NewTableName, StringComparer.InvariantCultureIgnoreCase)))
                {
                    foreach (var c in t.Columns)
                    {
                        var clrType = UserSchema.GetClrType(c.DataType);
                        dt.Rows.Add(c.NewColumnName, clrType, clrType.ToString(), ExcelOptionModel.AllowDBNull, t.NewTableName);
                    }
                }
            }
            else
            {
                foreach (var ds in FileDataCache.Where(f =>
                             restrictionValues == null || restrictionValues.Length == 0 ||
                             restrictionValues.Contains(f.TableName, StringComparer.InvariantCultureIgnoreCase)))
                {
                    foreach (var c in ds.Columns)
                    {
                        dt.Rows.Add(c.Item1, c.Item2, c.Item2.ToString(), ExcelOptionModel.AllowDBNull,
                            ds.TableName);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// ensure that excel file cache has been loaded.
        /// </summary>
        internal List<FileDataTable> GetFileDataTablesWithSchema()
        {
            // All returns true for an empty list, and a cache already filled by a successful
            // earlier call is returned without reading the file again.
            if (FileDataCache.All(t => t.Finished))
            {
                return FileDataCache;
            }

            // Resets the cache to the empty placeholders before throwing, so a later call retries
            // from the file.
            void ThrowError(GcErrorCode code)
            {
                FileDataCache = CreateEmptyFileCache();
                throw new GcException(code);
            }

            using (var stream = SourceLoader.Load(ConnectionString))
            {
                Workbook = GcExcelHelper.LoadExcelData(stream, ExcelOptionModel.Password);
            }

            var invalidColumnInfos = new List<InvalidColumnInfo>();
            // Each schema table is matched to its placeholder in the cache by new name; the sheet
            // is located by its origin name.
            foreach (var userSchemaTable in UserSchema.Tables)
            {
                var dataTable = FileDataCache.First(t => t.TableName == userSchemaTable.NewTableName);

                // Hidden sheets count only when AllowHiddenSheets is set; sheet names are trimmed
                // and compared case-insensitively, and the first match wins.
                var worksheet = Workbook.Worksheets
                    .Where(sh => sh.Visible == GrapeCity.Documents.Excel.Visibility.Visible ||
                                 ExcelOptionModel.AllowHiddenSheets)
                    .Where(sh =>
                        userSchemaTable.OriginTableName.Equals(sh.Name.Trim(),
                            StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
                if (worksheet == null)
                {
                    ThrowError(GcErrorCode.ExcelValidSheetNotFound);
                }

                var usedRange = worksheet.UsedRange;

                if (usedRange == null)
                    ThrowError(GcErrorCode.ExcelUsedRangeNotFound);

                // The used range must have exactly as many columns as the schema table lists.
                if (usedRange.ColumnCount != userSchemaTable.Columns.Length)
                    ThrowError(GcErrorCode.ExcelColumnNumberInvalid);

                var fixedColumnNames = new string[usedRange.ColumnCount];

                // With AutoColumnName the first used row is the header. Null header cells get
                // numbered names, while an empty string cell stays empty. For example, headers
                // "Id", null, "Name", null give Id, Column1, Name, Column2, because i counts only
                // the fallbacks. Line breaks are then removed from the text.
                if (ExcelOptionModel.AutoColumnName)
                {
                    var i = 1;
                    for (var index = 0; index < usedRange.ColumnCount; index++)
                    {
                        fixedColumnNames[index] =
                            usedRange[0, index].Value?.ToString().Trim() ?? $"Column{i++}";
                        fixedColumnNames[index] = fixedColumnNames[index].Replace("\n", "").Replace("\r", "");
                    }
                }
                else
                {
                    // Without a header row, names come from GcExcelHelper for the absolute sheet
                    // column index, so they depend on where the used range starts.
                    for (var index = 0; index < usedRange.ColumnCount; index++)
                        fixedColumnNames[index] = GcExcelHelper.GetColumnName(usedRange.Column + index);
                }

                // Headers are compared with schema origin names by position and
                // case-insensitively, so reordered columns fail even if every name is present.
                if (userSchemaTable.Columns.Where((c, i) =>
                        !fixedColumnNames[i].Equals(c.OriginColumnName, StringComparison.OrdinalIgnoreCase))
                    .Any())
                {
                    ThrowError(GcErrorCode.ExcelColumnNameInvalid);
                }

                // Skips the header row when it exists. For example, a used range of 5 rows with
                // AutoColumnName gives rc = 4 data rows, read from r = 1.
                var autoColumnFix = ExcelOptionModel.AutoColumnName ? 1 : 0;

                var rc = usedRange.RowCount - autoColumnFix;

                if (rc > 0)
                {
                    // Builds one converter per column, chosen in order: schema logical type Date,
                    // CLR DateTime, CLR string, otherwise Convert.ChangeType to the column's CLR
                    // type.
                    Func<object, object>[] converters = dataTable.Columns
                        .Select(col =>
                        {
                            // The logical type is looked up again through the schema by the
                            // table's and column's new names, because the cached columns carry
                            // only the CLR type.
                            var tableSchema = UserSchema?.Tables.FirstOrDefault(t => t.NewTableName == dataTable.TableName);
                            var columnDataType = tableSchema?.Columns.FirstOrDefault(c => c.NewColumnName == col.Item1)?.DataType;
                            Func<object, object> callback = cellValue =>
                            {
                                // Null and DBNull become null; any conversion exception propagates
                                // to the row loop, which marks the column as broken.
                                return cellValue == null || cellValue == DBNull.Value
                                    ? null
                                    : Convert.ChangeType(cellValue, col.Item2);
                            };
                            // The Date logical type drops the time part of each value. Strings are
                            // parsed with the current culture, and other values are first
                            // converted to the column type and then cast to DateTime.
                            if (nameof(GrapeCity.Data.DataSource.Common.DataType.UserSchema.LogicalDataType.Date) == columnDataType)
                            {
                                return cellValue =>
                                {
                                    if (cellValue == null || DBNull.Value == cellValue)
                                    {
                                        return null;
                                    }

                                    switch (cellValue)
                                    {
                                        case System.DateTime dateTime:
                                            return dateTime.Date;
                                        case string fmtA:
                                            return System.DateTime.Parse(fmtA, System.Globalization.DateTimeFormatInfo.CurrentInfo).Date;
                                        default:
                                            return ((System.DateTime)callback.Invoke(cellValue)).Date;
                                    }
                                };
                            }

                            if (col.Item2 == typeof(DateTime))
                            {
                                return cellValue =>
                                {
                                    if (cellValue == null || DBNull.Value == cellValue)
                                    {
                                        return null;
                                    }

                                    switch (cellValue)
                                    {
                                        case System.DateTime dateTime:
                                            return dateTime;
                                        case string fmtA:
                                            return System.DateTime.Parse(fmtA, System.Globalization.DateTimeFormatInfo.CurrentInfo);
                                        default:
                                            return callback.Invoke(cellValue);
                                    }
                                };
                            }
                            // Only null maps to null here; every other value, including non-text
                            // cells, becomes its ToString text.
                            if(col.Item2 == typeof(string))
                            {
                                return cellValue =>
                                {
                                    if (cellValue == null)
                                    {
                                        return null;
                                    }
                                    return cellValue.ToString();
                                };
                            }

                            return callback;
                        }
                        ).ToArray();

                    // Any rows left over from an earlier attempt are discarded.
                    dataTable.Rows = new List<object[]>(rc);

                    int r = 0, j = 0;
                    // Tracks per-column failure state across the conversion pass and the later
                    // scan.
                    var columnExt = Enumerable.Range(0, usedRange.ColumnCount)
                        .Select((c, i) => new ColumnExt
                            {
                                RelatvieColumnIndex = i,
                                InvalidColumnInfo = null,
                                IsBroken = false
                            }
                        ).ToArray();

                    // Converts row by row. A failing cell marks its column broken, but the
                    // remaining cells of that row are still tried. The row is then dropped and the
                    // loop stops, leaving r at the failing row.
                    void ConvertRows()
                    {
                        var reachEnd = false;
                        for (r = autoColumnFix; r < usedRange.RowCount; r++)
                        {
                            var row = new object[usedRange.ColumnCount];

                            for (j = 0; j < usedRange.ColumnCount; j++)
                            {
                                try
                                {
                                    row[j] = converters[j].Invoke(usedRange[r, j].Value);
                                }
                                catch (Exception)
                                {
                                    columnExt[j].InvalidColumnInfo = new InvalidColumnInfo
                                    {
                                        SheetName = worksheet.Name,
                                        ColumnName = userSchemaTable.Columns[j].NewColumnName,
                                        OriginType = dataTable.Columns[j].Item2.Name,
                                        TargetType = userSchemaTable.Columns[j].DataType,
                                    };
                                    columnExt[j].IsBroken = true;
                                    reachEnd = true;
                                }
                            }

                            if (reachEnd)
                                break;

                            dataTable.Rows.Add(row);
                        }
                    }

                    ConvertRows();

                    // Keep checking the remaining rows to find every column that cannot be converted.
                    var brokenCount = columnExt.Count(c => c.IsBroken);
                    if (brokenCount > 0)
                    {
                        for (; r < usedRange.RowCount; r++)
                        {
                            if (brokenCount == columnExt.Length)
                                break;

                            for (j = 0; j < usedRange.ColumnCount; j++)
                            {
                                if (columnExt[j].IsBroken)
                                    continue;

                                try
                                {
                                    converters[j].Invoke(usedRange[r, j].Value);
                                }
                                catch (Exception)
                                {
                                    Logger?.Debug($"Column <{userSchemaTable.Columns[j].NewColumnName}> of sheet <{worksheet.Name}> " +
                                                  $"cannot convert to <{userSchemaTable.Columns[j].DataType}> type.");
                                    columnExt[j].InvalidColumnInfo = new InvalidColumnInfo
                                    {
                                        SheetName = worksheet.Name,
                                        ColumnName = userSchemaTable.Columns[j].NewColumnName,
                                        OriginType = dataTable.Columns[j].Item2.Name,
                                        TargetType = userSchemaTable.Columns[j].DataType,
                                    };
                                    columnExt[j].IsBroken = true;
                                    brokenCount++;
                                }
                            }
                        }
                    }

                    /*
                     * If there is a cast error, clear all data which has been created before and collect the broken columns.
                     */
                    if (brokenCount > 0)
                    {
                        // A table with any broken column ends up with zero rows; the cache is reset
                        // before the cast error is thrown, so the next call reloads from the file.
                        dataTable.Rows.Clear();
                        // Adds this table's broken columns to the list shared by all sheets, so
                        // one exception can report every table's failures.
                        var key = columnExt.Where(c => c.IsBroken).Select(c=>c.InvalidColumnInfo).ToList();
                        invalidColumnInfos.AddRange(key);
                    }
                }

                // Finished is set even when rc is zero or conversion failed; the ThrowError paths
                // and the cast error below replace the cache with unfinished empty tables.
                dataTable.Finished = true;
            }

            // Produces one GcError per broken column, carrying sheet, column and target type. The
            // cache is reset before throwing, so the Finished flags set above are lost.
            if (invalidColumnInfos.Count > 0)
            {
                var errorList = invalidColumnInfos.Select(c =>
                    new GcError(GcErrorCode.ExcelColumnCastInvalid.ToString())
                        .AddInfo("sheetName",c.SheetName)
                        .AddInfo("columnName",c.ColumnName)
                        .AddInfo("targetType",c.TargetType)).ToList();
                FileDataCache = CreateEmptyFileCache();
                throw new GcException(GcErrorCode.ExcelColumnCastInvalid, errorList);
            }
            return FileDataCache;
        }
        #region Private

        /// <summary>
        /// Per-column state for one table: whether the column is broken and the details recorded at
        /// its first failure.
        /// </summary>
        class ColumnExt
        {
            public int RelatvieColumnIndex;
            public InvalidColumnInfo InvalidColumnInfo;
            public bool IsBroken;
        }

        /// <summary>
        /// Error details for one column; OriginType is the CLR type name of the cached column, and
        /// TargetType is the schema's type text.
        /// </summary>
        class InvalidColumnInfo
        {
            public string SheetName { get; set; }
            public string ColumnName { get; set; }
            public string OriginType { get; set; }
            public string TargetType { get; set; }
        }
        #endregion
    }
}
