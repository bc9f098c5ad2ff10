/*
 * Contract for a callable expression that reports its result type, whether it is constant, and its
 * variables.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    public interface IEvaluator
    {
        bool IsConstantExpression { get; }

        Type ResultType { get; }

        IReadOnlyList<VariableInfo> VariableInfoList { get; }

        object Invoke(params object[] variableValues);
    }
}
