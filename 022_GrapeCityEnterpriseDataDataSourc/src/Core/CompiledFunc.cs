/*
 * Outcome of compiling one expression: a single-argument delegate, whether its input is constant
 * or a data row, its output kind, the columns it reads and its result type.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    public class CompiledFunc
    {

       public Func<object, object> Function { get; set; }


        public CompiledFunctionInputType FunctionInputType { get; set; }

        public CompiledFunctionOutputType FunctionOutputType { get; set; }

        public HashSet<ColumnInfo> ReferredColumns { get; set; } = new HashSet<ColumnInfo>();

        public Type ResultValueType { get; set; }
    }
}
