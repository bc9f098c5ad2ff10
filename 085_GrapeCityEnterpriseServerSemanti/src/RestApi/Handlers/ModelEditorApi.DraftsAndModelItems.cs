/*
 * Manages the editable draft of a semantic model. Drafts can be saved, discarded or published, and
 * the entities, attributes and relations of the working model held by _modelDraftStorage can be
 * read or changed. Every operation reads that working SemanticModel through the shared _session.
 * Most edits change it in place, then call SetModelChanged and ApplyChanges. SaveDraft,
 * DiscardDraft and PublishDraft wrap their storage work in BeginSave and EndSave, with EndSave in
 * a finally block so the bracket is closed even when validation or storage throws. Void operations
 * that finish normally answer 204 No Content. An exception skips the status call and propagates to
 * the caller.
 */
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Server.Semantic.Management.Controls;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using AttributeType = GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts.AttributeType;
using Column = GrapeCity.DataModel.RelationalProvider.Definition.Column;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    /// <summary>
    /// The <see cref="ModelEditorApi"/> class provides the model editor APIs.
    /// </summary>
    public sealed partial class ModelEditorApi : IModelEditorApi
    {
        /// <summary>
        /// Save the draft of a semantic model.
        /// </summary>
        /// <param name="id">The id of the data model.</param>
        public void SaveDraft(string id)
        {
            IStorageSession session = _session;
            try
            {
                // Opens the save bracket for this model id. The finally block below always pairs
                // it with EndSave, whether the body returns normally or throws.
                _modelDraftStorage.BeginSave(id, session);

                // The working model is serialized once. The same bytes are validated and then
                // uploaded, so what is stored is exactly what passed validation.
                SemanticModel memoryVersion = _modelDraftStorage.GetSemanticModel(id, session);
                byte[] draftModelContent = memoryVersion.Serialize();

                // Validation runs before the draft record is added or updated. If it throws, this
                // method writes nothing and goes straight to EndSave.
                ValidateModel(draftModelContent, this.GetUserContext());

                // The stored model envelope is only used here to copy its Title into a newly
                // created draft record.
                Envelope<Grapecity.Enterprise.Server.Storage.Document> envModel = _modelDraftStorage.GetModel(id, session);
                Envelope<ModelDraft> envDraft = _modelDraftStorage.GetModelDraft(id, session);

                // No stored draft exists yet for this model, so a new one is created. It is owned
                // by the session's current user and its content is uploaded as an attachment.
                if (envDraft == null)
                {
                    ModelDraft draft = new ModelDraft
                    {
                        ModelId = id,
                        Title = envModel.Value.Title,
                        User = session.CurrentUser.Key
                    };
                    // The stream only lives to the end of this block. UploadAttachment reads it
                    // before the record is added.
                    using var stream = new MemoryStream(draftModelContent);
                    session.Add(draft, session.UploadAttachment<ModelDraft>(stream), string.Empty);
                }
                else
                {
                    using var stream = new MemoryStream(draftModelContent);
                    // The previous attachment is removed before the new content is uploaded, so
                    // the replaced content is not left behind under the draft record.
                    if (!string.IsNullOrEmpty(envDraft.AttachmentId))
                    {
                        session.DeleteAttachmentById<ModelDraft>(envDraft.AttachmentId);
                    }

                    // Points the existing draft record at the freshly uploaded attachment.
                    session.Update(envDraft, session.UploadAttachment<ModelDraft>(stream));
                }

                // Persists the pending add or update, plus any attachment deletion queued on the
                // session above.
                session.ApplyChanges();
            }
            finally
            {
                // Runs on success and on failure, so a thrown validation or storage error still
                // closes the save bracket opened by BeginSave.
                _modelDraftStorage.EndSave(id, session);
            }

            // Only reached when the whole try block completed; an exception leaves the status
            // untouched.
            this.SetStatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Discard the semantic model when edit.
        /// </summary>
        /// <param name="id">The id of semantic model to discard.</param>
        /// <param name="onlyMemory">Is only memory model.</param>
        public void DiscardDraft(string id, bool onlyMemory = false)
        {
            IStorageSession session = _session;
            try
            {
                _modelDraftStorage.BeginSave(id, session);
                _modelDraftStorage.GetModel(id, session);

                // The in-memory draft is dropped whatever the value of onlyMemory.
                _modelDraftStorage.RemoveModelDraft(id, session);

                // With onlyMemory true the stored draft record is kept and no changes are applied.
                // Only the in-memory working copy is discarded.
                if (!onlyMemory)
                {
                    // Looks up the persisted draft record so it can be deleted along with the
                    // in-memory copy.
                    Envelope<ModelDraft> draft = _modelDraftStorage.GetModelDraft(id, session);
                    if (draft != null)
                        // delete draft
                        _session.Delete<ModelDraft>(draft.Id);

                    // Applied even when no stored draft was found, in which case the session may
                    // have nothing pending.
                    _session.ApplyChanges();
                }
            }
            finally
            {
                // Closes the save bracket on every path, including when GetModel or the delete
                // throws.
                _modelDraftStorage.EndSave(id, session);
            }
            SetStatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Publish the draft of a semantic model.
        /// </summary>
        /// <param name="id">The id of the data model.</param>
        /// <param name="comment">The comment of the data model.</param>
        public void PublishDraft(string id, string comment)
        {
            // These locals are assigned inside the condition below: refModelId by assignment and
            // refModelVersion through the out argument of int.TryParse.
            string refModelId;
            int refModelVersion;

            IStorageSession session = _session;
            try
            {
                _modelDraftStorage.BeginSave(id, session);
                // The stored model envelope. Its Version + 1 is the version this publish creates,
                // used both for patching and for the recorded references.
                var envModel = _modelDraftStorage.GetModel(id, session);

                var memoryModel = _modelDraftStorage.GetSemanticModel(id, session);
                byte[] draftModelContent = memoryModel.Serialize();

                // Patches the serialized draft for the next version before validation. For
                // example, a stored model at version 3 is patched for version 4, and each
                // reference added below records DocumentVersion 4.
                draftModelContent = ModelPatcher.Patch(new MemoryStream(draftModelContent), envModel.Version + 1, null).ToArray();

                // Validates the patched bytes, not the raw draft, so the stored content matches
                // what was checked.
                ValidateModel(draftModelContent, this.GetUserContext());


                using (var stream = new MemoryStream(draftModelContent))
                {
                    // Replaces the published document's attachment with the patched content and
                    // passes the publish comment along with the update.
                    session.Update(envModel, session.UploadAttachment<Grapecity.Enterprise.Server.Storage.Document>(stream), comment);
                }

                // Scans every data source of the working model for connection strings that point
                // at another stored document, and records a reference for each one found.
                foreach (DataSource ds in memoryModel.DataSourceView.DataSources)
                {
                    // DbConnectionStringBuilder parses the connection string into key/value pairs,
                    // and its key lookups ignore case.
                    DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                    try
                    {
                        // A connection string that fails to parse is ignored. The builder stays
                        // empty, ContainsKey fails, and that data source adds no reference.
                        builder.ConnectionString = ds.UnresolvedConnectionString;
                    }
                    catch
                    {
                    }

                    // A reference is recorded only when documentId is non-empty and
                    // documentVersion parses to a positive integer. For example,
                    // "documentId=abc;documentVersion=2" records a reference to abc at version 2.
                    // A version of 0, a negative value or a non-numeric value skips the data
                    // source.
                    if (builder.ContainsKey("documentId") && !string.IsNullOrEmpty((refModelId = builder["documentId"].ToString())) &&
                        builder.ContainsKey("documentVersion") && int.TryParse(builder["documentVersion"].ToString(), out refModelVersion) && refModelVersion > 0)
                    {
                        // Fetches the referenced document so its type and title can be copied into
                        // the reference record.
                        var refModel = session.Fetch<Grapecity.Enterprise.Server.Storage.Document>(refModelId);
                        // Links the newly published version of this model to the exact version of
                        // the referenced document.
                        session.Add(new Grapecity.Enterprise.Server.Storage.DocumentReference { DocumentId = id, RefId = refModelId, RefVersion = refModelVersion, DocumentVersion = envModel.Version + 1, ResourceType = refModel.Value.DocumentType, ResourceName = refModel.Value.Title });
                    }
                }

                // After publishing, the stored draft record is deleted if one exists.
                Envelope<ModelDraft> envDraft = _modelDraftStorage.GetModelDraft(id, session);
                if (envDraft != null)
                    session.Delete<ModelDraft>(envDraft.Id);
                // The in-memory draft and the unchanged memory models for this id are cleared, so
                // later reads start from the published content.
                _modelDraftStorage.RemoveModelDraft(id, session);
                _modelDraftStorage.RemoveAllUnChangedMemoryModel(id, session);

                // Persists the document update, the new references and the draft deletion queued
                // above.
                session.ApplyChanges();
            }
            finally
            {
                // Closes the save bracket opened at the start, even if publishing failed partway.
                _modelDraftStorage.EndSave(id, session);
            }
            SetStatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Gets the entities.
        /// </summary>
        /// <param name="id">The id of the semantic model to get.</param>
        /// <returns>The entities of the semantic model.</returns>
        public EntityContract[] GetEntities(string id)
        {
            IStorageSession session = _session;
            var model = _modelDraftStorage.GetSemanticModel(id, session);
            // Builds one contract per entity. The cast means the working model's DataSourceView
            // must be a RelationalDataSourceView; any other view type throws InvalidCastException.
            return model.Entities.Select(x => GetEntity(x, (RelationalDataSourceView)model.DataSourceView)).ToArray();
        }

        /// <summary>
        /// Adds the entity.
        /// </summary>
        /// <param name="id">The id of the data model to add new entity.</param>
        /// <param name="newEntity">The new entity.</param>
        /// <returns>The created entity's id.</returns>
        public CreateResponse AddEntity(string id, NewEntityContract newEntity)
        {
            IStorageSession session = _session;
            // The request is validated before the working model is loaded, so an invalid contract
            // fails without touching storage.
            ValidateNewEntity(newEntity);

            var model = _modelDraftStorage.GetSemanticModel(id, session);

            // Entity names must be unique within the model. A name that Find already resolves is
            // rejected.
            if (model.Entities.Find(newEntity.Name) != null)
            {
                throw new DuplicateDocumentException(string.Format("The entity with name '{0}' already exists.", newEntity.Name));
            }

            // Only stored-procedure bindings need parameter metadata, read from the data source
            // view. For every other binding type, parameters stays null.
            ProcedureParameterInfo[] parameters = newEntity.BindingType == TableType.StoredProcedure
                ? GetProcedureParameterInfo(newEntity.Binding, model.DataSourceView)
                : null;

            // Checks the requested schema against the model and the procedure parameters before
            // anything is created.
            ValidateEntitySchema(model, newEntity, parameters);

            // Adds the entity to the in-memory working model. The change reaches storage through
            // SetModelChanged and ApplyChanges.
            var newEmityt = CreateEntity(model, newEntity, parameters);
            // Marks the working model as changed for this id.
            _modelDraftStorage.SetModelChanged(id, session);
            session.ApplyChanges();
            // The returned id is the new entity's Guid in string form.
            return new CreateResponse { Id = newEmityt.Id.ToString() };
        }

        /// <summary>
        /// Gets the entity detail by id.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <returns>The entity with the given id.</returns>
        public EntityContract GetEntity(string id, Guid entityId)
        {
            IStorageSession session = _session;
            var model = _modelDraftStorage.GetSemanticModel(id, session);

            // An id that matches no entity in the model yields null and is reported as
            // EntityNotFoundException.
            Entity entity = model.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId));
            }

            return GetEntity(entity, (RelationalDataSourceView)model.DataSourceView);
        }

        /// <summary>
        /// Updates the entity detail.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="newEntity">The new entity metadata.</param>
        public void UpdateEntity(string id, Guid entityId, UpdateEntityContract newEntity)
        {
            IStorageSession session = _session;
            var model = _modelDraftStorage.GetSemanticModel(id, session);
            Entity entity = model.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId));
            }

            RelationalDataSourceView dataSourceView = (RelationalDataSourceView)model.DataSourceView;

            // The update is validated against the relational data source view before the
            // name-uniqueness check.
            ValidateUpdateEntity(dataSourceView, entity, newEntity);

            // The duplicate check only runs when the name actually changes, so resubmitting an
            // entity's current name is not a conflict.
            if (newEntity.Name != entity.Name && model.Entities.Find(newEntity.Name) != null)
            {
                throw new DuplicateDocumentException(string.Format("The entity with name '{0}' already exists.", newEntity.Name));
            }

            // The private overload applies the contract to the entity inside the working model.
            UpdateEntity(model, entity, newEntity);
            _modelDraftStorage.SetModelChanged(id, session);
            session.ApplyChanges();
            this.SetStatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Deletes the entity.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        public void DeleteEntity(string id, Guid entityId)
        {
            IStorageSession session = _session;
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, session);
            Entity entity = model.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId));
            }

            // Removes the entity from the working model before the change is marked and applied.
            SemanticModelDataSource.RemoveEntity(entity);
            _modelDraftStorage.SetModelChanged(id, session);
            session.ApplyChanges();
            this.SetStatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Gets the attribute of the given entity.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <returns>The attributes of the entity with the given id.</returns>
        public AttributeContract[] GetAttributes(string id, Guid entityId)
        {
            IStorageSession session = _session;
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, session);
            Entity entity = model.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId));
            }

            // Maps each attribute of the entity to a contract, in the entity's attribute order.
            return entity.Attributes.Select(AttributeContract.CreateFromAttribute).ToArray();
        }

        /// <summary>
        /// Gets the attribute detail by id.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <returns>The attribute with the given id.</returns>
        public AttributeContract GetAttribute(string id, Guid entityId, Guid attributeId)
        {
            IStorageSession session = _session;
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, session);

            Entity entity = model.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId));
            }

            // The private GetAttribute helper resolves the attribute within this entity by its id.
            return AttributeContract.CreateFromAttribute(this.GetAttribute(entity, attributeId));
        }

        /// <summary>
        /// Adds the attribute.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="newAttribute">The new attribute.</param>
        /// <returns>The created attribute's id.</returns>
        public CreateResponse AddAttribute(string id, Guid entityId, NewAttributeContract newAttribute)
        {
            IStorageSession session = _session;
            ValidateModelItem(newAttribute);
            // AttributeType is nullable on the contract; a missing value is rejected before the
            // model is loaded.
            if (!newAttribute.AttributeType.HasValue)
                throw new ArgumentNullException("AttributeType");

            SemanticModel memoryModel = _modelDraftStorage.GetSemanticModel(id, session);
            Entity entity = memoryModel.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId.ToString()));
            }

            // Attribute names must be unique within their entity, not across the whole model.
            if (entity.Attributes.Find(newAttribute.Name) != null)
            {
                throw new DuplicateDocumentException(string.Format("The attribute with name '{0}' already exists.", newAttribute.Name));
            }

            string attId;
            // DatabaseColumn and Expression both use CreateAttribute and differ only in the
            // boolean flag (true and false). RelatedEntity attributes are built by
            // CreateAttributeBySelector.
            switch (newAttribute.AttributeType.Value)
            {
                case AttributeType.DatabaseColumn:
                    attId = this.CreateAttribute(memoryModel, entity, newAttribute, true);
                    break;
                case AttributeType.RelatedEntity:
                    attId = this.CreateAttributeBySelector(memoryModel, entity, newAttribute);
                    break;
                case AttributeType.Expression:
                    attId = this.CreateAttribute(memoryModel, entity, newAttribute, false);
                    break;
                default:
                    // Rejects any AttributeType value not handled by the cases above.
                    throw new ArgumentOutOfRangeException();
            }

            _modelDraftStorage.SetModelChanged(id, session);
            session.ApplyChanges();

            // Returns the id produced by whichever creation path ran.
            return new CreateResponse { Id = attId };
        }

        /// <summary>Update the attribute.</summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="newAttribute">The new attribute with the modified values.</param>
        public void UpdateAttribute(string id, Guid entityId, Guid attributeId, UpdateAttributeContract newAttribute)
        {
            IStorageSession session = _session;
            ValidateModelItem(newAttribute);
            // ValueSelection must be supplied before the model is loaded.
            if (!newAttribute.ValueSelection.HasValue)
                throw new ArgumentNullException("ValueSelection");

            SemanticModel memoryModel = _modelDraftStorage.GetSemanticModel(id, session);
            Entity entity = memoryModel.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId.ToString()));
            }


            Attribute odatattribute = this.GetAttribute(entity, attributeId);
            // Renaming to a name already used by another attribute of the same entity is rejected.
            // Keeping the current name is allowed.
            if (odatattribute.Name != newAttribute.Name && entity.Attributes.Find(newAttribute.Name) != null)
            {
                throw new DuplicateDocumentException(string.Format("The attribute with name '{0}' already exists.", newAttribute.Name));
            }

            // The extra expression checks apply only when the attribute's column is a
            // LogicalColumn with non-empty ExpressionText.
            Column attributeColumn = odatattribute.GetAttributeColumn();
            LogicalColumn logicalColumn = attributeColumn as LogicalColumn;
            if (logicalColumn != null && !string.IsNullOrEmpty(logicalColumn.ExpressionText))
            {
                // An expression-backed attribute cannot have its expression cleared; an empty
                // replacement throws.
                if (string.IsNullOrEmpty(newAttribute.ExpressionText))
                {
                    throw new ArgumentNullException("ExpressionText");
                }
                // Checks the new expression against the entity before any change is made to the
                // model.
                this.VerifyExpression(id, entityId, newAttribute.ExpressionText);
            }

            // Passes logicalColumn, which is null for attributes not bound to a logical column.
            this.UpdateAttribute(memoryModel, entityId, newAttribute, odatattribute, logicalColumn);
            _modelDraftStorage.SetModelChanged(id, session);
            session.ApplyChanges();
            this.SetStatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>Delete the attribute.</summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="attributeId">The attribute id.</param>
        public void DeleteAttribute(string id, Guid entityId, Guid attributeId)
        {
            IStorageSession session = _session;
            SemanticModel memoryModel = _modelDraftStorage.GetSemanticModel(id, session);
            Entity entity = memoryModel.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId.ToString()));
            }

            // Finds the attribute by id across the whole model; it is then removed from the entity
            // found above.
            Attribute attribute = memoryModel.FindItem<Attribute>(attributeId);
            SemanticModelDataSource.DeleteAttribute(entity, attribute);
            _modelDraftStorage.SetModelChanged(id, session);
            session.ApplyChanges();
            this.SetStatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>Regenerate variations.</summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="attributeId">The attribute id.</param>
        public AttributeContract[] RegenerateVariations(string id, Guid entityId, Guid attributeId)
        {
            IStorageSession session = _session;
            SemanticModel memoryModel = _modelDraftStorage.GetSemanticModel(id, session);
            Entity entity = memoryModel.FindItem<Entity>(entityId);
            Attribute parentAttribute = this.GetAttribute(entity, attributeId);
            // Generates fresh variations for the parent attribute in the working model, using the
            // provider's generator factory.
            SemanticModelDataSource.GenerateVariations(this._modelEditorServiceProvider.GeneratorFactory, memoryModel, parentAttribute);
            // Returns the parent's variations as they stand after regeneration.
            return parentAttribute.Variations.Select(AttributeContract.CreateFromAttribute).ToArray();
        }

        /// <summary>
        /// Gets the role relations of a given entity.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <returns>The role relations of the given entity.</returns>
        public RelationContract[] GetRelations(string id, Guid entityId)
        {
            IStorageSession session = _session;
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, session);


            Entity entity = model.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId));
            }

            // Builds one relation contract per role of the entity.
            return entity.Roles.Select((role => this.GetRelation(model, role))).ToArray();
        }

        /// <summary>
        /// Gets a relation in a given entity with the specified relation id.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="relationId">The relation id.</param>
        /// <returns>The <see cref="RelationContract"/> with the given id in the entity.</returns>
        public RelationContract GetRelation(string id, Guid entityId, Guid relationId)
        {
            IStorageSession session = _session;
            SemanticModel model = _modelDraftStorage.GetSemanticModel(id, session);

            Entity entity = model.FindItem<Entity>(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity with id {0} not found", entityId));
            }

            // The relation id is matched only against this entity's roles, so an existing role of
            // another entity is reported as not found.
            Role role = entity.Roles.FirstOrDefault((x => x.Id == relationId));
            if (role == null)
            {
                throw new EntityNotFoundException(string.Format("Relation for entity '{0}' with id '{1}' not found", entityId, relationId));
            }

            return GetRelation(model, role);
        }

        /// <summary>
        /// Creates a new relation in the entity of the specified id.
        /// </summary>
        /// <param name="id">The data model id.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="newRelation">The relation contract.</param>
        /// <returns>The id of the relation created.</returns>
        public CreateResponse CreateRelation(string id, Guid entityId, NewRelationContract newRelation)
        {
            // Loads the working model through the GetSemanticModel helper rather than calling
            // _modelDraftStorage directly.
            var model = GetSemanticModel(id);

            var sourceEntity = model.FindItem<Entity>(entityId);
            if (sourceEntity == null)
            {
                throw new EntityNotFoundException($"Entity with id '{entityId}' not found");
            }

            // TargetEntityId is nullable on the contract and must be supplied before the target
            // entity can be resolved.
            if (newRelation.TargetEntityId == null)
            {
                throw new InvalidRequestException("'TargetEntityId' must be set.");
            }

            var targetEntity = model.FindItem<Entity>(newRelation.TargetEntityId.Value);
            if (targetEntity == null)
            {
                throw new EntityNotFoundException($"Entity with id '{newRelation.TargetEntityId.Value}' not found");
            }


            // Validates the request against the source entity before any binding is looked up or
            // created.
            RelationEditorHelper.ValidateNewRelation(newRelation, sourceEntity);

            // When no binding name is given, an existing relation joining the same source and
            // target columns is reused. Only if none exists is a new logical relation inserted.
            if (newRelation.Binding.IsNullOrEmpty())
            {
                var binding = ((RelationalDataSourceView)model.DataSourceView).FindRelation(sourceEntity, newRelation.SourceColumns, targetEntity,
                    newRelation.TargetColumns);
                try
                {
                    newRelation.Binding = binding != null
                        ? binding.Name
                        : _modelEditorServiceProvider.RelationsDataSource.InsertLogicalRelation(model, sourceEntity,
                            newRelation.SourceColumns, targetEntity, newRelation.TargetColumns, newRelation.Description);
                }
                catch (ArgumentException e)
                {
                    // Argument errors from inserting the logical relation are returned to the
                    // client as an invalid request.
                    throw new InvalidRequestException(e.Message);
                }
            }

            var roleId = CreateRelationRole(model, sourceEntity, targetEntity, newRelation.Binding, newRelation.Name,
                newRelation.Description);

            // Marks the working model as changed after the role is added.
            _modelDraftStorage.SetModelChanged(id, _session);

            return new CreateResponse { Id = roleId.ToString() };
        }

        /// <summary>
        /// Create a new role for a specific entity.
        /// </summary>
        /// <param name="model">The semantic model.</param>
        /// <param name="sourceEntity">The source entity.</param>
        /// <param name="targetEntity">The target entity.</param>
        /// <param name="binding">The binding tables name.</param>
        /// <param name="name">The role name.</param>
        /// <param name="description">The role description.</param>
        /// <returns>The new role id.</returns>
        private Guid CreateRelationRole(SemanticModel model, Entity sourceEntity, Entity targetEntity, string binding, string name, string description)
        {
            var dsv = (RelationalDataSourceView)model.DataSourceView;
            // If the binding names no relation in the data source view, one is inserted and
            // anchored on the table bound to the source entity.
            if (dsv.Relations.Find(binding) == null)
            {
                var sourceTable = dsv.Tables.Find(sourceEntity.Binding.Name);
                try
                {
                    _modelEditorServiceProvider.RelationsDataSource.InsertRelation(model, sourceTable, binding, description);
                }
                catch (ArgumentException e)
                {
                    // An invalid relation insert is reported as an invalid request carrying the
                    // same message.
                    throw new InvalidRequestException(e.Message);
                }
            }

            try
            {
                // Adds the role to the model and returns its new Guid.
                return _modelEditorServiceProvider.SemanticModelDataSource.InsertRole(_modelEditorServiceProvider.GeneratorFactory, model,
                    sourceEntity, targetEntity, binding, name, description);

            }
            catch (ArgumentException e)
            {
                // ArgumentException and InvalidOperationException from InsertRole are both
                // converted to InvalidRequestException with the original message.
                throw new InvalidRequestException(e.Message);
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidRequestException(e.Message);
            }
        }
    }
}
