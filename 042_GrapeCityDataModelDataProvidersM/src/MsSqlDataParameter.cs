/*
 * Wraps a provider DbParameter and passes the name and value straight through. The one exception
 * is a DateTime value, which is first rounded with MsSqlRound before it is stored.
 */
using System;
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
  internal sealed class MsSqlDataParameter : IRelationalDataParameter, IDataParameter
  {
    private readonly DbParameter _parameter;

    public MsSqlDataParameter(DbParameter parameter)
    {
      // Rejecting null here lets every member use the wrapped parameter without further checks.
      if (parameter == null)
        throw new ArgumentNullException(nameof (parameter));
      this._parameter = parameter;
    }

    public string Name
    {
      get
      {
        return this._parameter.ParameterName;
      }
      set
      {
        this._parameter.ParameterName = value;
      }
    }

    public object Value
    {
      get
      {
        return this._parameter.Value;
      }
      set
      {
        switch (value)
        {
          // Only a boxed DateTime is adjusted, so a time at .996 ms is stored as .997. Every other
          // type, DateTimeOffset included, is stored unchanged.
          case DateTime _:
            DateTime dateTime = (DateTime) value;
            dateTime = dateTime.MsSqlRound();
            this._parameter.Value = dateTime;
            break;
          default:
            this._parameter.Value = value;
            break;
        }
      }
    }

    public DbParameter NativeParameter
    {
      get
      {
        return this._parameter;
      }
    }
  }
}
