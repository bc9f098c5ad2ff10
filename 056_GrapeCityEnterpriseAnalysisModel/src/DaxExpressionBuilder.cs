/*
 * DAX expression items are turned into compile nodes here, with subclasses supplying the general
 * Build, name generation and per-name function builders. Table references resolve either to the
 * current base table or to a new attribute table over a data model entity, with the build
 * context's filter context applied. Attribute references are first sought among the base table's
 * columns, then fall back to the data model entity. On that fallback path they become
 * "Entity.Attribute" expression nodes typed from the model.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
#nullable enable
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal abstract class DaxExpressionBuilder : IDaxExpressionBuilder
    {
        public abstract CompileNode Build(IBuildContext buildContext, DaxExpressionItem expression, bool bFilter);

        public abstract string GetNextEntityName();

        public abstract string GetNextAttributeName();

        public abstract IDaxFunctionBuilder GetFunction(string name);

        /// <summary>
        /// An empty table name gives an empty node whose IsNull is true. A name equal to the
        /// current base entity, ignoring case, reuses the base table itself instead of starting a
        /// new table.
        /// </summary>
        public virtual CompileNode BuildEntity(IBuildContext buildContext, DaxExpressionItem tableExpr)
        {
            var entityName = tableExpr.GetTableName()!;
            if (string.IsNullOrEmpty(entityName))
                return new CompileNode(null!);

            if (buildContext.OnQueryTable && buildContext.BaseTable!.BaseEntity.Equals(entityName, StringComparison.OrdinalIgnoreCase))
            {
                return new CompileNode(buildContext.BaseTable);
            }

            // Any other name must exist in the data model, or compilation fails.
            var entity = buildContext.DataModel.GetEntity(entityName);
            if (entity == null)
            {
                throw new InvalidOperationException($"Can not find entity '{entityName}'.");
            }

            var queryTable = new AttributeQueryTable(entity.Name);

            // The new table takes the build context's filter context through ApplyFilterContext
            // before it is wrapped in a node.
            queryTable.ApplyFilterContext(buildContext);
            return new CompileNode(queryTable);
        }

        /// <summary>
        /// Only attribute expressions are accepted. With a base table in scope, its columns are
        /// tried first and the data model is the fallback.
        /// </summary>
        public virtual CompileNode BuildAttribute(IBuildContext buildContext, DaxExpressionItem exprAttr, bool bFilter)
        {
            if (exprAttr.Type != DaxExpressionType.Attribute)
                throw new InvalidCastException($"'{exprAttr.Type.ToString()}' is not a valid attribute type");

            var entityName = exprAttr.GetTableName();
            var attributeName = exprAttr.GetAttributeNameWithoutTableName();
            if (buildContext.OnQueryTable)
            {
                // An unqualified name matches on FieldName alone. A qualified one needs the base
                // entity's name, or an unrenamed column's own entity name, plus the field name.
                // For example, "Sales[Amount]" over base entity Sales matches the column whose
                // FieldName is Amount.
                var col = buildContext.BaseTable!.QueryColumns.FirstOrDefault((col) =>
                {
                    var sEntityName = buildContext.BaseTable!.BaseEntity;
                    if (string.IsNullOrEmpty(entityName))
                    {
                        return attributeName.IEquals(col.FieldName);
                    }
                    else
                    {
                        return ((entityName.IEquals(sEntityName))
                                || ((!col.HasSetColumnName()) && entityName.IEquals(col.EntityName)))
                            && attributeName.IEquals(col.FieldName);
                    }
                });
                // With no matching column, a base table that is not on the data model is an error;
                // one on the data model falls through to the entity lookup below.
                if (col == null)
                {
                    if (!buildContext.BaseTable.IsOnDataModel())
                        throw new InvalidCastException($"'{exprAttr.Value.ToString()}' is not a valid attribute on the base table '{buildContext.BaseTable.BaseEntity}' of current context");
                }
                else
                {
                    // A matched column is referenced by its column name, and its type is left
                    // Unknown.
                    return new CompileNode(new ExpressionItem(col.Name, ExpressionType.Attribute), DataType.Unknown);
                }
            }
            // An unqualified attribute borrows the base table's entity; without a base table its
            // entity cannot be determined.
            if (string.IsNullOrEmpty(entityName))
            {
                if (!buildContext.OnQueryTable)
                {
                    throw new InvalidOperationException($"Unable to determine the entity name of attribute '[{exprAttr.Value.ToString()}]'");
                }
                entityName = buildContext.BaseTable!.BaseEntity;
            }

            var entity = buildContext.DataModel.GetEntity(entityName);
            if (entity == null)
            {
                throw new InvalidOperationException($"Can not find entity '{entityName}'.");
            }

            var attribute = entity.GetAttribute(attributeName);
            if (attribute == null)
            {
                throw new InvalidOperationException($"Can not find attribute '{exprAttr.Value.ToString()}'.");
            }
            // The reference is rebuilt from the model's own names, for example entity Sales and
            // attribute Amount give "Sales.Amount", typed with the attribute's data type.
            return new CompileNode(new ExpressionItem(entity.Name + "." + attribute.Name, ExpressionType.Attribute), attribute.DataType);
        }


    }
}
