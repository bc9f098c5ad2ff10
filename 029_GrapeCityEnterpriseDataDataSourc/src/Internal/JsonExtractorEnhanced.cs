/*
 * Flattens JSON into table rows, driven by a tree of schema segments. Leaf segments become
 * columns. An array segment contributes its children's columns in its own place and multiplies
 * rows, one per token its path selects under the current row. Columns are computed eagerly, but
 * rows are produced lazily, so the JSON is walked only when Rows is enumerated. The schema is
 * validated on construction, which guarantees at most one array child per level, an assumption the
 * row logic relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    /// <summary>
    /// Json decode engine using schema tree and JsonPath
    /// </summary>
    internal class JsonExtractorEnhanced
    {
        private readonly JToken _jRoot;
        private readonly SchemaTreeSegment _schemaRoot;

        private JsonExtractorEnhanced(JToken jRoot, SchemaTreeSegment schemaRoot)
        {
            schemaRoot.Validate();
            _jRoot = jRoot;
            _schemaRoot = schemaRoot;
        }

        public static ExtractionResult Extract(JToken jRoot, SchemaTreeSegment schemaRoot)
        {
            var extractor = new JsonExtractorEnhanced(jRoot, schemaRoot);
            return extractor.ExtractImpl();
        }

        public static IReadOnlyList<ExtractionResultColumn> ExtractColumns(SchemaTreeSegment schemaRoot)
        {
            // No JSON is needed for columns, so the root is null and this instance must not be
            // used to parse rows.
            var extractor = new JsonExtractorEnhanced(null, schemaRoot);
            return extractor.ParseColumns().ToList();
        }

        private ExtractionResult ExtractImpl()
        {
            // Index is the zero-based position in the flattened column list, which matches the
            // cell order of every row.
            IReadOnlyList<ExtractionResultColumn> columns = ParseColumns().Select((c, i) =>
            {
                c.Index = i;
                return c;
            }).ToList();

            IEnumerable<object[]> rows = ParseRows();

            return new ExtractionResult()
            {
                Columns = columns,
                Rows = rows
            };
        }

        #region Column
        private IEnumerable<ExtractionResultColumn> ParseColumns()
        {
            foreach (SchemaTreeSegment schemaTree in _schemaRoot.Columns)
            {
                foreach (var extractionColumn in ParseColumn(schemaTree))
                {
                    yield return extractionColumn;
                }
            }
        }

        internal static IEnumerable<ExtractionResultColumn> ParseColumn(SchemaTreeSegment schemaSegment)
        {
            // Array segments yield no column of their own; their children are flattened
            // depth-first. For example, id, items[sku, qty], note gives id, sku, qty, note.
            if (schemaSegment.Type != SchemaSegmentSourceType.Array)
            {
                yield return new ExtractionResultColumn()
                {
                    ColumnName = schemaSegment.Name,
                    DataTypeString = schemaSegment.Type.ToString(),
                    DataType = schemaSegment.ClrDataType
                };
            }
            else
            {
                foreach (SchemaTreeSegment child in schemaSegment.Columns)
                {
                    foreach (var extractionColumn in ParseColumn(child))
                    {
                        yield return extractionColumn;
                    }
                }
            }
        }
        #endregion Column

        #region Row
        private IEnumerable<object[]> ParseRows()
        {
            // Each token matched by the root path is a source row that may expand into several
            // output rows.
            IEnumerable<JToken> rowTokens = _jRoot.SelectTokens(_schemaRoot.Path);
            int arrayColumnIndex = GetChildArrayColumnIndex(_schemaRoot);
            foreach (JToken rowToken in rowTokens)
            {
                foreach (IEnumerable<object> rowVals in ParseRowsImpl(rowToken, _schemaRoot.Columns, arrayColumnIndex))
                {
                    // ToArray materializes the lazy concatenation into a fresh array for each row.
                    yield return rowVals.ToArray();
                }
            }
        }

        private static int GetChildArrayColumnIndex(SchemaTreeSegment schema)
        {
            // Returns the index of the first array-type child, or -1 when there is none;
            // validation allows at most one.
            var arrayColumnIndex = schema.Columns
                .Select((c, i) => new { c, i })
                .Where(t => t.c.Type == SchemaSegmentSourceType.Array)
                .FirstOrDefault()?.i ?? -1;

            return arrayColumnIndex;
        }

        private IEnumerable<IEnumerable<object>> ParseRowsImpl(JToken row, SchemaTreeSegment[] columns, int arrayColumnIndex)
        {
            if (arrayColumnIndex == -1)
            {
                // Without an array column, the token gives exactly one row.
                yield return columns.Select(c => JTokenToValue(row, c));
            }
            else
            {
                // Cells before and after the array column are read once from the parent token and
                // repeated around every inner row.
                object[] forward = new object[arrayColumnIndex];
                object[] behind = new object[columns.Length - arrayColumnIndex - 1];

                for (int i = 0; i < arrayColumnIndex; i++)
                {
                    forward[i] = JTokenToValue(row, columns[i]);
                }
                for (int i = arrayColumnIndex + 1; i < columns.Length; i++)
                {
                    behind[i - arrayColumnIndex - 1] = JTokenToValue(row, columns[i]);
                }

                IEnumerable<JToken> rowTokens = row.SelectTokens(columns[arrayColumnIndex].Path);
                int innerArrayColumnIndex = GetChildArrayColumnIndex(columns[arrayColumnIndex]);
                SchemaTreeSegment[] innerColumns = columns[arrayColumnIndex].Columns;

                foreach (JToken rowToken in rowTokens)
                {
                    foreach (var innerRow in ParseRowsImpl(rowToken, innerColumns, innerArrayColumnIndex))
                    {
                        // Example: {id:1, items:[{sku:'a'},{sku:'b'}], note:'x'} with columns id,
                        // items[sku], note yields [1,'a','x'] and [1,'b','x']. If the array path
                        // matches nothing, the parent token yields no rows.
                        yield return forward.Concat(innerRow).Concat(behind);
                    }
                }
            }
        }

        private static object JTokenToValue(JToken rowToken, SchemaTreeSegment columnSchema)
        {
            // The column path is evaluated against the row token. A missing cell becomes DBNull;
            // otherwise Json.NET converts the cell to the segment's CLR type.
            JToken cell = rowToken.SelectToken(columnSchema.Path);
            if (cell != null)
            {
                return cell.ToObject(columnSchema.ClrDataType);
            }
            else
            {
                return DBNull.Value;
            }
        }
        #endregion Row
    }
}
