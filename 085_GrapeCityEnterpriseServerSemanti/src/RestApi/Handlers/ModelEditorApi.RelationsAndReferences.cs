using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using Grapecity.Enterprise.Server.Storage;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    public sealed partial class ModelEditorApi : IModelEditorApi
    {
        /// <summary>
        /// The titles of the report documents that reference the model document.
        /// </summary>
        public IEnumerable<string> GetReferencedReportDocumentNames(string id)
        {
            var referencingIds = _session.Query<DocumentReference>()
                .Where(r => r.Value.RefId == id)
                .Select(r => r.Value.DocumentId)
                .ToList();
            return _session.Query<Document>()
                .Where(d => referencingIds.Contains(d.Id) && d.Value.DocumentType == "report")
                .Select(d => d.Value.Title)
                .ToList();
        }

        /// <summary>
        /// The entities the given entity's relations lead to, each with the relation it is reached through.
        /// </summary>
        public IEnumerable<RelationEntityDescription> GetRelationEntityDescriptions(string id, Guid entityId)
        {
            var entity = GetDraftEntity(id, entityId);
            return entity.Roles.Where(role => role.RelatedEntity != null).Select(role => new RelationEntityDescription
            {
                Binding = role.Binding?.Name,
                Entity = role.RelatedEntity.Name,
                EntityId = role.RelatedEntity.Id,
                ActAs = role.Name,
                Description = role.Description
            }).ToArray();
        }

        /// <summary>
        /// The cardinalities a relation may be given: a relation bound to the dependent end of its
        /// relation is direct and leads to one row (many-to-one or one-to-one); any other leads to
        /// one or many.
        /// </summary>
        public IEnumerable<Cardinality> GetAvailableCardinalities(string id, Guid entityId, Guid relationId)
        {
            var role = GetDraftEntity(id, entityId).Roles.FirstOrDefault(x => x.Id == relationId)
                ?? throw new EntityNotFoundException(string.Format("Relation for entity '{0}' with id '{1}' not found", entityId, relationId));
            var isDirect = role.Binding is RelationBinding binding && binding.RelationEnd == RelationEnd.Dependent;
            return isDirect
                ? new[] { Cardinality.ManyToOne, Cardinality.OneToOne }
                : new[] { Cardinality.OneToMany, Cardinality.OneToOne };
        }

        private Entity GetDraftEntity(string id, Guid entityId)
        {
            var model = _modelDraftStorage.GetSemanticModel(id, _session);
            return model.FindItem<Entity>(entityId)
                ?? throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId));
        }
    }
}
