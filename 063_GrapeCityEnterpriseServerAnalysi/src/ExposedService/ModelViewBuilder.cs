/*
 * Converts an analysis model into view objects that can be returned to clients, copying entities
 * with their attributes and used parameters, relations and calculated expressions. Entities are
 * built first, because each relation resolves its source and target to those same EntityView
 * instances by id. A null model, or any null collection on it, yields empty lists rather than
 * null.
 */
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using IEntityParameter = GrapeCity.Enterprise.AnalysisService.Facade.IEntityParameter;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ExposedService
{
    /// <summary>
    /// 将<see cref="Analysis.Modeling.Abstractions.IModel"/>转换为可以返回给客户端的<see cref="IModelView"/>
    /// </summary>
    static class ModelViewBuilder
    {
        /// <summary>
        /// Each call builds a new view graph; nothing is kept between calls.
        /// </summary>
        public static IModelView CreateModelView(IDataAnalysisModel model, Dictionary<string, List<UsedEntityParameter>> entityParamDic) => new ModelView(model, entityParamDic);

        class ModelView : IModelView
        {
            public ModelView(IDataAnalysisModel model, Dictionary<string, List<UsedEntityParameter>> entityParamDic)
            { 
                Entities = model?.Model?.Entities?.Select(e => new EntityView(e, entityParamDic)).ToList() ?? new List<EntityView>();
                // This must run after Entities is assigned, since every RelationView searches that
                // list for its endpoints.
                Relations = model?.Model?.Relations?.Select(r => new RelationView(r, Entities)).ToList() ?? new List<RelationView>();
                CalculatedExpressions = model?.CalculatedExpressions?.Select(exp => new CalculatedExpressionView(exp)).ToList() ?? new List<CalculatedExpressionView>();
            }

            public IReadOnlyList<IEntityView> Entities { get; set; }
            public IReadOnlyList<IRelationView> Relations { get; set; }
            public IReadOnlyList<ICalculatedExpressionView> CalculatedExpressions { get; set; }
            /// <summary>
            /// LastUpdated is never set here and stays null unless a caller assigns it.
            /// </summary>
            public DateTime? LastUpdated { get; set; }
        }

        internal class EntityView : IEntityView
        {
            public EntityView(IEntity entity, Dictionary<string, List<UsedEntityParameter>> entityParamDic)
            { 
                Id = entity.Id;
                Name = entity.Name;
                Attributes = entity.Attributes?.Select(a => new AttributeView(a)).ToList() ?? new List<AttributeView>();
                IsHidden = entity.IsHidden;
                // All leading and trailing double quotes are trimmed from the binding before
                // lookup, so a binding written as "Orders" with quotes matches the key Orders.
                // Entities without an entry get null rather than an empty list.
                UsedEntityParameters = entityParamDic.GetValueOrDefault(entity.Binding.Trim('\"'));
            }

            public string Id { get; set; }
            public string Name { get; set; }
            public IReadOnlyList<IAttributeView> Attributes { get; set; }
            public bool IsHidden { get; set; }
            public IReadOnlyList<IEntityParameter> UsedEntityParameters { get; set; }
        }

        /// <summary>
        /// Plain settable holder for one parameter value; instances come in through entityParamDic
        /// and are exposed on EntityView as IEntityParameter.
        /// </summary>
        internal class UsedEntityParameter : IEntityParameter
        {
            public string ParameterName { get; set; }
            public string LiteralValue { get; set; }
            public EntityParameterDataType ValueType { get; set; }
            public bool IsMultivalued { get; set; }
        }

        class AttributeView : IAttributeView
        {
            public AttributeView(IAttribute attribute)
            {
                Id = attribute.Id;
                Name = attribute.Name;
                DataType = attribute.DataType.ToView();
                CLRDataTypeName = attribute.CLRDataTypeName;
                IsHidden = attribute.IsHidden;
                // The hint is cast by numeric value between the two enum types, so their members
                // must keep matching underlying values.
                DataVizAIHint = (AttributeViewDataVizAIHint)attribute.DataVizAIHint;
                IsContainTimeZone= attribute.IsContainTimeZone;
            }

            public string Id { get; set; }
            public string Name { get; set; }
            public AttributeViewLogicalDataType DataType { get; set; }
            public string CLRDataTypeName { get; set; }
            public bool IsHidden { get; set; }
            public AttributeViewDataVizAIHint DataVizAIHint { get; set; }
            public bool? IsContainTimeZone { get; set; }
        }

        class RelationView : IRelationView
        {
            public RelationView(IRelation relation, IReadOnlyList<IEntityView> entities)
            { 
                Type = relation.Type.ToView();
                BidirectionCrossFiltering = relation.BidirectionCrossFiltering;
                IsInactive = relation.IsInactive;
                // Only the owner entity of the first source and the first target attribute is
                // used. An empty Sources or Targets list makes First throw, and an id not found
                // among the entity views leaves that side null.
                SourceEntity = entities.FirstOrDefault(e => e.Id == relation.Sources.First().OwnerEntity.Id);
                TargetEntity = entities.FirstOrDefault(e => e.Id == relation.Targets.First().OwnerEntity.Id);
            }

            public RelationViewType Type { get; set; }
            public IEntityView SourceEntity { get; set; }
            public IEntityView TargetEntity { get; set; }
            public bool BidirectionCrossFiltering { get; set; }
            public bool IsInactive { get; set; }
        }

        class CalculatedExpressionView : ICalculatedExpressionView
        {
            public CalculatedExpressionView(ICalculatedExpression expression)
            { 
                // Values are copied as they are, including IsError, so expressions with errors
                // still reach the client, flagged rather than filtered out.
                EntityId = expression.EntityId;
                Name = expression.Name;
                DataType = expression.DataType.ToView();
                Expression = expression.Expression;
                Type = expression.Type.ToView();
                IsHidden = expression.IsHidden;
                IsError = expression.IsError;
            }

            public string EntityId { get; set; }
            public string Name { get; set; }
            public AttributeViewLogicalDataType DataType { get; set; }
            public string Expression { get; set; }
            public CalculatedExpressionViewType Type { get; set; }
            public bool IsHidden { get; set; }
            public bool IsError { get; set; }
        }
    }
}
