/*
 * Bundles three delegates supplied by the caller for compiling expressions over rows of
 * TSourceRow: one builds a cell reader for a column, one looks up a column's ColumnInfo, and one
 * resolves a named parameter to its value and type.
 */
using System;
using System.Linq.Expressions;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Newtonsoft.Json;
using Serilog;
using static GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core.ExpressionCompilationHelper;
using static GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal class ExecuteDataContext<TSourceRow>
    {
        public Func<ColumnIdentity, Func<TSourceRow, object>> MakeFuncGetRowCell { get; set; }

        public Func<ColumnIdentity, ColumnInfo> FuncGetColumnInfo { get; set; }

        public Func<string, (object Value, Type ValueType)> FuncGetParamValueAndType { get; set; }
    }
}
