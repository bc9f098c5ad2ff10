/*
 * Holds a TableContext together with its block type and a deferred way to turn it into an
 * IResultProvider.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal class ResultWrapper
    {
        public DataBlockType DataBlockType { get; }
        public object UnderlyingDataBlock { get; }

        public Func<IResultProvider> FuncConvertToResult { get; }
        public ResultWrapper(TableContext tableContext)
        {
            {
                DataBlockType = DataBlockType.TableContext;
                UnderlyingDataBlock = tableContext;
                ColumnExpression tempExp = new ColumnExpression { ColumnName = "*" };
                // The single-"*" select runs only when FuncConvertToResult is invoked. It runs
                // again on each invocation, each time with a new GlobalExecuteContext.
                FuncConvertToResult = () => tableContext.Select(new List<ColumnExpression> { tempExp }, new GlobalExecuteContext());
            }
        }
    }
}
