/*
 * Turns the first parsed CSV row into column schemas. Each position is named F1, F2, … or takes
 * its header text as the name. Each schema keeps the position of its source cell in Index, so the
 * connection can filter rows down to the columns that were kept.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Csv.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Csv
{
    internal class CsvAnalyser
    {
        private bool _autoGenerateColumnName;

        public CsvAnalyser(bool autoColumnName)
        {
            _autoGenerateColumnName = autoColumnName;
        }

        protected int StartDataRowIndex
        {
            get { return _autoGenerateColumnName == true ? 0 : 1; }
        }

        public IEnumerable<CsvColumnSchema> ReadColumnSchema(IEnumerable<string> csvDocumentHeader)
        {
            // Keys compare case-insensitively, so headers "Name" and "name" count as duplicates
            // and only the first gets a schema.
            var columnSchemas = new Dictionary<string, CsvColumnSchema>(System.StringComparer.InvariantCultureIgnoreCase);
            var index = 0;
            foreach (var column in csvDocumentHeader)
            {
                var autoColunmName = string.Format("F{0}", index + 1);
                if (_autoGenerateColumnName == true)
                {
                    columnSchemas.Add(autoColunmName, new CsvColumnSchema
                    {
                        ColumnName = autoColunmName,
                        AllowNull = true,
                        Index = index
                    });
                }
                else
                {
                    var columnName = column ?? "";
                    // Empty or repeated headers get no schema, but index still advances so later
                    // columns keep their true source position; for header a,,b the schemas are a
                    // with Index 0 and b with Index 2.
                    if (columnSchemas.ContainsKey(columnName) || string.IsNullOrEmpty(columnName))
                    {
                        index++;
                        continue;
                    }
                    //有回车、换行的存在导致列名称识别错误，对列名做处理：首先去除前后的空格，
                    //再去除末尾的\r、\n，最后去除中间的\r、\n
                    columnSchemas.Add(columnName, new CsvColumnSchema
                    {
                        ColumnName = columnName.Trim().TrimEnd('\r').TrimEnd('\n').Replace("\n", "").Replace("\r", ""),
                        AllowNull = true,
                        Index = index
                    });
                }
                index++;
            }
            return columnSchemas.Values.ToArray();
        }



    }
}
