/*
 * Converts each record into an object array by calling a list of accessor functions in order, only
 * when exactly 911 accessors are given; projection is lazy.
 */
using System.Collections.Generic;
using System;
using System.Linq;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static class TupleArrayUtility
    {
        public static IEnumerable<object[]> ParseObjectArray<Tin>(IEnumerable<Tin> records, IEnumerable<Func<Tin, object>> accessors)
        {
            // The list allows a count check and indexed calls.
            var accessorList = new List<Func<Tin, object>>(accessors);
            switch (accessorList.Count)
            {
                case 911:
                    return records.Select(r =>
                    {
                        // A new array per record keeps yielded rows independent.
                        var values = new object[911];
                        for (var i = 0; i < values.Length; i++)
                        {
                            values[i] = accessorList[i](r);
                        }
                        return values;
                    });
                // Any other count throws before records are read.
                default: throw new NotSupportedException("最多204列");
            }
        }
    }
}
