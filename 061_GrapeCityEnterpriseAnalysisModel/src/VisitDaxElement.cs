/*
 * Turns a tree of IDaxElement nodes into DaxExpressionItem objects by recursive dispatch on
 * DaxType. Visit picks one private handler for each element kind. Handlers for nodes with children
 * (expression-type tables, functions, binary operators) call Visit on each child through Select
 * and pass the resulting array to AddRelationAndArguments on the parent item. At each level, a
 * Value that is already a DaxExpressionItem is reused as is, and any other value is wrapped in a
 * new item whose DaxExpressionType depends on the handler.
 */
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// Overrides the single abstract Visit of the base class and keeps no fields of its own, so
    /// each result depends only on the element passed in.
    /// </summary>
    internal class VisitDaxElement : VisitDaxElementBase
    {
        /// <summary>
        /// 用于将自建DAX描述对象树转换为DAX-GrapeCity.Analysis.Modeling.Query.Dax.项目对象树
        /// </summary>
        public override DaxExpressionItem Visit(IDaxElement element)
        {
            // A null element maps to null instead of throwing, so a null child inside Elements
            // becomes a null entry in the argument array passed to its parent.
            if (element == null)
            {
                return null;
            }

            // Dispatch uses the DaxType tag, but each handler also checks the runtime class. A tag
            // that does not match its class, such as DaxType Table on an element that is not a
            // DaxTableElement, still throws 78204.
            switch (element.DaxType)
            {
                case JsonDaxType.Table:
                    return VisitTable(element);
                case JsonDaxType.GroupByColumnName:
                    return VisitGroupByColumnName(element);
                case JsonDaxType.Name:
                    return VisitName(element);
                case JsonDaxType.Expression:
                    return VisitExpression(element);
                case JsonDaxType.FilterExpression:
                    return VisitFilterExpression(element);
                case JsonDaxType.OrderBy:
                    return VisitOrderBy(element);
                case JsonDaxType.Constant:
                    return VisitConstant(element);
                default:
                    throw Exceptions.DaxElementTypeNotSupported();
            }
        }

        private DaxExpressionItem VisitGroupByColumnName(IDaxElement element)
        {
            // Group-by columns never visit child elements; a value that is not prebuilt becomes a
            // Text item.
            if (element is DaxGroupByColumnNameElement daxGroupByColumnNameElement)
            {
                if (daxGroupByColumnNameElement.Value is DaxExpressionItem keyResult)
                {
                    return keyResult;
                }
                return new DaxExpressionItem(daxGroupByColumnNameElement.Value, DaxExpressionType.Text);
            }
            else
            {
                throw Exceptions.DaxElementTypeNotSupported();
            }
        }
        private DaxExpressionItem VisitOrderBy(IDaxElement element)
        {
            if (element is DaxOrderByElement daxOrderByElement)
            {
                // The OrderBy item is built from the literal name with Unknown type. Value is
                // cast, not tested, so it must already be a DaxExpressionItem, and it becomes the
                // only argument.
                var orderByExpression = new DaxExpressionItem("OrderBy", DaxExpressionType.Unknown);
                orderByExpression.AddRelationAndArguments((DaxExpressionItem)daxOrderByElement.Value);
                return orderByExpression;
            }
            else
            {
                throw Exceptions.DaxElementTypeNotSupported();
            }
        }
        private DaxExpressionItem VisitTable(IDaxElement element)
        {
            if (element is DaxTableElement daxTableElement)
            {
                //表达式类型表
                if (daxTableElement.JsonTableType == JsonTableType.Expression)
                {
                    // An expression table is built like a function call: Value is the head and
                    // each visited child of Elements becomes an argument, whether the head is
                    // prebuilt or wrapped as Unknown.
                    if (daxTableElement.Value is DaxExpressionItem daxExpressionItem)
                    {
                        daxExpressionItem.AddRelationAndArguments(
                            daxTableElement.Elements.Select(Visit).ToArray());
                        return daxExpressionItem;
                    }

                    var objectResult = new DaxExpressionItem(daxTableElement.Value, DaxExpressionType.Unknown);
                    objectResult.AddRelationAndArguments(
                        daxTableElement.Elements.Select(Visit).ToArray());
                    return objectResult;
                }

                // Other table kinds visit no children: a prebuilt item is returned unchanged, and
                // any other value is wrapped as a TableName.
                if (daxTableElement.Value is DaxExpressionItem summarizeResult)
                {
                    return summarizeResult;
                }

                return new DaxExpressionItem(daxTableElement.Value, DaxExpressionType.TableName);
            }
            else
            {
                throw Exceptions.DaxElementTypeNotSupported();
            }
        }

        private DaxExpressionItem VisitName(IDaxElement element)
        {
            if (element is DaxNameElement daxNameElement)
            {
                if (daxNameElement.Value is DaxExpressionItem summarizeResult)
                {
                    return summarizeResult;
                }

                // Plain names are wrapped as constants, as the DAX engine reads a quoted name.
                return new DaxExpressionItem(daxNameElement.Value, DaxExpressionType.Constant);
            }
            else
            {
                throw Exceptions.DaxElementTypeNotSupported();
            }
        }

        private DaxExpressionItem VisitExpression(IDaxElement element)
        {
            if (element is DaxExpressionElement daxExpressionElement)
            {
                // None breaks out of the switch and reaches the throw at the end. Any enum value
                // without a case, or an element that is not a DaxExpressionElement, ends the same
                // way.
                switch (daxExpressionElement.JsonDaxExpressionType)
                {
                    case JsonDaxExpressionType.None:
                        break;

                    case JsonDaxExpressionType.Column:
                    case JsonDaxExpressionType.Table_Column:
                    case JsonDaxExpressionType.UserDefined:
                        // The three column-like kinds share one path and never visit Elements.
                        if (daxExpressionElement.Value is DaxExpressionItem columnResult)
                        {
                            return columnResult;
                        }
                        // Column references that are not prebuilt are emitted as columns.
                        return new DaxExpressionItem(daxExpressionElement.Value, DaxExpressionType.Column);

                    case JsonDaxExpressionType.Function:
                    case JsonDaxExpressionType.FunctionX:
                        // Function and FunctionX follow the same steps here; this visitor does not
                        // tell them apart.
                        if (daxExpressionElement.Value is DaxExpressionItem daxExpression)
                        {
                            daxExpression.AddRelationAndArguments(daxExpressionElement.Elements.Select(Visit).ToArray());
                            return daxExpression;
                        }
                        var result = new DaxExpressionItem(daxExpressionElement.Value, DaxExpressionType.Unknown);
                        result.AddRelationAndArguments(daxExpressionElement.Elements.Select(Visit).ToArray());
                        return result;

                    case JsonDaxExpressionType.Constant:
                        if (daxExpressionElement.Value is DaxExpressionItem constant)
                        {
                            return constant;
                        }
                        // Constants are wrapped as constants, matching VisitName and
                        // VisitConstant.
                        return new DaxExpressionItem(daxExpressionElement.Value, DaxExpressionType.Constant);

                    case JsonDaxExpressionType.Complex:
                        // For Complex, Value is cast directly, so it must already be a
                        // DaxExpressionItem. Its Elements are ignored.
                        return (DaxExpressionItem)daxExpressionElement.Value;//暂不支持Dax构造复杂表达式

                    case JsonDaxExpressionType.Null:
                        // Value is ignored; the item is built from DBNull.Value through the
                        // single-argument constructor.
                        return new DaxExpressionItem(System.DBNull.Value);

                    case JsonDaxExpressionType.BinaryOperator:
                        if (daxExpressionElement.Value is DaxExpressionItem oper)
                        {
                            oper.AddRelationAndArguments(daxExpressionElement.Elements.Select(Visit).ToArray());
                            return oper;
                        }
                        // A bare operator value is wrapped as OperandSeparator, and its visited
                        // Elements become its operands.
                        var operExpression = new DaxExpressionItem(daxExpressionElement.Value, DaxExpressionType.OperandSeparator);
                        operExpression.AddRelationAndArguments(daxExpressionElement.Elements.Select(Visit).ToArray());
                        return operExpression;
                }
            }

            throw Exceptions.DaxElementTypeNotSupported();
        }

        private DaxExpressionItem VisitFilterExpression(IDaxElement element)
        {
            if (element is DaxFilterExpressionElement daxFilterExpressionElement)
            {
                // Only a prebuilt DaxExpressionItem passes through. Unlike the other handlers, any
                // other Value gives null instead of a wrapped item, so the parent receives a null
                // argument.
                if (daxFilterExpressionElement.Value is not DaxExpressionItem expressionResult)
                {
                    return null;
                }
                return expressionResult;
            }

            throw Exceptions.DaxElementTypeNotSupported();
        }

        private DaxExpressionItem VisitConstant(IDaxElement element)
        {
            if (element is DaxConstantElement daxConstantElement)
            {
                if (daxConstantElement.Value is DaxExpressionItem expressionResult)
                {
                    return expressionResult;
                }
                // Raw constant values get the Constant type, the same as in VisitName and in the
                // Constant case of VisitExpression.
                return new DaxExpressionItem(daxConstantElement.Value, DaxExpressionType.Constant);
            }
            throw Exceptions.DaxElementTypeNotSupported();
        }
    }
}
