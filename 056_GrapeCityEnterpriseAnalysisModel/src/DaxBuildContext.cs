/*
 * Declares the two builder contracts that turn DAX expression items into compile nodes. The
 * expression builder resolves entities, attributes and whole expressions, and looks up function
 * builders by name. A function builder first compiles its arguments, returning them together with
 * the context they were built in, and then builds the call from that list.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    interface IDaxExpressionBuilder
    {
        //调用这个接口才能取到当前表名和列名，供函数编译使用
        CompileNode BuildEntity(IBuildContext buildContext, DaxExpressionItem tableName);

        CompileNode BuildAttribute(IBuildContext buildContext, DaxExpressionItem exprAttr, bool bFilter);

        string GetNextEntityName();

        string GetNextAttributeName();

        CompileNode Build(IBuildContext buildContext, DaxExpressionItem expression, bool bFilter);

        IDaxFunctionBuilder GetFunction(string name);
    }

    interface IDaxFunctionBuilder
    {
        string FunctionName { get; }

        DataType ReturnDataType { get; }

        (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter);

        /// <summary>
        /// Receives the node list produced by BuildArguments and builds the call from it.
        /// </summary>
        CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter);
    }

    interface IDaxOperatorFunctionBuilder: IDaxFunctionBuilder
    {
        string MappedFunctionName { get; }
    }
}
