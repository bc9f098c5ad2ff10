/*
 * Holds the entity an expression is compiled against and whether one-to-many relations are
 * allowed, both fixed when it is constructed.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    public class ExpressionCompilationContext
    {
        private readonly Entity _entity;
        private readonly bool _allowOneToMany;

        public ExpressionCompilationContext(Entity entity, bool allowOneToMany)
        {
            _entity = entity;
            _allowOneToMany = allowOneToMany;
        }

        public Entity Entity => _entity;

        public bool AllowOneToMany => _allowOneToMany;
    }
}
