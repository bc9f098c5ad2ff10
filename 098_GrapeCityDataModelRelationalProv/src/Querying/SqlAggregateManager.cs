/*
 * Registers, for each aggregate name, the component aggregates it is split into. The basic
 * aggregates map to themselves.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying;

internal class SqlAggregateManager : AggregateManager
{
    public SqlAggregateManager()
    {
        AddSplitRule("Sum", new[] { "Sum" });
        AddSplitRule("SqSum", new[] { "SqSum" });
        AddSplitRule("Count", new[] { "Count" });
        AddSplitRule("Min", new[] { "Min" });
        AddSplitRule("Max", new[] { "Max" });
        AddSplitRule("CountDistinct", new[] { "CountDistinct" });
        // Avg is split into Sum and Count: for example, Sum 12 and Count 4 give an average of 3.
        AddSplitRule("Avg", new[] { "Sum", "Count" });
        // The two variance and two standard deviation forms all split into the same three
        // components, SqSum, Sum and Count.
        AddSplitRule("Var", new[] { "SqSum", "Sum", "Count" });
        AddSplitRule("VarP", new[] { "SqSum", "Sum", "Count" });
        AddSplitRule("StDev", new[] { "SqSum", "Sum", "Count" });
        AddSplitRule("StDevP", new[] { "SqSum", "Sum", "Count" });
    }
}
