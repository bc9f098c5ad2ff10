using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Server.Semantic.Validation;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// The model editor: drafts of a semantic model and the editing of its entities, attributes,
    /// relations, parameters and security filters.
    /// </summary>
    public interface IModelEditorApi
    {
        ParameterValueContract[] GetValuesForAttributeReference(string id, Guid attributeId);

        EntityRelationshipContract GetEntityRelationships(string id, string path);

        EntityProcedureUiParameter[] GetEntityProcedureUiParameters(string id, Guid entityId);

        void VerifyEntitySource(string id, NewEntityContract entityContract);

        ExpressionResultsetSchemaContract GetEntitySourceResultsetSchema(string id, NewEntityContract entityContract);

        ExpressionResultsetSchemaContract GetEntitySourcePreviewData(string id, NewEntityContract entityContract);

        EntityProcedureUiParameter CreateEntityProcedureUiParameter(SemanticModel model, EntityParameter parameter);

        void SaveDraft(string id);

        void DiscardDraft(string id, bool onlyMemory = false);

        void PublishDraft(string id, string comment);

        EntityContract[] GetEntities(string id);

        CreateResponse AddEntity(string id, NewEntityContract newEntity);

        EntityContract GetEntity(string id, Guid entityId);

        void UpdateEntity(string id, Guid entityId, UpdateEntityContract newEntity);

        void DeleteEntity(string id, Guid entityId);

        AttributeContract[] GetAttributes(string id, Guid entityId);

        AttributeContract GetAttribute(string id, Guid entityId, Guid attributeId);

        CreateResponse AddAttribute(string id, Guid entityId, NewAttributeContract newAttribute);

        void UpdateAttribute(string id, Guid entityId, Guid attributeId, UpdateAttributeContract newAttribute);

        void DeleteAttribute(string id, Guid entityId, Guid attributeId);

        AttributeContract[] RegenerateVariations(string id, Guid entityId, Guid attributeId);

        RelationContract[] GetRelations(string id, Guid entityId);

        RelationContract GetRelation(string id, Guid entityId, Guid relationId);

        CreateResponse CreateRelation(string id, Guid entityId, NewRelationContract newRelation);

        void UpdateRelation(string id, Guid entityId, Guid relationId, UpdateRelationContract relation);

        void RemoveRelation(string id, Guid entityId, Guid relationId);

        ModelProperties GetProperties(string id);

        void UpdateProperties(string id, ModelProperties properties);

        RelationContract GetRelation(SemanticModel semanticModel, Role role);

        ProcedureParameterInfo[] GetProcedureParameterInfo(string binding, DataSourceView dataSourceView);

        EntityParameter CreateEntityParameter(SemanticModel model, ProcedureParameterInfo parameterInfo, ParameterContract parameter);

        IEnumerable<EntitySourceContract> GetEntitySources(string id);

        SecurityFilterInfo GetSecurityFilterInfo(string id, Guid entityId);

        int GetSecurityFilterRefCount(string id, Guid entityId);

        bool RemoveSecurityFilter(string id, Guid entityId, bool removeAll);

        bool SaveSecurityFilter(string id, Guid entityId, SaveSecurityFilterContract contract);

        EntityTreeContract GetSecurityFilterAttributesTree(string id, Guid entityId, string path);

        EntityTreeContract GetSecurityFilterExistingFilterTree(string id, Guid entityId, string path);

        SharedSecurityFilterInfo GetSharedSecurityFilterInfo(string id, Guid entityId);

        SecurityFilterDisplayInfo GetSecurityFilterDisplayInfo(string id, Guid entityId);

        IDictionary<string, string[]> GetUserContextProperties();

        string[] GetUserContextKeys();

        ValidationResult ValidateDraft(string id);

        Guid[] AddEntityAttributeFromRelated(string id, Guid entityId, CyravexAddAttributeFromRelatedAttributeContract contract);

        Guid AddEntityAttributeFromDataField(string id, Guid entityId, CyravexAddAttributeFromDataFieldContract contract);

        bool SaveEntityAttributeFromSQLExpression(string id, Guid entityId, CyravexSaveAttributeFromSQLExpressionContract contract);

        void SaveRoleBindingRelation(string id, Guid entityId, Guid relationId, CyravexSaveRoleBindingRelationContract contract);

        void SaveRoleRelations(string id, Guid entityId, Guid relationId, CyravexSaveRoleRelationsContract contract);

        EntityTreeContract GetEntityAttributesTree(string id, Guid entityId, string path);

        void VerifyExpression(string id, Guid entityId, string expression);

        ExpressionResultsetSchemaContract GetExpressionResultsetSchema(string id, Guid entityId, string expression);

        ExpressionResultsetSchemaContract GetExpressionPreviewData(string id, Guid entityId, string expression);

        AttributeListContract GetAttributeList(string id, Guid entityId, bool? isDeletePermitted, bool? isAggregatesOnly);

        AttributeFormatsContract GetAvailableAttributeFormats(string id, Guid entityId, Guid attributeId);

        void VerifyAttributeFormat(string id, Guid attributeId, string format);

        IEnumerable<GrapeCity.Enterprise.Server.Semantic.RestApi.Data.ColumnContract> GetEntityColumns(string id, string entityId);

        EntityTreeContract GetDatabaseValueForProcedureParameter(string id, string binding, string parameterName, string path);

        IEnumerable<string> GetReferencedReportDocumentNames(string id);

        IEnumerable<RelationEntityDescription> GetRelationEntityDescriptions(string id, Guid entityId);

        IEnumerable<Cardinality> GetAvailableCardinalities(string id, Guid entityId, Guid relationId);
    }
}
