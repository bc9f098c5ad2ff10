/*
 * Registers the split rules behind AggregateManager.Instnace. Seven simple aggregates map to
 * themselves, and Avg, Var, VarP, StDev and StDevP each split into several simpler aggregates.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition
{
    internal class SqlAggregateManager: AggregateManager
    {
        internal SqlAggregateManager()
        {
            // Each name can be registered only once; a repeat throws from Hashtable.Add.
            AddSplitRule(FunctionNames.Sum, new[] { FunctionNames.Sum });
            AddSplitRule(FunctionNames.SqSum, new[] { FunctionNames.SqSum });
            AddSplitRule(FunctionNames.Count, new[] { FunctionNames.Count });
            AddSplitRule(FunctionNames.Min, new[] { FunctionNames.Min });
            AddSplitRule(FunctionNames.Max, new[] { FunctionNames.Max });
            AddSplitRule(FunctionNames.CountDistinct, new[] { FunctionNames.CountDistinct });
            AddSplitRule(FunctionNames.SumDistinct, new[] { FunctionNames.SumDistinct });

            // Avg splits into Sum and Count. The four variance and deviation forms each split into
            // SqSum, Sum and Count.
            AddSplitRule(FunctionNames.Average, new[] { FunctionNames.Sum, FunctionNames.Count });
            AddSplitRule(FunctionNames.Var, new[] { FunctionNames.SqSum, FunctionNames.Sum, FunctionNames.Count });
            AddSplitRule(FunctionNames.VarP, new[] { FunctionNames.SqSum, FunctionNames.Sum, FunctionNames.Count });
            AddSplitRule(FunctionNames.StDev, new[] { FunctionNames.SqSum, FunctionNames.Sum, FunctionNames.Count });
            AddSplitRule(FunctionNames.StDevP, new[] { FunctionNames.SqSum, FunctionNames.Sum, FunctionNames.Count });
        }
    }
}
