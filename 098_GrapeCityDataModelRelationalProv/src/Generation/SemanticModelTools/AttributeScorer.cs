/*
 * Common contract for rules that rate a semantic attribute together with its bound column as an
 * integer score.
 */
using GrapeCity.DataModel.RelationalProvider.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    using Attribute=GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

    abstract class AttributeScorer
    {
        public abstract int Score(Attribute attribute, Column column);
    }
}
