/*
 * Turns a list of column getters into a reader that copies one row into a new 923-element object
 * array.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated {  
  public static class TupleArrayUtility {
    private const int ColumnsCount923 = 923;

    internal static Func<Tin, object[]> CreateRowReader923<Tin>(List<Func<Tin, object>> columnGetters)
    {
      return row =>
      {
        var values = new object[ColumnsCount923];
        for (var i = 0; i < ColumnsCount923; i++)
        {
          // Fewer than 923 getters throws only once the reader runs; any extra getters are
          // ignored.
          values[i] = columnGetters[i].Invoke(row);
        }
        return values;
      };
    }
  }
}
