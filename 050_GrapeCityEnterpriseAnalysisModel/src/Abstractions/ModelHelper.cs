using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    public static class ModelHelper
    {
        /// <summary>
        /// A path finder over the active relations of the model.
        /// </summary>
        public static IPathFinder CreatePathFinder(IModel model)
        {
            return new PathFinder(model);
        }

        private sealed class PathFinder : IPathFinder
        {
            private readonly IModel _model;

            internal PathFinder(IModel model)
            {
                _model = model;
            }

            public IEntity FindEntityByName(string entityName)
            {
                return _model.FindEntityByName(entityName);
            }

            public IRelation FindRelationByName(string name)
            {
                return _model.Relations.SafeEnumerate().FirstOrDefault(r => r.Name == name);
            }

            /// <summary>
            /// The shortest chain of relations joining the two entities, each relation walked in
            /// either direction; an empty path when they are not joined.
            /// </summary>
            public IEntityPath FindPathIgnoringDirection(IEntity baseEntity, IEntity targetEntity)
            {
                var relations = _model.Relations.SafeEnumerate().Where(r => !r.IsInactive).ToList();
                var previous = new Dictionary<IEntity, (IEntity entity, IRelation relation)>();
                var visited = new HashSet<IEntity> { baseEntity };
                var queue = new Queue<IEntity>();
                queue.Enqueue(baseEntity);
                while (queue.Count > 0 && !visited.Contains(targetEntity))
                {
                    var current = queue.Dequeue();
                    foreach (var relation in relations)
                    {
                        var source = relation.GetSourceEntity();
                        var target = relation.GetTargetEntity();
                        var next = source == current ? target : target == current ? source : null;
                        if (next != null && visited.Add(next))
                        {
                            previous[next] = (current, relation);
                            queue.Enqueue(next);
                        }
                    }
                }

                var pathRelations = new List<IRelation>();
                var vertexes = new List<IEntity>();
                if (baseEntity != targetEntity && visited.Contains(targetEntity))
                {
                    for (var entity = targetEntity; entity != baseEntity; entity = previous[entity].entity)
                    {
                        vertexes.Insert(0, entity);
                        pathRelations.Insert(0, previous[entity].relation);
                    }
                    vertexes.Insert(0, baseEntity);
                }
                return new EntityPath(pathRelations, vertexes);
            }
        }

        private sealed class EntityPath : IEntityPath
        {
            private readonly List<IRelation> _relations;
            private readonly List<IEntity> _vertexes;

            internal EntityPath(List<IRelation> relations, List<IEntity> vertexes)
            {
                _relations = relations;
                _vertexes = vertexes;
            }

            public IReadOnlyList<IRelation> GetRelations() => _relations;

            public IReadOnlyList<IEntity> GetVertexes() => _vertexes;

            public IEntityPath Reverse()
            {
                return new EntityPath(Enumerable.Reverse(_relations).ToList(), Enumerable.Reverse(_vertexes).ToList());
            }
        }
    }
}
