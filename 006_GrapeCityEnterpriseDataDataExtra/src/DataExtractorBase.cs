/*
 * Defines a shared base for extractors that copy imported tables into a local storage schema named
 * after a data source id and version. It also defines the plain holders that describe those
 * tables, their columns and their rows. Subclasses supply the storage-specific byte limit for
 * identifiers and the SQL and data-moving operations. The base builds schema names and produces
 * column names that fit the byte limit and do not clash with names already taken. SchemaDefinition
 * holds tables, and each table holds column definitions and rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DataExtraction.Abstraction
{
    public abstract class DataExtractorBase : IDataExtractor
    {
        public static readonly int MaxInsertionRows = 2000;

        /// <summary>
        /// Upper bound, in UTF-8 bytes, for a generated column name; GetUniqueColumnName trims
        /// names to fit it.
        /// </summary>
        protected abstract int GetMaxByteCount();

        public DataExtractorBase(ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
            // The null-conditional call leaves Logger null when no factory is passed, and the
            // logger's category is the concrete subclass type.
            Logger = loggerFactory?.CreateLogger(GetType());
        }

        protected ILogger Logger { get; }
        protected ILoggerFactory LoggerFactory { get; }

        public static string GetLocalStorageSchemaName(string fileDataSourceId, int version)
        {
            // For example, id "abc" and version 3 give "ExtractedabcV3".
            return $"Extracted{fileDataSourceId}V{version}";
        }

        public static string GetActualLocalStorageSchemaName(string innerConnectionString)
        {
            // The literal "test-schema" is returned as is, before any splitting.
            if (innerConnectionString == "test-schema")
            {
                return innerConnectionString;
            }

            var strs = innerConnectionString.Split('V', StringSplitOptions.None);
            string strReturn = string.Empty;
            if (!(strs.Length < 3))
            {
                throw new InvalidOperationException("TablePrefix is invalid");
            }
            if (strs.Length == 1)
            {
                strReturn = $"Extracted{strs[0].ToString()}";
            }
            else
            {
                strReturn = $"Extracted{strs[0].ToString()}V{strs[1].ToString()}";
            }
            return strReturn;
        }

        /// <summary>
        /// The caller passes the names already used; the result is not added to the set, so the
        /// caller must add it to keep later calls unique.
        /// </summary>
        protected virtual string GetUniqueColumnName(HashSet<string> columnNameHashSet, string fieldName)
        {
            var maxCount = GetMaxByteCount();

            // Trims one character at a time from the end, because the limit is in bytes and
            // multi-byte characters make the character count unreliable.
            if (Encoding.UTF8.GetByteCount(fieldName) > maxCount)
            {
                var tempStr = fieldName;
                while (Encoding.UTF8.GetByteCount(tempStr) > maxCount)
                {
                    tempStr = tempStr.Remove(tempStr.Length - 1);
                }
                fieldName = tempStr;
            }

            // On a clash, appends 1, 2, 3 and so on until a free name is found.
            if (columnNameHashSet.Contains(fieldName))
            {
                int i = 1;
                while (true)
                {
                    string newFieldName = $"{fieldName}{i}";
                    if (Encoding.UTF8.GetByteCount(newFieldName) > maxCount)
                    {
                        // The base is trimmed until base plus suffix fits, and the trimmed base is
                        // kept for later suffixes. For example, with a limit of 6 and "Amount"
                        // already taken, "Amount1" is 7 bytes, so the base becomes "Amoun" and the
                        // result is "Amoun1".
                        while (Encoding.UTF8.GetByteCount(fieldName + i) > maxCount)
                        {
                            fieldName = fieldName.Remove(fieldName.Length - 1);
                        }
                        newFieldName = fieldName + i;
                    }

                    if (!columnNameHashSet.Contains(newFieldName))
                    {
                        fieldName = newFieldName;
                        break;
                    }

                    ++i;
                }
            }

            return fieldName;

        }

        public abstract void ExtractData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data);

        protected abstract string BuildCreateTableSql(string shemaName, string tableName, DbDataReader dataReader);

        public abstract bool DropExtractedData(string connectionString, string datasourceId);

        public abstract void RenameExtractedData(string connectionString, string sourceDatasourceId, int sourceVersion, string targetDatasourceId, int targetVersion);

        public abstract void AppendData(string connectionString, string datasourceId, int version, IEnumerable<IImportingTable> data);

        public abstract IEnumerable<(string table, IEnumerable<object[]> data)> RetrieveDataPack(string connectionString, string datasourceId, int version, SchemaDefinition schemaDefinition);
    }

    public class RowData
    {
        public List<object> Data;
        public RowData()
        {
            Data = new List<object>();
        }
    }

    public class ColumnSchemaDefinition
    {
        /// <summary>
        ///     表示新表的列名
        /// </summary>
        public string NewColumnName;

        /// <summary>
        ///     表示原始列的列名
        /// </summary>
        public string OriginColumnName;
        public string DataType;
        public bool AllowDBNull;
        public Type ExtensionType;

        /// <summary>
        /// Maps the schema's text type name to a CLR type, paired with the new column name rather
        /// than the original one.
        /// </summary>
        public (string newColumnName, Type convertedType) GetDataType()
        {
            Type newColumnType = null;
            // ToUpper makes the match case-insensitive, so "Number" and "number" both give double;
            // any other name throws NotSupportedException.
            switch (DataType.ToUpper())
            {
                case "NUMBER": { newColumnType = typeof(double); break; }
                case "STRING":
                case "TEXT": { newColumnType = typeof(string); break; }
                case "DATETIME":
                case "DATE":
                case "TIME": { newColumnType = typeof(DateTime); break; }
                case "BOOL":
                case "BOOLEAN": { newColumnType = typeof(bool); break; }
                default: throw new NotSupportedException("Unsupported column data type " + DataType + " in schema definition.");
            }


            return (NewColumnName, newColumnType);
        }
    }

    public class TableShemaDefination
    {
        /// <summary>
        ///     表示原始表的表名
        /// </summary>
        public string OriginTableName;

        /// <summary>
        ///     表示提取后留空的表的表名
        /// </summary>
        public string NewTableName;

        public List<ColumnSchemaDefinition> Columns;
        /// <summary>
        /// Each RowData holds one row's values as an untyped list.
        /// </summary>
        public List<RowData> Rows;

        public TableShemaDefination()
        {
            Columns = new List<ColumnSchemaDefinition>();
            Rows = new List<RowData>();
        }
    }

    public class SchemaDefinition
    {
        public List<TableShemaDefination> Tables;

        public SchemaDefinition()
        {
            Tables = new List<TableShemaDefination>();
        }
    }
}
