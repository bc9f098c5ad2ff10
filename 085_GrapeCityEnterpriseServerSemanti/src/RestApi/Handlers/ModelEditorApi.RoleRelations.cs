using System;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    public sealed partial class ModelEditorApi : IModelEditorApi
    {
        /// <summary>
        /// Saves the role relationId of the entity (a new one when it is the empty Guid) over the
        /// named relation of the data source view.
        /// </summary>
        public void SaveRoleBindingRelation(string id, Guid entityId, Guid relationId, CyravexSaveRoleBindingRelationContract contract)
        {
            var model = GetSemanticModel(id);
            var input = new cp
            {
                roleId = relationId,
                binding = contract.Binding,
                baseEntityId = entityId,
                targetEntityId = contract.TargetEntityId,
                name = contract.Name,
                description = contract.Description
            };
            SaveRole(id, model, ref input);
        }

        /// <summary>
        /// Saves the role relationId of the entity over a join of the given columns: the view's
        /// relation over these columns when there is one, else a new logical relation.
        /// </summary>
        public void SaveRoleRelations(string id, Guid entityId, Guid relationId, CyravexSaveRoleRelationsContract contract)
        {
            var model = GetSemanticModel(id);
            var sourceEntity = model.FindItem<Entity>(entityId);
            if (sourceEntity == null)
            {
                throw new EntityNotFoundException($"Entity with id '{entityId}' not found");
            }
            var targetEntity = model.FindItem<Entity>(contract.TargetEntityId);
            if (targetEntity == null)
            {
                throw new EntityNotFoundException($"Entity with id '{contract.TargetEntityId}' not found");
            }

            string binding;
            try
            {
                var relation = ((RelationalDataSourceView)model.DataSourceView).FindRelation(sourceEntity, contract.SourceColumns, targetEntity, contract.TargetColumns);
                binding = relation != null
                    ? relation.Name
                    : _modelEditorServiceProvider.RelationsDataSource.InsertLogicalRelation(model, sourceEntity,
                        contract.SourceColumns, targetEntity, contract.TargetColumns, contract.Description);
            }
            catch (ArgumentException e)
            {
                throw new InvalidRequestException(e.Message);
            }

            var input = new cp
            {
                roleId = relationId,
                binding = binding,
                baseEntityId = entityId,
                targetEntityId = contract.TargetEntityId,
                name = contract.Name,
                description = contract.Description
            };
            SaveRole(id, model, ref input);
        }

        private void SaveRole(string id, SemanticModel model, ref cp input)
        {
            if (model.FindItem<Entity>(input.baseEntityId) == null)
            {
                throw new EntityNotFoundException($"Entity with id '{input.baseEntityId}' not found");
            }
            if (model.FindItem<Entity>(input.targetEntityId) == null)
            {
                throw new EntityNotFoundException($"Entity with id '{input.targetEntityId}' not found");
            }

            try
            {
                CreateRole(model, ref input);
            }
            catch (ArgumentException e)
            {
                throw new InvalidRequestException(e.Message);
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidRequestException(e.Message);
            }

            _modelDraftStorage.SetModelChanged(id, _session);
        }
    }
}
