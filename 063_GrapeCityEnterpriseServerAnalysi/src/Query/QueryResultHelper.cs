/*
 * Reads an IDataReader into a QueryResult and estimates its cache footprint. Column names and
 * types come from the reader's schema. Each row is then copied into its own object array until the
 * reader ends or cancellation is requested. The estimate from ComputeApproximateSize is returned
 * alongside, for use as the cache entry size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    internal static class QueryResultHelper
    {
        public static (QueryResult, long) AssembleQueryResultData(IDataReader dataReader, CancellationToken cancellationToken)
        {
            var dataTypes = new Type[dataReader.FieldCount];
            var names = new string[dataReader.FieldCount];
            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                Type type = dataReader.GetFieldType(i);
                dataTypes[i] = type;
                string name = dataReader.GetName(i);
                names[i] = name;
            }
            var rows = new List<object[]>();
            // Read runs before the cancellation check, so one extra row may be consumed and
            // dropped. The throw after the loop then discards the partial rows.
            while (dataReader.Read() && !cancellationToken.IsCancellationRequested)
            {
                var values = new object[dataReader.FieldCount];
                dataReader.GetValues(values);
                rows.Add(values);
            }
            cancellationToken.ThrowIfCancellationRequested();
            var queryResult = new QueryResult(names, dataTypes, rows);
            return (queryResult, ComputeApproximateSize(dataTypes, rows.Count));
        }

        /// <summary>
        /// This method is to compute data size in memory/redis cache
        /// </summary>
        private static long ComputeApproximateSize(Type[] dataTypes, int rowCount)
        {
            // Accumulates the size of each column across all rows. Example: an int column and a
            // string column over 1000 rows give 4*1000+16 plus 32*1000+16, which is 36032.
            long singleRowColumnSize = 0;
            for (int i = 0; i < dataTypes.Length; i++)
            {
                Type type = dataTypes[i];

                //Use System.Runtime.InteropServices.Marshal.SizeOf calculate the type
                if (type.IsPrimitive)
                {
                    singleRowColumnSize += rowCount * Marshal.SizeOf(type);
                }
                else if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
                {
                    // Counted as 16 bytes per value.
                    singleRowColumnSize += rowCount * 8 * 2;
                }
                // For string or other complex object data type, we just simple use a number 32 bytes.
                else if (type == typeof(string))
                {
                    singleRowColumnSize += rowCount * 32;
                }
                else
                {
                    singleRowColumnSize += rowCount * 32;
                }

                // IQueryResult type list one offset.
                singleRowColumnSize += 16;
            }
            return singleRowColumnSize;
        }
    }
}
