/*
 * Checks a data analysis model for structural integrity and stops at the first problem by throwing
 * an IntegrityValidationException that carries an error code and named parameters. Callers use the
 * shared Instance, which first checks that the model, its Model and its DataSource are non-null
 * and then runs a fixed chain of validators in registration order. The validators cover the data
 * source, ids and names, a minimal entity count, bindings, relations and security filters.
 * Relation checking also builds a directed entity graph with QuikGraph and rejects any pair of
 * entities joined by two different paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using QuikGraph;
using QuikGraph.Algorithms;

namespace GrapeCity.Enterprise.Analysis.Modeling.Validation
{
    /// <summary>
    /// Holds the single composed validator plus the nested validators and the graph types that the
    /// relation check uses.
    /// </summary>
    internal static class IntegrityValidatorFactory
    {
        /// <summary>
        /// The order matters: IdNameValidator rejects empty entity, relation and attribute names
        /// before any later step reads them. RelationValidator runs after MinimalContentValidator,
        /// so it only sees models that have at least one entity. Registering a new validator here
        /// appends it to the end of the chain.
        /// </summary>
        public static IIntegrityValidator Instance { get; } = new IntegrityValidatorWrapper()
            .AddValidator<DataSourceValidator>()
            .AddValidator<IdNameValidator>()
            .AddValidator<MinimalContentValidator>()
            .AddValidator<BindingValidator>()
            .AddValidator<RelationValidator>()
            .AddValidator<SecurityFilterValidator>();

        /// <summary>
        /// Checks only the two known data source kinds; a data source of any other type passes
        /// without checks.
        /// </summary>
        private class DataSourceValidator : IIntegrityValidator
        {
            public void Validate(IDataAnalysisModel dataAnalysisModel)
            {
                var datasource = dataAnalysisModel.DataSource;

                // An embedded source must carry both a connection string and a provider, and they
                // are tested in that order. A source missing both therefore reports
                // EmptyConnectionString.
                if (datasource is IEmbeddedDataSource embeddedDatasource)
                {
                    if (string.IsNullOrEmpty(embeddedDatasource.ConnectionString))
                    {
                        throw new IntegrityValidationException(ErrorCodes.EmptyConnectionString);
                    }
                    if (string.IsNullOrEmpty(embeddedDatasource.Provider))
                    {
                        throw new IntegrityValidationException(ErrorCodes.EmptyProvider);
                    }
                }
                else if (datasource is IReferencedDatasource referencedDataSource)
                {
                    // A referenced source only needs a non-empty document id.
                    if (string.IsNullOrEmpty(referencedDataSource.DocumentId))
                    {
                        throw new IntegrityValidationException(ErrorCodes.EmptyDocId);
                    }
                }
            }
        }

        /// <summary>
        /// Composite validator: it owns the validator list and is the only place where the null
        /// checks on the model happen.
        /// </summary>
        private class IntegrityValidatorWrapper : IIntegrityValidator
        {
            /// <summary>
            /// Filled only through AddValidator while Instance is built; every validator is created
            /// once and reused for each call to Validate.
            /// </summary>
            private readonly List<IIntegrityValidator> _validators = new List<IIntegrityValidator>();

            /// <summary>
            /// Returns this so registrations can be chained; the new() constraint is why each
            /// validator needs a parameterless constructor.
            /// </summary>
            public IntegrityValidatorWrapper AddValidator<T>() where T : IIntegrityValidator, new()
            {
                _validators.Add(new T());
                return this;
            }

            /// <summary>
            /// These three null checks run before any child validator. Children such as
            /// IdNameValidator and RelationValidator read dataAnalysisModel.Model without checking
            /// it, and they depend on this guard.
            /// </summary>
            public void Validate(IDataAnalysisModel dataAnalysisModel)
            {
                if (dataAnalysisModel == null)
                {
                    throw new IntegrityValidationException(ErrorCodes.DataAnalysisModelNull);
                }
                if (dataAnalysisModel.Model == null)
                {
                    throw new IntegrityValidationException(ErrorCodes.ModelNull);
                }
                if (dataAnalysisModel.DataSource == null)
                {
                    throw new IntegrityValidationException(ErrorCodes.DatasourceNull);
                }

                // Runs the validators in the order they were added; the first exception propagates
                // and skips every later validator.
                _validators.ForEach(v => v.Validate(dataAnalysisModel));
            }
        }

        /// <summary>
        /// Uses null-conditional access, so unlike the other validators it does nothing when it is
        /// called on its own with a null model or null entities.
        /// </summary>
        internal sealed class BindingValidator : IIntegrityValidator
        {
            public void Validate(IDataAnalysisModel dataAnalysisModel)
            {
                // Every entity needs a binding, and this is checked before its attributes, so an
                // entity with an empty binding never has its attributes inspected.
                foreach (var e in (dataAnalysisModel?.Model?.Entities).SafeEnumerate())
                {
                    if (string.IsNullOrEmpty(e.Binding))
                    {
                        throw new IntegrityValidationException(ErrorCodes.EmptyEntityBinding,
                            "name", e.Name);
                    }

                    // The exception reports both the attribute name and the owning entity name so
                    // the attribute can be found.
                    foreach (var a in e.Attributes.SafeEnumerate())
                    {
                        if (string.IsNullOrEmpty(a.Binding))
                        {
                            throw new IntegrityValidationException(ErrorCodes.EmptyAttributeBinding,
                                "name", a.Name, "entityname", e.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs its steps in a fixed order. Global id uniqueness comes first, then non-empty entity
        /// ids and names, then unique entity names. Relations get the same two checks after that,
        /// and attributes are checked last, one entity at a time.
        /// </summary>
        private class IdNameValidator : IIntegrityValidator
        {
            public void Validate(IDataAnalysisModel dataAnalysisModel)
            {
                var model = dataAnalysisModel.Model;
                // Groups every item returned by EnumerateAllItems by Id and takes the first key
                // that occurs more than once, so only one duplicate is reported even if there are
                // several.
                var dupId = model
                    .EnumerateAllItems()
                    .GroupBy(i => i.Id)
                    .Where(g => g.Count() > 1)
                    .Select(g => g.Key)
                    .FirstOrDefault();

                if (dupId != null)
                {
                    throw new IntegrityValidationException(ErrorCodes.DupIdFound, "id", dupId.ToString());
                }

                // When the id is empty, a missing name picks a different error code because there
                // is no name to put in the message.
                foreach (var e in model.Entities.SafeEnumerate())
                {
                    if (Empty(e.Id))
                    {
                        if (Empty(e.Name))
                        {
                            throw new IntegrityValidationException(ErrorCodes.EmptyIdSet);
                        }
                        throw new IntegrityValidationException(ErrorCodes.EmptyEntityIdSet, "name", e.Name);
                    }
                    else if (Empty(e.Name))
                    {
                        throw new IntegrityValidationException(ErrorCodes.EmptyEntityNameSet, "id", e.Id.ToString());
                    }
                }

                // Grouping by ToUpper makes the comparison case-insensitive: "Sales" and "SALES"
                // fall in one group, and the reported name is the upper-cased key "SALES". This
                // step is safe only because the loop above has already rejected empty and null
                // names.
                var dupEntityName = model.Entities.SafeEnumerate()
                    .GroupBy(e => e.Name.ToUpper())
                    .Where(g => g.Count() > 1)
                    .FirstOrDefault();
                // The exception lists the ids of every entity in the colliding group, joined with
                // ", ".
                if (dupEntityName != null && dupEntityName.Any())
                {
                    throw new IntegrityValidationException(ErrorCodes.DupEntityNameFound, "name", dupEntityName.Key,
                        "ids", string.Join(", ", dupEntityName.Select(e => e.Id)));
                }

                // Same id and name rules as for entities, applied to relations before their names
                // are grouped.
                foreach (var r in model.Relations.SafeEnumerate())
                {
                    if (Empty(r.Id))
                    {
                        if (Empty(r.Name))
                        {
                            throw new IntegrityValidationException(96006);
                        }
                        throw new IntegrityValidationException(ErrorCodes.EmptyRelationIdSet, "name", r.Name);
                    }
                    else if (Empty(r.Name))
                    {
                        throw new IntegrityValidationException(ErrorCodes.EmptyRelationNameSet, "id", r.Id.ToString());
                    }
                }

                // Relation names must be unique case-insensitively across the model, in the same
                // way as entity names.
                var dupRelationName = model.Relations.SafeEnumerate()
                    .GroupBy(e => e.Name.ToUpper())
                    .Where(g => g.Count() > 1)
                    .FirstOrDefault();
                if (dupRelationName != null && dupRelationName.Any())
                {
                    throw new IntegrityValidationException(ErrorCodes.DupRelationNameFound, "name", dupRelationName.Key, "ids", string.Join(", ", dupRelationName.Select(e => e.Id)));
                }

                // Attribute ids and names are checked within each entity. Attribute names only
                // need to be unique inside their own entity, so two entities may each have an
                // attribute called "Id".
                foreach (var e in model.Entities.SafeEnumerate())
                {
                    foreach (var a in e.Attributes.SafeEnumerate())
                    {
                        if (Empty(a.Id))
                        {
                            if (Empty(a.Name))
                            {
                                throw new IntegrityValidationException(ErrorCodes.EmptyAttributeIdWithEmptyName, "entityname", e.Name);
                            }
                            throw new IntegrityValidationException(ErrorCodes.EmptyAttributeIdWithNameSet, "name", a.Name, "entityname", e.Name);
                        }
                        else if (Empty(a.Name))
                        {
                            throw new IntegrityValidationException(ErrorCodes.EmptyAttributeNameWithIdSet, "id", a.Id.ToString(), "entityname", e.Name);
                        }
                    }

                    // Uses the dictionary form of the exception because it needs three parameters:
                    // the name, the colliding ids and the owning entity.
                    var dupAttributeName = e.Attributes.SafeEnumerate()
                        .GroupBy(a => a.Name.ToUpper())
                        .Where(g => g.Count() > 1)
                        .FirstOrDefault();
                    if (dupAttributeName != null && dupAttributeName.Any())
                    {
                        throw new IntegrityValidationException(ErrorCodes.DupAttributeNameFound,
                            new Dictionary<string, string> {
                                { "name", dupAttributeName.Key },
                                { "ids", string.Join(", ", dupAttributeName.Select(a => a.Id)) },
                                { "entityname", e.Name } });
                    }
                }
            }

            /// <summary>
            /// A Guid counts as empty only when it equals Guid.Empty, the all-zero default.
            /// </summary>
            private bool Empty(Guid guid)
            {
                return guid == default(Guid);
            }

            private bool Empty(string name)
            {
                return string.IsNullOrEmpty(name);
            }
        }

        /// <summary>
        /// Requires the model to hold at least one entity.
        /// </summary>
        private class MinimalContentValidator : IIntegrityValidator
        {
            public void Validate(IDataAnalysisModel dataAnalysisModel)
            {
                var model = dataAnalysisModel.Model;
                if (!model.Entities.SafeEnumerate().Any())
                {
                    throw new IntegrityValidationException(ErrorCodes.NoEntity);
                }
            }
        }

        /// <summary>
        /// Runs its four checks in a fixed order. SourceTargetAttributeCheck has to come first
        /// because the later checks call Sources.Count, Targets.First() and the source and target
        /// entities without guarding against null or empty lists.
        /// </summary>
        private class RelationValidator : IIntegrityValidator
        {
            public void Validate(IDataAnalysisModel dataAnalysisModel)
            {
                var model = dataAnalysisModel.Model;
                // A model with no relations skips every relation check, including the graph check.
                if (!model.Relations.SafeEnumerate().Any())
                {
                    return;
                }

                SourceTargetAttributeCheck(model);
                MultipleDirectRelationsCheck(model);
                UniqueAttributeCardinalityCheck(model);
                GraphCheck(model);
            }

            /// <summary>
            /// For each relation, checks that both sides exist and are made of known attributes. It
            /// then checks that the sides have equal size, that each side belongs to one entity and
            /// that no attribute appears on both sides. Finally it requires bidirectional
            /// cross-filtering on many-to-many relations.
            /// </summary>
            private static void SourceTargetAttributeCheck(IModel model)
            {
                // Collects every attribute reachable from the model; relation attributes are
                // matched against this list with Contains, so an attribute that is not part of the
                // model is reported as not found.
                var validAttributes = model.EnumerateAllItems().Where(i => i is IAttribute).Cast<IAttribute>().ToList();
                foreach (var relation in model.Relations)
                {
                    // A null or empty list on either side is rejected before it is looked up, so
                    // the later Where and Count calls never see null.
                    if (relation.Sources == null || !relation.Sources.Any())
                    {
                        throw new IntegrityValidationException(ErrorCodes.NoSourceAttribute, "name", relation.Name);
                    }
                    if (relation.Targets == null || !relation.Targets.Any())
                    {
                        throw new IntegrityValidationException(ErrorCodes.NoTargetAttribute, "name", relation.Name);
                    }

                    // A null entry in Sources is not found in the list either, and its name is
                    // reported as "[NULL]".
                    var invalidSourceAttributes = relation.Sources.Where(att => !validAttributes.Contains(att)).ToList();
                    if (invalidSourceAttributes.Any())
                    {
                        throw new IntegrityValidationException(ErrorCodes.SourceAttributeNotFound,
                            "name", relation.Name, "att", invalidSourceAttributes[0]?.Name ?? "[NULL]");
                    }

                    var invalidTargetAttribute = relation.Targets.FirstOrDefault(att => !validAttributes.Contains(att));
                    if (invalidTargetAttribute != null)
                    {
                        throw new IntegrityValidationException(ErrorCodes.TargetAttributeNotFound,
                            "name", relation.Name, "att", invalidTargetAttribute.Name);
                    }

                    // Source and target attributes pair up by position, so a relation with 2
                    // sources and 1 target fails here.
                    if (relation.Sources.Count != relation.Targets.Count)
                    {
                        throw new IntegrityValidationException(ErrorCodes.UnmatchedRelationAttributeCount,
                            "name", relation.Name);
                    }

                    // Grouping by owner entity must give exactly one group. Sources taken from
                    // Customer and Order give two groups and are rejected.
                    if (relation.Sources.GroupBy(att => att.OwnerEntity).Count() != 1)
                    {
                        throw new IntegrityValidationException(ErrorCodes.SourceAttributesPointMultipleEntities,
                            "name", relation.Name);
                    }

                    if (relation.Targets.GroupBy(att => att.OwnerEntity).Count() != 1)
                    {
                        throw new IntegrityValidationException(ErrorCodes.TargetAttributesPointMultipleEntities,
                            "name", relation.Name);
                    }

                    // Rejects a relation that uses the same attribute as both a source and a
                    // target.
                    if (relation.Sources.Any(sat => relation.Targets.Contains(sat)))
                    {
                        throw new IntegrityValidationException(ErrorCodes.AttributeBothSourceAndTarget, "name", relation.Name);
                    }

                    // Many-to-many relations are accepted only when BidirectionCrossFiltering is
                    // set; ComputeRelationDirections then gives them edges in both directions.
                    if (relation.Type == RelationType.ManyToMany && !relation.BidirectionCrossFiltering)
                    {
                        throw new IntegrityValidationException(ErrorCodes.InvalidM2MRelationRefAttribute, "name", relation.Name);
                    }
                }
            }

            private static void MultipleDirectRelationsCheck(IModel model)
            {
                // Must only allow at most one direct relation between two tables.
                // But indirect relations are allowed.

                (IEntity, IEntity) findRelation = model.Relations
                    .SafeEnumerate()
                    .Where(r => !r.IsInactive)
                    .SelectMany(r => IgnoreDirections(r))
                    .GroupBy(tup => tup)
                    .Where(g => g.Count() > 1)
                    .Select(g => g.First())
                    .FirstOrDefault();
                // When no pair occurs twice, FirstOrDefault returns the default tuple, whose items
                // are both null, so a non-null item means a duplicate pair was found.
                var (entity1, entity2) = findRelation;
                // Only active relations count. Each relation contributes its entity pair in both
                // orders, so A→B and B→A relations both produce (A,B) and are caught as a
                // duplicate.
                if (entity1 != null || entity2 != null)
                {
                    throw new IntegrityValidationException(ErrorCodes.OneToOneRelationNotAllowed,
                        "name1", findRelation.Item1.Name, "name2", findRelation.Item2.Name);
                }
            }

            /// <summary>
            /// Yields the pair in both orders so that grouping finds duplicates whatever the
            /// direction of each relation.
            /// </summary>
            private static IEnumerable<(IEntity, IEntity)> IgnoreDirections(IRelation relation)
            {
                yield return (relation.GetSourceEntity(), relation.GetTargetEntity());
                yield return (relation.GetTargetEntity(), relation.GetSourceEntity());
            }

            /// <summary>
            /// Chooses the directed edges a relation adds to the graph. Many-to-many or
            /// bidirectional relations add both directions. One-to-many and one-to-one relations go
            /// from source to target, and any other type goes from target to source.
            /// </summary>
            private static IEnumerable<(IEntity, IEntity)> ComputeRelationDirections(IRelation relation)
            {
                if (relation.Type == RelationType.ManyToMany || relation.BidirectionCrossFiltering)
                {
                    yield return (relation.GetSourceEntity(), relation.GetTargetEntity());
                    yield return (relation.GetTargetEntity(), relation.GetSourceEntity());
                }
                else if (relation.Type == RelationType.OneToMany || relation.Type == RelationType.OneToOne)
                {
                    yield return (relation.GetSourceEntity(), relation.GetTargetEntity());
                }
                else
                {
                    // This branch covers every relation type not named above, for example
                    // ManyToOne and Internal.
                    yield return (relation.GetTargetEntity(), relation.GetSourceEntity());
                }
            }

            /// <summary>
            /// Builds a directed graph from the active relations and rejects the model when some
            /// ordered pair of entities is joined by two different paths.
            /// </summary>
            private static void GraphCheck(IModel model)
            {
                // Keeps one Vertex per entity. Vertex does not override equality, so the graph
                // tells vertices apart by reference, and every edge has to reuse the same Vertex
                // instance for an entity.
                var entityToVertex = new Dictionary<IEntity, Vertex>();
                var graph = new BidirectionalGraph<Vertex, Edge>();

                // Inactive relations add neither vertices nor edges, so they can never cause a
                // loop error.
                foreach (var relation in model.Relations.SafeEnumerate().Where(r => !r.IsInactive))
                {
                    if (!entityToVertex.ContainsKey(relation.GetSourceEntity()))
                    {
                        entityToVertex.Add(relation.GetSourceEntity(), new Vertex { Entity = relation.GetSourceEntity() });
                    }

                    if (!entityToVertex.ContainsKey(relation.GetTargetEntity()))
                    {
                        entityToVertex.Add(relation.GetTargetEntity(), new Vertex { Entity = relation.GetTargetEntity() });
                    }

                    // The dictionary lookup is repeated here so that a vertex is added to the
                    // graph only once, even when several relations share an entity.
                    if (!graph.ContainsVertex(entityToVertex[relation.GetSourceEntity()]))
                    {
                        graph.AddVertex(entityToVertex[relation.GetSourceEntity()]);
                    }

                    if (!graph.ContainsVertex(entityToVertex[relation.GetTargetEntity()]))
                    {
                        graph.AddVertex(entityToVertex[relation.GetTargetEntity()]);
                    }

                    // A one-to-many relation adds one edge and a bidirectional relation adds two,
                    // one in each direction.
                    foreach (var (source, target) in ComputeRelationDirections(relation))
                    {
                        graph.AddEdge(new Edge { Source = entityToVertex[source], Target = entityToVertex[target] });
                    }
                }

                // Entities without an active relation have no vertex and are skipped. Every
                // remaining ordered pair is checked, including an entity paired with itself.
                foreach (var entity1 in model.Entities.SafeEnumerate().ToList())
                {
                    if (!entityToVertex.ContainsKey(entity1))
                    {
                        continue;
                    }

                    foreach (var entity2 in model.Entities.SafeEnumerate().ToList())
                    {
                        if (!entityToVertex.ContainsKey(entity2))
                        {
                            continue;
                        }

                        // Every edge weighs 1, so paths are ranked by hop count, and at most 2
                        // paths are requested. With edges A→B, B→C and A→C, the pair (A, C) yields
                        // A→C and A→B→C.
                        var path = graph.RankedShortestPathHoffmanPavley(e => 1, entityToVertex[entity1], entityToVertex[entity2], 2).ToList();

                        // A second path means the two entities are connected in two different
                        // ways. Both paths are formatted into the exception message.
                        if (path.Count == 2)
                        {
                            throw new IntegrityValidationException(ErrorCodes.SemanticLoop, new Dictionary<string, string> { { "name1", entity1.Name }, { "name2", entity2.Name }, { "path1", Format(path[0]) }, { "path2", Format(path[1]) } });
                        }
                    }
                }
            }

            /// <summary>
            /// Turns a path into text such as "A -&gt; B -&gt; C": the first edge adds its source
            /// name, and every edge adds its target name. An empty path gives an empty string.
            /// </summary>
            private static string Format(IEnumerable<Edge> path)
            {
                var sb = new StringBuilder();
                // Makes sure only the first edge writes its source name, since each later source
                // is the previous edge's target.
                var beginning = true;
                foreach (var edge in path)
                {
                    if (beginning)
                    {
                        sb.Append(edge.Source.Entity.Name);
                    }

                    sb.Append(" -> ");
                    sb.Append(edge.Target.Entity.Name);
                    beginning = false;
                }

                return sb.ToString();
            }

            /// <summary>
            /// Checks single-attribute relations only; relations with more than one source
            /// attribute are skipped. It depends on SourceTargetAttributeCheck having made sure
            /// both sides are non-empty and equal in size.
            /// </summary>
            private static void UniqueAttributeCardinalityCheck(IModel model)
            {
                foreach (var relation in model.Relations.SafeEnumerate())
                {
                    // A relation with two or more source attributes has no uniqueness requirement
                    // here.
                    if (relation.Sources.Count > 1)
                    {
                        continue;
                    }

                    // Which side must be unique depends on the type: the target for ManyToOne and
                    // Internal, the source for OneToMany and OneToOne, and both sides for
                    // ManyToMany. Any other type passes.
                    switch (relation.Type)
                    {
                        case RelationType.ManyToOne:
                        case RelationType.Internal:
                            {
                                var targetAttribute = relation.Targets.First();
                                if (!targetAttribute.IsUnique)
                                {
                                    throw new IntegrityValidationException(96044, new Dictionary<string, string> { { "attribute", targetAttribute.Name }, { "entity", targetAttribute.OwnerEntity.Name }, { "relation", relation.Name } });
                                }

                                break;
                            }

                        case RelationType.OneToMany:
                        case RelationType.OneToOne:
                            {
                                var sourceAttribute = relation.Sources.First();
                                if (!sourceAttribute.IsUnique)
                                {
                                    throw new IntegrityValidationException(96044, new Dictionary<string, string> { { "attribute", sourceAttribute.Name }, { "entity", sourceAttribute.OwnerEntity.Name }, { "relation", relation.Name } });
                                }

                                break;
                            }

                        // Checks both attributes and reports both names and entities, even if only
                        // one of them is not unique.
                        case RelationType.ManyToMany:
                            {
                                var sourceAttribute = relation.Sources.First();
                                var targetAttribute = relation.Targets.First();
                                if (!sourceAttribute.IsUnique || !targetAttribute.IsUnique)
                                {
                                    throw new IntegrityValidationException(ErrorCodes.AttributeNotUnique, new Dictionary<string, string> { { "relation", relation.Name }, { "attribute1", sourceAttribute.Name }, { "attribute2", targetAttribute.Name }, { "entity1", sourceAttribute.OwnerEntity.Name }, { "entity2", targetAttribute.OwnerEntity.Name } });
                                }

                                break;
                            }

                    }
                }
            }
        }

        /// <summary>
        /// Wraps an entity so it can serve as a graph vertex.
        /// </summary>
        private class Vertex
        {
            public IEntity Entity { get; set; }
        }

        /// <summary>
        /// A directed graph edge between two entity vertices; Format reads the entity names through
        /// Source and Target.
        /// </summary>
        private class Edge : IEdge<Vertex>
        {
            public Vertex Source { get; set; }

            public Vertex Target { get; set; }
        }

        /// <summary>
        /// Every security filter must have a source attribute that belongs to this model and a
        /// context property name.
        /// </summary>
        private class SecurityFilterValidator : IIntegrityValidator
        {
            public void Validate(IDataAnalysisModel dataAnalysisModel)
            {
                // The filters are checked in order, and the first one that breaks a rule stops
                // validation.
                foreach (var filter in dataAnalysisModel.Model
                    .SecurityFilters.SafeEnumerate())
                {
                    if (filter.SourceAttribute == null)
                    {
                        throw new IntegrityValidationException(
                            ErrorCodes.SecurityFilterHasNoSourceAttribute,
                            "filtername", filter.Name);
                    }
                    // IEntity and IModel are interfaces, so != compares references here. A source
                    // attribute whose entity belongs to a different model instance fails even if
                    // the two models look the same.
                    if (filter.SourceAttribute.OwnerEntity.OwnerModel != dataAnalysisModel.Model)
                    {
                        throw new IntegrityValidationException(
                            ErrorCodes.SecurityFilterHasInvalidSourceAttribute,
                            "attributename", filter.SourceAttribute.Name,
                            "filtername", filter.Name);
                    }
                    // The context property name is checked last, so a filter without a source
                    // attribute reports that error first.
                    if (string.IsNullOrEmpty(filter.ContextPropertyName))
                    {
                        throw new IntegrityValidationException(
                            ErrorCodes.SecurityFilterEmptyContextPropertyName,
                            "filtername", filter.Name);
                    }
                }
            }
        }
    }
}
