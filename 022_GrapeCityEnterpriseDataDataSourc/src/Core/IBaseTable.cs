/*
 * Abstracts a table over its generic row and column types. It exposes rows, columns and flattened
 * column info, and creates a data context from a shared global context.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal interface IBaseTable<TRowStructure, TColumnStructure>
    {
        ExecuteDataContext<TRowStructure> CreateDataContext(GlobalExecuteContext globalContext);

        IEnumerable<TRowStructure> Rows { get; }

        TRowStructure CreateDefaultEmptyRow();
        TColumnStructure[] Columns { get; }

        Dictionary<string, IEnumerable<string>> GetTableColumnIdenties();
        ColumnInfo[] GetFlattenColumns();
    }
}
