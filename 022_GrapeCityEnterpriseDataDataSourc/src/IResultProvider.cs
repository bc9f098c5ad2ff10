/*
 * Exposes a result in four forms: a SourceTable, a DbDataReader, rows of objects, and column name
 * and type pairs.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    public interface IResultProvider
    {
        SourceTable ToSourceTable();
        DbDataReader ToDbDataReader();

        IEnumerable<IEnumerable<object>> GetRows();
        (string ColumnName, Type DataType)[] GetColumns();
    }
}
