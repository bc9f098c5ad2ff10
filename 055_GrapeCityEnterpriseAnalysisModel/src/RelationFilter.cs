/*
 * Holds a relation-scoped filter expression for one base entity, whose name also serves as the
 * filter's name.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    class RelationFilter : IFilter
    {
        private string _baseEntity;
        private ExpressionItem _filter;
        internal RelationFilter(string baseEntity, ExpressionItem filter)
        {
            _baseEntity = baseEntity;
            _filter = filter;
        }

        public string BaseEntity => _baseEntity;

        public string Name => BaseEntity;

        public FilterScope Scope => FilterScope.Relation;

        public ExpressionItem Filter => _filter;

        internal void Merge(ExpressionItem filter)
        {
            // Repeated merges nest to the left: merging f2 and then f3 into f1 gives And(And(f1,
            // f2), f3).
            _filter = new ExpressionItem("And", ExpressionType.Operator, new List<ExpressionItem>() { _filter, filter });
        }
    }
}
