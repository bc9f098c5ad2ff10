/*
 * Pairs a select statement to run in memory with a string-keyed dictionary of table data whose
 * type the caller chooses.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Collections.Generic;

namespace GrapeCity.Data.DataSource.Common.Abstraction.SqlOptimizer
{
  public class PrimitiveSqlOptimizationResult<TOptimizedTable> where TOptimizedTable : class
  {
    public SelectStatement MemoryExecuteSelectStatement { get; set; }
    public Dictionary<string, TOptimizedTable> OptimizedTableDataDict { get; set; }
  }
}
