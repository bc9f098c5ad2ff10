/*
 * Turns parsed DQL query statements into a StructuredQuery. Each statement becomes one Hierarchy,
 * which holds the filter, groupings and sort fields, and one MeasureGroup, which holds the
 * selected expressions. Both share the base entity resolved through the model context. Each
 * expression item is converted recursively: CreateQueryExpression dispatches on the item type,
 * CreateFunctionNode recurses into arguments, and attribute references are resolved along a dotted
 * relation path by GetPathAndLastEntity. Literals and parameters take their data type from the
 * attribute they are compared against when one exists; otherwise a literal's type is inferred from
 * its value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.QueryGenerator
{
    internal sealed class StructruedQueryGenerator
    {
        /// <summary>
        /// Used only to resolve each statement's base entity by name.
        /// </summary>
        private IModelContext _modelContext;

        internal StructruedQueryGenerator(IModelContext modelContext)
        {
            _modelContext = modelContext;
        }

        /// <summary>
        /// 根据DQL创建结构化查询
        /// </summary>
        internal StructuredQuery GenerateQuery(QueryStatement stmt)
        {
            // Single-statement form: the only one of the two overloads that copies Distinct and
            // that lets a sort refer to a selected measure by position.
            StructuredQuery query = new StructuredQuery();
            query.Distinct = stmt.Distinct;

            IEntity baseEntity = _modelContext.GetEntity(stmt.BaseEntity);

            HierarchyCollection hierarchies = query.Hierarchies;

            Hierarchy hierarchy = new Hierarchy();
            hierarchy.BaseEntity = baseEntity;

            MeasureGroupCollection meausreGroups = query.MeasureGroups;

            // The group is created here but added to the query only after all items are processed.
            // The hierarchy is handled the same way.
            MeasureGroup mg = meausreGroups.CreateGroup();
            mg.BaseEntity = baseEntity;
            MeasureCollection measures = mg.Measures;

            Expression expr;

            //transform query select items first
            foreach (ExpressionItem expressionItem in stmt.QueryItems)
            {
                expr = ParseQueryExpression(baseEntity, expressionItem);
                expr.Name = expressionItem.DisplayName();

                measures.Add(expr);
            }

            if (stmt.Filter != null)
            {
                hierarchy.Filter = ParseQueryExpression(baseEntity, stmt.Filter);
            }

            // the grouping expression could be deplicated with measures expression.
            for (int i = 0; i < stmt.GroupList.Count; i++)
            {
                ExpressionItem gexpr = stmt.GroupList[i];
                Expression attrExpr = ParseQueryExpression(baseEntity, gexpr);
                hierarchy.Groupings.Add(new Grouping(gexpr.DisplayName(), attrExpr));
            }

            foreach(var orderItem in stmt.OrderList)
            {
                // the sort expression could be deplicated with measures expression

                // first sort index
                var firstSortIndex = stmt.QueryItems.FindIndex(expr => expr.ExprEquals(orderItem));
                if(firstSortIndex<0)
                {
                    firstSortIndex = measures.Count;
                    var newExpr = ParseQueryExpression(baseEntity, orderItem);
                    newExpr.Name = orderItem.DisplayName();
                    measures.Add(newExpr);
                }

                var exprBinding = measures[firstSortIndex];
                // An ascending item maps to direction value 1 and any other item to 2.
                hierarchy.SortFields.Add(new SortField(firstSortIndex, exprBinding, (SortDirection)(orderItem.IsASC ? 1 : 2)));
            }

            hierarchies.Add(hierarchy);
            meausreGroups.Add(mg);
            return query;
        }

        /// <summary>
        /// Multi-statement form: each statement adds its own hierarchy and measure group to one
        /// query. An empty sequence yields a query with neither. Distinct is not set here.
        /// </summary>
        internal StructuredQuery GenerateQuery(IEnumerable<QueryStatement> queryStmts)
        {
            StructuredQuery query = new StructuredQuery();
            HierarchyCollection hierarchies = query.Hierarchies;
            MeasureGroupCollection meausreGroups = query.MeasureGroups;

            foreach (var stmt in queryStmts)
            {
                IEntity baseEntity = _modelContext.GetEntity(stmt.BaseEntity);

                Hierarchy hierarchy = new Hierarchy();
                hierarchy.BaseEntity = baseEntity;

                MeasureGroup mg = meausreGroups.CreateGroup();
                mg.BaseEntity = baseEntity;
                MeasureCollection measures = mg.Measures;

                //transform query select items first
                foreach (ExpressionItem expressionItem in stmt.QueryItems)
                {
                    Expression expr = ParseQueryExpression(baseEntity, expressionItem);
                    expr.Name = expressionItem.DisplayName();

                    measures.Add(expr);
                }

                if (stmt.Filter != null)
                {
                    hierarchy.Filter = ParseQueryExpression(baseEntity, stmt.Filter);
                }

                for (int i = 0; i < stmt.GroupList.Count; i++)
                {
                    ExpressionItem gexpr = stmt.GroupList[i];
                    Expression attrExpr = ParseQueryExpression(baseEntity, gexpr);
                    hierarchy.Groupings.Add(new Grouping(gexpr.DisplayName(), attrExpr));
                }

                // Unlike the single-statement form, sort items are never matched against measures.
                // Each one is parsed on its own, and its position in OrderList is used as the
                // index.
                for (int i = 0; i < stmt.OrderList.Count; i++)
                {
                    ExpressionItem expressionItem = stmt.OrderList[i];
                    Expression attrExpr = ParseQueryExpression(baseEntity, expressionItem);
                    hierarchy.SortFields.Add(new SortField(
                        i,
                        attrExpr,
                        (SortDirection)(expressionItem.IsASC ? 1 : 2)
                        ));

                }

                hierarchies.Add(hierarchy);
                meausreGroups.Add(mg);
            }

            return query;
        }

        /// <summary>
        /// NUMBER and Function items use their raw value text as the name. Every other type is
        /// mapped through FunctionMapper, with the flag set only for WHERE_FILTER and UnaryOperator
        /// items.
        /// </summary>
        private string GetFunctionName(ExpressionItem expressionItem)
        {
            string functionNameOrNumber = expressionItem.Value.ToString();
            return expressionItem.Type == ExpressionType.NUMBER || expressionItem.Type == ExpressionType.Function ? functionNameOrNumber : FunctionMapper.GetFunction(functionNameOrNumber, ExpressionType.WHERE_FILTER == expressionItem.Type || ExpressionType.UnaryOperator == expressionItem.Type);
        }

        private SelectItem ParseSelectItem(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Splits on dots and drops empty segments. "A.B.C" gives path [A, B] and name C, and
            // "A..B" behaves like "A.B". A name made only of dots leaves no segments, and GetPath
            // then throws.
            string[] items = name.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            return new SelectItem(name.Trim(), GetPath(items), items.LastOrDefault());
        }

        private IEnumerable<string> GetPath(IEnumerable<string> fullName)
        {
            if (fullName == null)
            {
                throw new ArgumentNullException(nameof(fullName));
            }

            List<string> items = fullName.ToList();

            if (items.Count == 0)
            {
                throw new ArgumentNullException(nameof(fullName));
            }

            // Returns every segment except the last, so a single segment "C" gives an empty path.
            return items.GetRange(0, items.Count - 1);
        }

        private DataType GetDataType(ExpressionNode expressionNode)
        {
            if(expressionNode == null)
            {
                throw new ArgumentNullException(nameof(expressionNode));
            }

            // Only attribute references carry a data type. Any other node makes this throw.
            AttributeReferenceNode attrNode = expressionNode as AttributeReferenceNode;

            if(attrNode == null)
            {
                throw new ArgumentException("Can not get the data type of this expression");
            }

            return attrNode.Attribute.DataType;        
        }

        /// <summary>
        /// Resolves a dotted attribute name into an expression and also returns that attribute's
        /// data type. ParseAttribute always builds an AttributeReferenceNode, so GetDataType
        /// succeeds here.
        /// </summary>
        private (DataType, Expression) CtrateAttributeExpression(IEntity entity, ExpressionItem attributeWhereItem)
        {

            string selectItemName = attributeWhereItem.Value.ToString();
            SelectItem item = ParseSelectItem(selectItemName);
            Expression expr = ParseAttributeWithPath(GetPathAndLastEntity(entity, item), item);

            ExpressionItem parentItem = attributeWhereItem.Parent;

            DataType type = GetDataType(expr.Node);

            return (type, expr);
        }

        private Expression ParseAttributeWithPath(EntityWithPath entityWithPath, SelectItem selectItem)
        {
            if (entityWithPath == null)
            {
                throw new ArgumentNullException(nameof(entityWithPath));
            }

            if (selectItem == null)
            {
                throw new ArgumentNullException(nameof(selectItem));
            }

            Expression expression = ParseAttribute(entityWithPath.Entity, selectItem);

            // Relations are appended in the order they were walked, starting from the base entity.
            foreach (IRelation relation in entityWithPath.Roles)
            {
                expression.Path.Add(relation);
            }

            return expression;
        }

        private Expression ParseAttribute(IEntity entity, SelectItem selectItem)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            if (selectItem == null)
            {
                throw new ArgumentNullException(nameof(selectItem));
            }

            // The attribute is looked up by its last segment on the final entity of the path. The
            // expression is named with the full dotted name.
            AttributeReferenceNode node = new AttributeReferenceNode(entity, entity.GetAttribute(selectItem.Name));
            return new Expression(selectItem.FullName, node);
        }

        /// <summary>
        /// 根据条件字段的短名称，查找条件字段的路径及最后一跳对应的Entity
        /// </summary>
        /// <param name="entity">主体数据项Entity</param>
        /// <param name="selectItem">条件字段</param>
        private EntityWithPath GetPathAndLastEntity(IEntity entity, SelectItem selectItem)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            if (selectItem == null)
            {
                throw new ArgumentNullException(nameof(selectItem));
            }

            // Walks the path from the base entity. For "Order.Customer.Name", it follows the
            // relation Order from the base entity, then Customer from that target, and ends on the
            // entity where Name is looked up.
            IEntity current = entity;
            List<IRelation> roles = new List<IRelation>();

            // When the whole name equals the base entity's name, it returns that entity with an
            // empty path and the flag set to true.
            if (current.Name == selectItem.FullName)
            {
                return new EntityWithPath(current, roles, true);
            }

            foreach (string roleName in selectItem.Path)
            {
                // Each intermediate segment must be a relation of the current entity. A missing
                // one stops the walk with ArgumentException.
                IRelation role = current.GetSourceRelation(roleName);

                if (role == null)
                {
                    throw new ArgumentException($"Can not find role:{roleName} in entity:{current}");
                }

                current = role.TargetEntity;
                roles.Add(role);
            }

            // When the last segment is an attribute of the reached entity, it stops there with the
            // flag set to false.
            IAttribute attr = current.GetAttribute(selectItem.Name);

            if (attr != null)
            {
                return new EntityWithPath(current, roles, false); // field
            }

            // Otherwise the last segment is tried as a relation. If one is found, the walk moves
            // one more hop and sets the flag to true. If not, it returns the current entity with
            // the flag set to false.
            IRelation rel = current.GetSourceRelation(selectItem.Name);

            if (rel == null)
            {
                return new EntityWithPath(current, roles, false);
            }
            else
            {
                // forward to destination entity
                roles.Add(rel);
                current = rel.TargetEntity;
                return new EntityWithPath(current, roles, true);
            }

        }

        /// <summary>
        /// Converts a literal to the CLR type for the given data type, using the invariant culture.
        /// Null and DBNull both become DBNull.Value before the type is checked, so a null literal
        /// never reaches the throwing default branch.
        /// </summary>
        private object Evaluate(object value, DataType dataType)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            else if (value == DBNull.Value)
            {
                return DBNull.Value;
            }

            switch (dataType)
            {
                case DataType.DateTime:
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                case DataType.Double:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case DataType.Number:
                // Number and Decimal both map to decimal.
                case DataType.Decimal:
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                case DataType.Long:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case DataType.Boolean:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case DataType.String:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    throw new ArgumentException($"Don't support dataType :{dataType} in query");
            }
        }

        /// <summary>
        /// Infers a data type by trying parsers in a fixed order, and the first success wins: int
        /// (reported as Long), then float, decimal, bool and DateTime, falling back to String.
        /// </summary>
        private DataType GetType(object value)
        {
            if (value == null)
            {
                return DataType.Unknown;
            }
            else if (value == DBNull.Value)
            {
                return DataType.Unknown;
            }

            string data = Convert.ToString(value, CultureInfo.InvariantCulture);

            int intValue;
            // "42" gives Long. "5000000000" overflows int and falls through to float, giving
            // Double. "3.5" gives Double, and "true" gives Boolean.
            if (int.TryParse(data, out intValue))
            {
                return DataType.Long;
            }

            float floatValue;
            if (float.TryParse(data, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out floatValue))
            {
                return DataType.Double;
            }

            decimal decimalValue;
            // Reached only when the float parse fails, since both parses use the same styles.
            if (decimal.TryParse(data, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out decimalValue))
            {
                return DataType.Decimal;
            }

            bool boolValue;
            if (bool.TryParse(data, out boolValue))
            {
                return DataType.Boolean;
            }

            DateTime dtValue;
            if (DateTime.TryParse(data, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
            {
                return DataType.DateTime;
            }
            return DataType.String;
        }

        /// <summary>
        /// Gives a parameter or literal the type of the attribute it is compared with. The parent
        /// must have exactly two arguments and map to a comparison function. For a comparison
        /// between Price and a parameter, the parameter gets Price's data type. Otherwise the
        /// result is null.
        /// </summary>
        private DataType? GetTheOtherAttributeDataType(IEntity entity, ExpressionItem expressionItem)
        {
            ExpressionItem parent = expressionItem.Parent;
            if (parent == null)
            {
                return null;
            }
            if (parent.Arguments.Count != 2)
            {
                return null;
            }
            if (!FunctionMapper.IsComparisonFunction(GetFunctionName(parent)))
            {
                return null;
            }
            // Picks the first argument other than this item that is an attribute reference. If the
            // other side is not an attribute, no type is inferred.
            var theOtherExpItem = parent.Arguments
                .Where(w => w != expressionItem && w.Type == ExpressionType.ATTRIBUTE_WHERE)
                .FirstOrDefault()
                ;
            if (theOtherExpItem == null)
            {
                return null;
            }
            var (type, expr) = CtrateAttributeExpression(entity, theOtherExpItem);
            return type;
        }

        private Expression CreateQueryExpression(IEntity entity, ExpressionItem expressionItem)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            if (expressionItem == null)
            {
                throw new ArgumentNullException(nameof(expressionItem));
            }

            // Dispatches on the item type and recurses through CreateFunctionNode for operators
            // and functions. Any type not listed throws ArgumentException.
            Expression expression = new Expression();
            switch (expressionItem.Type)
            {
                case ExpressionType.NUMBER:
                case ExpressionType.FUNCTION:
                case ExpressionType.WHERE_FILTER:
                case ExpressionType.Function:
                case ExpressionType.BinaryOperator:
                case ExpressionType.UnaryOperator:
                case ExpressionType.Operator:
                    // Numbers go through the function-node path too. GetFunctionName then uses
                    // their value text as the name.
                    expression.Node = this.CreateFunctionNode(entity, expressionItem);
                    return expression;

                case ExpressionType.ATTRIBUTE_WHERE:
                case ExpressionType.Property:
                case ExpressionType.Reference:
                    var (_, attrExpr) = this.CtrateAttributeExpression(entity, expressionItem);
                    return attrExpr;

                case ExpressionType.PARAMETER:
                case ExpressionType.Parameter:
                    string parameterName = expressionItem.Value.ToString();
                    var theOtherAttrDataType = GetTheOtherAttributeDataType(entity, expressionItem);
                    Parameter parameter = new Parameter();
                    parameter.Name = parameterName;
                    // With no comparison partner, the parameter is typed as DataType.Null. Its
                    // value always starts as null.
                    var dataType = theOtherAttrDataType ?? DataType.Null;
                    parameter.Value = null;
                    parameter.DataType = dataType;
                    ParameterReferenceNode node = new ParameterReferenceNode(parameter);
                    expression.Node = node;
                    return expression;
                case ExpressionType.BOOLEAN:
                case ExpressionType.STRING:
                case ExpressionType.Constant:
                case ExpressionType.Integer:
                case ExpressionType.Boolean:
                case ExpressionType.DateTime:
                case ExpressionType.Null:
                    LiteralNode literalNode = new LiteralNode();
                    var dataType1 = GetTheOtherAttributeDataType(entity, expressionItem);
                    // The partner attribute's type takes precedence over the value's own inferred
                    // type. A literal compared with a Decimal attribute is therefore converted to
                    // decimal even when it looks like an integer.
                    literalNode.Value = Evaluate(expressionItem.Value, dataType1 ?? GetType(expressionItem.Value));
                    expression.Node = literalNode;
                    return expression;
                default:
                    throw new ArgumentException("Invalid expression type in query");
            }
        }

        private ExpressionNode CreateFunctionNode(IEntity entity, ExpressionItem expressionItem)
        {
            FunctionNode functionNode = new FunctionNode();
            functionNode.FunctionName = GetFunctionName(expressionItem);

            // Arguments of OrderBy are wrapped in sort nodes that carry each argument's direction.
            // The wrapper expression reuses the inner expression's name.
            if (functionNode.FunctionName == "OrderBy")
            {
                foreach (ExpressionItem item in expressionItem.Arguments)
                {
                    Expression expr = this.CreateQueryExpression(entity, item);
                    var sortNode = new SortExpressionNode(expr, (SortDirection)(item.IsASC ? 1 : 2));
                    functionNode.Arguments.Add(new Expression(expr.Name, sortNode));
                }
            }
            else
            {
                foreach (ExpressionItem item in expressionItem.Arguments)
                {
                    functionNode.Arguments.Add(this.CreateQueryExpression(entity, item));
                }
            }

            return functionNode;


        }

        /// <summary>
        /// Single entry point used by both GenerateQuery overloads. It checks the arguments before
        /// the recursive conversion starts.
        /// </summary>
        private Expression ParseQueryExpression(IEntity entity, ExpressionItem expressionItem)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            if (expressionItem == null)
            {
                throw new ArgumentNullException(nameof(expressionItem));
            }

            Expression expression = this.CreateQueryExpression(entity, expressionItem);

            return expression;
        }
    }
}
