/*
 * Immutable holder for the single alwaysDiscourageDistinct flag, which the connection context
 * reads from configuration and hands to the query builder on request.
 */
using GrapeCity.DataModel.SemanticProvider.Extensibility;

namespace GrapeCity.Enterprise.Server.Semantic.Execution
{
    internal class SemanticQueryBuilderOption : ISemanticQueryBuilderOption
    {
        public SemanticQueryBuilderOption(bool alwaysDiscourageDistinct)
        {
            AlwaysDiscourageDistinct = alwaysDiscourageDistinct;
        }

        public bool AlwaysDiscourageDistinct { get; }
    }
}
