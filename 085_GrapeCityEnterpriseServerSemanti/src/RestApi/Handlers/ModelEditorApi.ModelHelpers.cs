using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Core.Servicing;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    /// <summary>
    /// The helpers the model editor's handlers share.
    /// </summary>
    public sealed partial class ModelEditorApi
    {
        /// <summary>
        /// Null when the model holds no item of that type with the ID.
        /// </summary>
        private static T FindItem<T>(SemanticModel model, Guid id) where T : SemanticModelItem
        {
            return model.FindItem<T>(id);
        }

        private static object EvaluateExpression(Expression expression, IEvaluationService evaluationService)
        {
            return expression == null ? null : evaluationService.Evaluate(expression);
        }

        /// <summary>
        /// The values of the attribute a lookup path ("baseEntityId/roleId/.../attributeId") ends
        /// with, as offered to a procedure parameter.
        /// </summary>
        private IEnumerable<EntityProcedureUiParameterValue> LookupAttributeValues(SemanticModel model, string path)
        {
            var attributeId = new Guid(path.Split('/').Last());
            return GetValuesForAttributeReference(model, attributeId)
                .Select(x => new EntityProcedureUiParameterValue
                {
                    Value = x.Value.StringValue,
                    Label = x.Label,
                    IsSpecial = x.Value.IsSpecial
                })
                .ToList();
        }

        private static bool HasManyCardinality(Cardinality cardinality)
        {
            return new Role { Cardinality = cardinality }.To.Max > 1;
        }

        /// <summary>
        /// The entity bound to the relation's source (referencing) table; null when there is none.
        /// </summary>
        private static Entity GetSourceEntity(SemanticModel model, Relation relation)
        {
            return relation == null ? null : FindEntityByTable(model, relation.SourceTable);
        }

        /// <summary>
        /// The entity bound to the relation's destination (referenced) table; null when there is
        /// none.
        /// </summary>
        private static Entity GetTargetEntity(SemanticModel model, Relation relation)
        {
            return relation == null ? null : FindEntityByTable(model, relation.DestinationTable);
        }

        private static Entity FindEntityByTable(SemanticModel model, Table table)
        {
            var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
            return model.Entities.FirstOrDefault(x => x.Binding != null && dataSourceView.Tables.Find(x.Binding.Name) == table);
        }

        /// <summary>
        /// Renames and describes the role. Returns false when both are unchanged.
        /// </summary>
        private bool UpdateRole(SemanticModel model, Role role, string name, string description)
        {
            if (role.Name == name && role.Description == description)
            {
                return false;
            }
            if (role.Name != name)
            {
                RelationEditorHelper.CheckRoleNameUniqueness(role.Entity, name);
                role.Name = name;
            }
            role.Description = description;
            UpdateModel(model);
            return true;
        }

        /// <summary>
        /// Keeps the perspectives in step with an edited model: entries of entities and fields no
        /// longer in the model are dropped.
        /// </summary>
        private static void UpdateModel(SemanticModel model)
        {
            foreach (var perspective in model.Perspectives)
            {
                foreach (var item in perspective.Items.Where(x => model.FindItem(x.ItemId) == null).ToList())
                {
                    perspective.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// Parameter names reach the API escaped for use in a URL.
        /// </summary>
        private static string ConvertFromParameterInputId(string parameterInputId)
        {
            return Uri.UnescapeDataString(parameterInputId);
        }

        private static DataType GetParameterSemanticType(Type type)
        {
            return type.ToSemanticType();
        }
    }
}
