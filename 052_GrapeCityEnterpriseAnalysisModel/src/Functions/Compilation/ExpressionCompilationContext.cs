/*
 * Pairs the entity an expression is compiled against with the AllowOneToMany flag. Both values are
 * fixed at construction and exposed read-only.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    public class ExpressionCompilationContext
    {
        private readonly IEntity _entity;
        private readonly bool _allowOneToMany;

        public ExpressionCompilationContext(IEntity entity, bool allowOneToMany)
        {
            _entity = entity;
            _allowOneToMany = allowOneToMany;
        }

        public IEntity Entity
        {
            get { return _entity; }
        }

        public bool AllowOneToMany
        {
            get { return _allowOneToMany; }
        }
    }
}
