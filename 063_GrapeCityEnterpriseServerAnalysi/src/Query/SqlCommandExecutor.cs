using System;
using System.Collections.Generic;
using System.Data;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    internal static class SqlCommandExecutor
    {
        /// <summary>
        /// Reads the columns and at most rowLimit rows (all rows when rowLimit is null) into a
        /// query result.
        /// </summary>
        public static QueryResult ProcessDataReader(IDataReader dataReader, int? rowLimit)
        {
            var names = new string[dataReader.FieldCount];
            var dataTypes = new Type[dataReader.FieldCount];
            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                names[i] = dataReader.GetName(i);
                dataTypes[i] = dataReader.GetFieldType(i);
            }
            var rows = new List<object[]>();
            while ((rowLimit == null || rows.Count < rowLimit) && dataReader.Read())
            {
                var values = new object[dataReader.FieldCount];
                dataReader.GetValues(values);
                rows.Add(values);
            }
            return new QueryResult(names, dataTypes, rows);
        }
    }
}
