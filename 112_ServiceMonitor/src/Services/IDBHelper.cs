/*
 * Runs SQL with named arguments, either as a non-query returning an int or as a query whose result
 * a reader callback builds.
 */
using System.Data.Common;

namespace ServiceMonitor.Services;

public interface IDBHelper
{
  int ExecNonQuery(string commandSqlText, Dictionary<string, object> args);
  T Query<T>(string commandSqlText, Dictionary<string, object> args,
                           Func<DbDataReader, T> action);
}
