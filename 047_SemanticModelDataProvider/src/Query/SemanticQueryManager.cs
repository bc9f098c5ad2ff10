/*
 * Translates a textual query into a semantic query over a semantic model and serializes it to
 * indented XML, while recording field metadata for readers of the result. BuildSemanticQueryText
 * clears all per-call state and loads the supplied parameters. BuildSemanticQuery then parses the
 * text, resolves the base entity and turns each select item into a measure along its role path.
 * When asked, it also turns where items into a filter expression tree through
 * CreateFilterExpression. Along the way the dictionaries fill with ordinals, aggregates, related
 * expressions and where-clause attributes, which GetName, GetOrdinal, GetRelatedFields and
 * GetAggregateFunction answer from until the next build replaces them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using SemanticModelDataProvider.Extensions;
using SemanticModelDataProvider.Parsers;
using SemanticModelDataProvider.Parsers.Models;
using SemanticModelDataProvider.Query.Interfaces;
using SemanticModelDataProvider.Query.Models;
using SemanticModelDataProvider.Resources;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using AttributeReference = GrapeCity.DataModel.SemanticModeling.Definition.AttributeReference;
using DataType = GrapeCity.DataModel.SemanticModeling.Definition.DataType;
using Entity = GrapeCity.DataModel.SemanticModeling.Definition.Entity;
using Expression = GrapeCity.DataModel.SemanticModeling.Definition.Expression;
using Parameter = GrapeCity.DataModel.SemanticModeling.Definition.Parameter;
using SemanticModel = GrapeCity.DataModel.SemanticModeling.Definition.SemanticModel;
using SemanticQuery = GrapeCity.DataModel.SemanticModeling.Definition.SemanticQuery;

namespace SemanticModelDataProvider.Query
{
    internal sealed class SemanticQueryManager : IFieldInfoProvider, IAggregateDataProvider, ISemanticQueryTextBuilder
    {
        private const char Space = ' ';
        private const char Underscore = '_';
        /// <summary>
        /// Format for names of derived measures. The first argument is the owning field (or field
        /// plus attribute) and the second is the related function or field, so "Avg Price" and
        /// "Count" give "[Avg Price (Related field Count)]".
        /// </summary>
        private const string RelatedExpressionNameFormat = "[{0} (Related field {1})]";
        private const string Tab = "\x9";
        private const string PathSeparator = ".";

        /// <summary>
        /// Writes the finished SemanticQuery as XML in BuildSemanticQueryText.
        /// </summary>
        private readonly SemanticQuerySerializationManager _manager;
        private readonly SemanticModel _semanticModel;
        private readonly QueryParser _queryParser;
        /// <summary>
        /// Supplied query parameters by name. The filter builder changes entries in place, clearing
        /// Value and setting DataType, whenever a where clause references them.
        /// </summary>
        private readonly Dictionary<string, Parameter> _parameters;
        /// <summary>
        /// Select-field expressions by expression name; for duplicated names the first occurrence
        /// is kept.
        /// </summary>
        private readonly Dictionary<string, Expression> _selectAttributeExpressionMap;
        /// <summary>
        /// Where-clause attribute expressions by name, filled while filters are built so each
        /// attribute is resolved once and reused by later references.
        /// </summary>
        private readonly Dictionary<string, Expression> _whereAttributeExpressionMap;
        /// <summary>
        /// Extra measures each select field depends on: identifying-attribute expressions for role
        /// fields, or Count and Sum companions for an Avg attribute.
        /// </summary>
        private readonly Dictionary<string, List<Expression>> _relatedExpressionsMap;
        /// <summary>
        /// Aggregate function by field or related-expression name; None for non-aggregate
        /// attributes.
        /// </summary>
        private readonly Dictionary<string, AggregateFunction> _aggregateFunctionMap;
        /// <summary>
        /// First ordinal of each field name, in select order.
        /// </summary>
        private readonly Dictionary<string, int> _ordinalFields;
        /// <summary>
        /// Select item full names in select order, duplicates included, so FieldCount and GetName
        /// index the raw select list.
        /// </summary>
        private readonly List<string> _fieldNames;

        public int FieldCount => _fieldNames.Count;
        internal Dictionary<string, AggregateFunction> AggregateFunctionMap => _aggregateFunctionMap;

        /// <summary>
        /// Only the model is supplied; all per-query state starts empty and is reset again by every
        /// BuildSemanticQueryText call.
        /// </summary>
        internal SemanticQueryManager(SemanticModel semanticModel)
        {
            if (semanticModel == null)
                throw new ArgumentNullException(nameof(semanticModel));

            _semanticModel = semanticModel;
            _manager = new SemanticQuerySerializationManager();
            _queryParser = new QueryParser();
            _parameters = new Dictionary<string, Parameter>();
            _selectAttributeExpressionMap = new Dictionary<string, Expression>();
            _whereAttributeExpressionMap = new Dictionary<string, Expression>();
            _relatedExpressionsMap = new Dictionary<string, List<Expression>>();
            _aggregateFunctionMap = new Dictionary<string, AggregateFunction>();
            _ordinalFields = new Dictionary<string, int>();
            _fieldNames = new List<string>();
        }

        /// <summary>
        /// Returns None rather than throwing for names that are not fields of the last built query.
        /// </summary>
        public AggregateFunction GetAggregateFunction(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException(nameof(fieldName));

            return _aggregateFunctionMap.ContainsKey(fieldName) ?
                _aggregateFunctionMap[fieldName] : AggregateFunction.None;
        }

        public string BuildSemanticQueryText(string queryText, bool includeFilters = false,
            IDataParameterCollection queryParameters = null)
        {
            if (string.IsNullOrEmpty(queryText))
                throw new ArgumentNullException(nameof(queryText));

            // All state is per query, so clearing first keeps an earlier call's ordinals,
            // aggregates and filter lookups from mixing into this one.
            Clear();

            if (queryParameters != null)
            {
                foreach (IDataParameter parameter in queryParameters)
                {
                    var semanticParameter = new Parameter();

                    semanticParameter.Name = parameter.ParameterName;
                    semanticParameter.Value = parameter.Value;
                    // Collection values other than strings and byte arrays become multi-valued
                    // parameters, which are then marked non-nullable; single values are nullable.
                    semanticParameter.Cardinality = IsArrayType(parameter.Value) ? Cardinality.Many : Cardinality.One;
                    semanticParameter.Nullable = semanticParameter.Cardinality == Cardinality.One;

                    // Dictionary.Add throws on a repeated parameter name.
                    _parameters.Add(semanticParameter.Name, semanticParameter);
                }
            }

            var semanticQuery = BuildSemanticQuery(queryText, includeFilters);

            var stringBuilder = new StringBuilder();
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), IndentChars = Tab };

            // Disposing the writer flushes it, and the StringBuilder is read only after the using
            // block, so the returned XML is complete.
            using (var writer = XmlWriter.Create(stringBuilder, settings))
            {
                _manager.Write(semanticQuery, writer);
            }

            return stringBuilder.ToString();
        }

        public string[] GetRelatedFields(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException(nameof(fieldName));

            // Returns an empty array for fields without related expressions, so callers can
            // enumerate without a null check.
            return !_relatedExpressionsMap.ContainsKey(fieldName) ?
                new string[0] : _relatedExpressionsMap[fieldName].Select(e => e.Name).ToArray();
        }

        /// <summary>
        /// Only negative indexes are rejected here; an index at or past FieldCount fails in the
        /// list indexer.
        /// </summary>
        public string GetName(int fieldIndex)
        {
            if (fieldIndex < 0)
                throw new ArgumentException(SemanticModelDataProvider.Resources.SemanticModelDataProvider.FieldIndexShouldBeGreaterThanZeroMessage);

            return _fieldNames[fieldIndex];
        }

        public int GetOrdinal(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException(nameof(fieldName));

            // Returns -1 for an unknown field name instead of throwing.
            return !_ordinalFields.ContainsKey(fieldName) ? -1 : _ordinalFields[fieldName];
        }

        private void Clear()
        {
            _queryParser.Clear();
            _parameters.Clear();
            _selectAttributeExpressionMap.Clear();
            _whereAttributeExpressionMap.Clear();
            _relatedExpressionsMap.Clear();
            _aggregateFunctionMap.Clear();
            _ordinalFields.Clear();
            _fieldNames.Clear();
        }

        /// <summary>
        /// Strings and byte arrays are enumerable but stand for single values here, so they are
        /// excluded.
        /// </summary>
        private static bool IsArrayType(object value)
            => value is IEnumerable && !(value is string) && !(value is byte[]);

        /// <summary>
        /// Reads the aggregate from the attribute's own expression. An aggregate attribute must
        /// have an expression whose root is a function node, and that function's name is parsed
        /// into an AggregateFunction; otherwise an ArgumentException is thrown.
        /// </summary>
        private AggregateFunction GetAggregateFunction(Attribute attribute)
        {
            if (attribute == null)
                throw new ArgumentNullException(nameof(attribute));

            if (!attribute.IsAggregate) return AggregateFunction.None;

            var expression = attribute.Expression;
            if (expression == null)
                throw new ArgumentException(string.Format(SemanticModelDataProvider.Resources.SemanticModelDataProvider.ExpressionIsNullMessage, attribute.Name));

            var functionNode = expression.Node as FunctionNode;
            if (functionNode == null)
                throw new ArgumentException(string.Format(SemanticModelDataProvider.Resources.SemanticModelDataProvider.FunctionNodeIsNullMessage, attribute.Name));

            return AggregateFunctions.Parse(functionNode.FunctionName);
        }

        private SemanticQuery BuildSemanticQuery(string query, bool includeFilters)
        {
            if (string.IsNullOrEmpty(query))
                throw new ArgumentNullException(nameof(query));

            // The parser keeps its select items, where items and base entity for the rest of this
            // build; where-clause attribute parsing uses it as well.
            _queryParser.ParseQuery(query);

            _fieldNames.AddRange(_queryParser.SelectItems.Select(s => s.FullName));

            // The counter advances for every item, duplicates included, so ordinals match list
            // positions. For fields A, B, A the map holds A=0 and B=1, and position 2 gets no
            // entry of its own.
            var ordinalNumber = 0;
            foreach (var fieldName in _fieldNames)
            {
                if (!_ordinalFields.ContainsKey(fieldName))
                    _ordinalFields.Add(fieldName, ordinalNumber);
                ordinalNumber++;
            }

            var semanticQuery = new SemanticQuery();

            // GetBaseEntity throws if the parsed base entity name is not in the model. The same
            // entity anchors both the hierarchy and the measure group.
            var baseEntity = GetBaseEntity(_queryParser.BaseEntity);
            var hierarchies = semanticQuery.Hierarchies;
            var mainHierarchy = new Hierarchy();
            mainHierarchy.BaseEntity = baseEntity;
            mainHierarchy.BaseEntityId = baseEntity.Id;

            semanticQuery.EnableDrillthrough = false;

            var measureGroups = semanticQuery.MeasureGroups;

            var mainMeasureGroup = new MeasureGroup();
            mainMeasureGroup.BaseEntity = baseEntity;
            mainMeasureGroup.BaseEntityId = baseEntity.Id;
            var measures = mainMeasureGroup.Measures;

            // Entity parameters without a fixed value are exposed as query parameters. Each is
            // named by its Id string and keeps its type and nullability, with a null AllowNull
            // read as false.
            foreach (var entityParameter in baseEntity.Parameters)
            {
                if (entityParameter.Value == null)
                {
                    semanticQuery.Parameters.Add(
                        new Parameter
                        {
                            Nullable = entityParameter.AllowNull.GetValueOrDefault(),
                            DataType = entityParameter.Type,
                            Name = entityParameter.Id.ToString()
                        });
                }
            }

            foreach (var selectItem in _queryParser.SelectItems)
            {
                // IsRole means the item names an entity (the base entity itself, or one reached by
                // a role) rather than an attribute.
                var entityWithPath = GetPathAndLastEntity(baseEntity, selectItem);

                if (entityWithPath.IsRole)
                {
                    // Role fields are not measures themselves; they expand into one expression per
                    // identifying attribute, and those are added to the measures after the loop. A
                    // repeated role field name makes Dictionary.Add throw.
                    _relatedExpressionsMap.Add(selectItem.FullName, ParseRole(entityWithPath, selectItem));
                    continue;
                }

                var expression = ParseAttributeWithPath(entityWithPath, selectItem);

                // A duplicate select name still adds a measure each time, but the map keeps only
                // the first expression.
                if (!_selectAttributeExpressionMap.ContainsKey(expression.Name))
                    _selectAttributeExpressionMap.Add(expression.Name, expression);

                measures.Add(expression);
            }

            // Related expressions go in after all plain measures: role expansions and the
            // Count/Sum companions created for Avg attributes.
            foreach (var relation in _relatedExpressionsMap)
            {
                measures.AddRange(relation.Value);
            }

            // Each where item is built into an expression tree and assigned to the hierarchy's
            // Filter, so with several items each assignment replaces the previous one.
            if (includeFilters)
            {
                foreach (var whereItem in _queryParser.WhereItems)
                {
                    mainHierarchy.Filter = ParseFilter(baseEntity, whereItem);
                }
            }

            hierarchies.Add(mainHierarchy);

            measureGroups.Add(mainMeasureGroup);

            // Filter building clears Value on every parameter it references. This therefore picks
            // up those parameters plus any that were supplied with a null value, and adds none
            // when there are no where items.
            if (_queryParser.WhereItems.Count != 0)
            {
                semanticQuery.Parameters.AddRange(_parameters.Values.Where(v => v.Value == null));
            }

            return semanticQuery;
        }

        private Expression ParseFilter(Entity entity, WhereItem whereItem)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (whereItem == null)
                throw new ArgumentNullException(nameof(whereItem));

            // Starts with an empty type queue, so top-level constants take their type from their
            // own value.
            return CreateFilterExpression(entity, whereItem, new Queue<DataType>());
        }

        /// <summary>
        /// Recursively converts a parsed where item into an Expression. Function and operator items
        /// become FunctionNodes: their attribute arguments are resolved first, queuing each
        /// attribute's data type, and then all arguments are built in order, with constants and
        /// parameters taking their type from the queue. Dequeue is used while more than one type
        /// remains and Peek for the last, so with attributes A (Integer) and B (String) the first
        /// constant is Integer and every later one String. Nested functions ignore the passed queue
        /// and start their own.
        /// </summary>
        private Expression CreateFilterExpression(Entity entity, WhereItem whereItem, Queue<DataType> dataTypes)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (whereItem == null)
                throw new ArgumentNullException(nameof(whereItem));

            var expression = new Expression();

            switch (whereItem.Type)
            {
                case ExpressionType.Function:
                case ExpressionType.BinaryOperator:
                case ExpressionType.UnaryOperator:
                {
                    var functionNode = new FunctionNode();
                    var value = whereItem.Value.ToString();
                    // Operator text is mapped to a semantic function name, with the flag telling
                    // unary from binary use of the same text; function names pass through
                    // unchanged.
                    functionNode.FunctionName = whereItem.Type == ExpressionType.Function ? value :
                        FunctionMapper.GetSemanticFunction(value, ExpressionType.UnaryOperator == whereItem.Type);

                    var argumentTypes = new Queue<DataType>();

                    var attributes = whereItem.Arguments.Where(w => w.Type == ExpressionType.Attribute);

                    foreach (var attributeWhereItem in attributes)
                    {
                        DataType dataType;

                        var attributeName = attributeWhereItem.Value.ToString();

                        // The first reference resolves the attribute through its role path and
                        // caches it; later references read their type from the cached expression.
                        if (!_whereAttributeExpressionMap.ContainsKey(attributeName))
                        {
                            var selectItem = _queryParser.ParseSelectItem(attributeName);
                            var expr = ParseAttributeWithPath(GetPathAndLastEntity(entity, selectItem), selectItem);
                            dataType = GetDataType(expr.Node);

                            // If this is DateTime type and has =, !=, <, <=, >, >= compare operator,
                            // revert to the Year/Month/Day function if exisit.
                            if (DataType.DateTime == dataType && whereItem.Arguments.Count == 2 &&
                                FunctionMapper.IsComparisonFunction(functionNode.FunctionName))
                            {
                                // This is the other of the two arguments. The rewrite happens only
                                // when it is a constant, null or parameter whose type is numeric
                                // or unknown, that is when a date attribute is compared with a
                                // number.
                                var constantWhereItem = whereItem.Arguments.FirstOrDefault(w => w != attributeWhereItem);
                                if (this.IsConstantArgument(constantWhereItem) && this.IsNumberOrNullArgument(entity, constantWhereItem))
                                {
                                    DataType newDateDataType = DataType.Unknown;
                                    Expression newDateExpression = null;
                                    // On a match, the attribute is replaced by a Year, Month or
                                    // Day call on the underlying attribute and typed Decimal, so
                                    // the constant is then evaluated as a number.
                                    if (ParseDateTimeVariationExpression(expr, out newDateExpression, out newDateDataType))
                                    {
                                        expr = newDateExpression;
                                        dataType = newDateDataType;
                                    }
                                }
                            }

                            // Stored under the expression's name, which the Attribute case below
                            // looks up by the where item's text.
                            _whereAttributeExpressionMap.Add(expr.Name, expr);
                        }
                        else
                        {
                            dataType = GetDataType(_whereAttributeExpressionMap[attributeName].Node);
                        }

                        argumentTypes.Enqueue(dataType);
                    }

                    foreach (var argument in whereItem.Arguments)
                    {
                        // Built only after all attribute types are queued; attribute arguments
                        // return their cached expression without touching the queue.
                        functionNode.Arguments.Add(CreateFilterExpression(entity, argument, argumentTypes));
                    }

                    expression.Node = functionNode;

                    return expression;
                }
                case ExpressionType.Attribute:
                {
                    // Precondition: the enclosing function case has already cached this attribute,
                    // otherwise the dictionary indexer throws KeyNotFoundException.
                    return _whereAttributeExpressionMap[whereItem.Value.ToString()];
                }
                case ExpressionType.Parameter:
                {
                    var parameterName = whereItem.Value.ToString();

                    if (!_parameters.ContainsKey(whereItem.Value.ToString()))
                        throw new ArgumentException(string.Format(
                            SemanticModelDataProvider.Resources.SemanticModelDataProvider.ParameterIsNotSuppliedMessage, parameterName));

                    var parameter = _parameters[parameterName];

                    // The type comes from the queue when an attribute supplied one, otherwise it
                    // is inferred from the supplied value.
                    var dataType = dataTypes.Count > 0 ?
                        dataTypes.Count > 1 ? dataTypes.Dequeue() : dataTypes.Peek() : GetType(parameter.Value);

                    // The shared parameter object itself is changed. Clearing its value emits it
                    // as an open query parameter with the chosen type, and BuildSemanticQuery
                    // later collects it by that null value.
                    parameter.Value = null;
                    parameter.DataType = dataType;

                    var parameterReferenceNode = new ParameterReferenceNode(parameter);

                    expression.Node = parameterReferenceNode;

                    return expression;
                }
                case ExpressionType.Constant:
                case ExpressionType.Null:
                {
                    var literalNode = new LiteralNode();

                    // Null and DBNull become DBNull.Value; any other value is converted to the
                    // queued attribute type or to its own inferred type.
                    literalNode.Value = Evaluate(whereItem.Value, dataTypes.Count > 0 ?
                        dataTypes.Count > 1 ? dataTypes.Dequeue() : dataTypes.Peek() : GetType(whereItem.Value));

                    expression.Node = literalNode;

                    return expression;
                }
                default:
                    throw new ArgumentException(SemanticModelDataProvider.Resources.SemanticModelDataProvider.ExpressionHasInvalidTypeMessage);
            }
        }

        /// <summary>
        /// Parameters count as constants because they hold fixed values at query time.
        /// </summary>
        private bool IsConstantArgument(WhereItem whereItem)
        {
            return whereItem.Type == ExpressionType.Constant || whereItem.Type == ExpressionType.Null || whereItem.Type == ExpressionType.Parameter;
        }

        /// <summary>
        /// Unknown is what GetType returns for null values, so a null operand is treated like a
        /// number here.
        /// </summary>
        private bool isNumberOrNullType(DataType dType)
        {
            return DataType.Integer == dType || DataType.Float == dType ||
                DataType.Decimal == dType || dType == DataType.Unknown;
        }

        /// <summary>
        /// Builds the argument with an empty queue to learn its type on its own. Building a
        /// parameter clears its Value and sets its DataType, so the original value is saved first
        /// and restored afterwards, leaving the parameter ready for the real build that follows.
        /// </summary>
        private bool IsNumberOrNullArgument(Entity entity, WhereItem whereItem)
        {
            object originalParameterValue = null;
            string parameterName = whereItem.Value.ToString();
            if (ExpressionType.Parameter == whereItem.Type)
            {
                if (!_parameters.ContainsKey(whereItem.Value.ToString()))
                {
                    throw new ArgumentException(string.Format(SemanticModelDataProvider.Resources.SemanticModelDataProvider.ParameterIsNotSuppliedMessage, parameterName));
                }
                originalParameterValue = _parameters[parameterName].Value;
            }

            var expr = CreateFilterExpression(entity, whereItem, new Queue<DataType>());

            var pNode = expr.Node as ParameterReferenceNode;
            if (pNode != null)
            {
                _parameters[parameterName].Value = originalParameterValue;
                return isNumberOrNullType(pNode.Parameter.DataType);
            }

            var literalNode = expr.Node as LiteralNode;
            return literalNode != null && this.isNumberOrNullType(this.GetType(literalNode.Value));
        }

        /// <summary>
        /// Tries the date-part patterns in the order Year, Month, Day; the first match wins and is
        /// typed Decimal. When none matches, the outputs stay null and Unknown.
        /// </summary>
        private bool ParseDateTimeVariationExpression(Expression datetimeExpression, out Expression newExpression, out DataType newDataType)
        {
            newExpression = null;
            newDataType = DataType.Unknown;

            // Year
            AttributeReferenceNode sourceAttrRef = null;
            if (IsYearVariationExpression(datetimeExpression, out sourceAttrRef))
            {
                newExpression = CreateFunctionExpression(datetimeExpression.Name, "Year", sourceAttrRef);
                newDataType = DataType.Decimal;
                return true;
            }

            // Month
            if (IsMonthVariationExpression(datetimeExpression, out sourceAttrRef))
            {
                newExpression = CreateFunctionExpression(datetimeExpression.Name, "Month", sourceAttrRef);
                newDataType = DataType.Decimal;
                return true;
            }

            // Day
            if (IsDayVariationExpression(datetimeExpression, out sourceAttrRef))
            {
                newExpression = CreateFunctionExpression(datetimeExpression.Name, "Day", sourceAttrRef);
                newDataType = DataType.Decimal;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds functionName(parameter). Both the outer expression and its single argument carry
        /// the original name, so lookups by that name still find the rewritten expression.
        /// </summary>
        private Expression CreateFunctionExpression(string expressName, string functionName, ExpressionNode functionParameter)
        {
            FunctionNode functionNode = new FunctionNode(functionName);
            functionNode.Arguments.Add(new Expression(expressName, functionParameter));
            return new Expression(expressName, functionNode);
        }

        /// <summary>
        /// The Year variation is the chain built around DayOfYear.
        /// </summary>
        private bool IsYearVariationExpression(Expression datetimeExpression, out AttributeReferenceNode sourceAttrRef)
        {
            return this.HasKeyfunctionInExpression(datetimeExpression, "DayOfYear", out sourceAttrRef);
        }

        /// <summary>
        /// The Month variation is the same chain with Day in place of DayOfYear.
        /// </summary>
        private bool IsMonthVariationExpression(Expression datetimeExpression, out AttributeReferenceNode sourceAttrRef)
        {
            return this.HasKeyfunctionInExpression(datetimeExpression, "Day", out sourceAttrRef);
        }

        /// <summary>
        /// The Day variation is an attribute whose expression is simply DateOnly(x), where x is an
        /// attribute reference; x is returned.
        /// </summary>
        private bool IsDayVariationExpression(Expression datetimeExpression, out AttributeReferenceNode sourceAttrRef)
        {
            sourceAttrRef = null;

            AttributeReferenceNode exprRefNode = datetimeExpression.Node as AttributeReferenceNode;
            if (exprRefNode == null)
            {
                return false;
            }

            FunctionNode dateOnlyFuncNode = exprRefNode.Attribute?.Expression?.Node as FunctionNode;
            if (dateOnlyFuncNode == null || dateOnlyFuncNode.FunctionName != "DateOnly" || dateOnlyFuncNode.Arguments.Count != 1)
            {
                return false;
            }

            sourceAttrRef = dateOnlyFuncNode.Arguments[0]?.Node as AttributeReferenceNode;
            return sourceAttrRef != null;
        }

        /// <summary>
        /// Walks a fixed chain and fails on any mismatch of name or argument count. The referenced
        /// attribute's expression must be DateOnly(DateAdd(_, Add(Negate(key(x)), _), _)), where
        /// key is the given function name and x, an attribute reference, is returned.
        /// </summary>
        private bool HasKeyfunctionInExpression(Expression datetimeExpression, string keyFunctionName, out AttributeReferenceNode sourceAttrRef)
        {
            // Hierarchy: expression, DateOnly function node, DateAdd function node, Add function node, Negate function node, DayOfYear Function node, and AttributeReferenceNode
            sourceAttrRef = null;

            AttributeReferenceNode exprRefNode = datetimeExpression.Node as AttributeReferenceNode;
            if (exprRefNode == null)
            {
                return false;
            }

            FunctionNode dateOnlyFuncNode = exprRefNode.Attribute?.Expression?.Node as FunctionNode;
            if (dateOnlyFuncNode == null || dateOnlyFuncNode.FunctionName != "DateOnly" || dateOnlyFuncNode.Arguments.Count != 1)
            {
                return false;
            }

            FunctionNode dateAddFuncNode = dateOnlyFuncNode.Arguments[0]?.Node as FunctionNode;
            if (dateAddFuncNode == null || dateAddFuncNode.FunctionName != "DateAdd" || dateAddFuncNode.Arguments.Count != 3)
            {
                return false;
            }

            FunctionNode addFuncNode = dateAddFuncNode.Arguments[1]?.Node as FunctionNode;
            if (addFuncNode == null || addFuncNode.FunctionName != "Add" || addFuncNode.Arguments.Count != 2)
            {
                return false;
            }

            FunctionNode negateNode = addFuncNode.Arguments[0]?.Node as FunctionNode;
            if (negateNode == null || negateNode.FunctionName != "Negate" || negateNode.Arguments.Count != 1)
            {
                return false;
            }

            FunctionNode keyFuncNode = negateNode.Arguments[0]?.Node as FunctionNode;
            if (keyFuncNode == null || keyFuncNode.FunctionName != keyFunctionName || keyFuncNode.Arguments.Count != 1)
            {
                return false;
            }

            sourceAttrRef = keyFuncNode.Arguments[0]?.Node as AttributeReferenceNode;
            return sourceAttrRef != null;
        }

        /// <summary>
        /// Types come only from attribute references; any other node kind is rejected.
        /// </summary>
        private DataType GetDataType(ExpressionNode expressionNode)
        {
            if (expressionNode == null)
                throw new ArgumentNullException(nameof(expressionNode));

            var attributeNode = expressionNode as AttributeReferenceNode;
            if (!(expressionNode is AttributeReferenceNode))
                throw new ArgumentException(SemanticModelDataProvider.Resources.SemanticModelDataProvider.ExpressionNodeIsNotAttributeReferenceNodeMessage);

            return attributeNode.Attribute.DataType;
        }

        /// <summary>
        /// Converts with the invariant culture, so "1.5" with Float gives the double 1.5. Unknown
        /// and other unlisted types throw.
        /// </summary>
        private object Evaluate(object value, DataType dataType)
        {
            if (value == null) return DBNull.Value;
            if (value == DBNull.Value) return DBNull.Value;

            switch (dataType)
            {
                case DataType.DateTime:
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                case DataType.Float:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case DataType.Decimal:
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                case DataType.Integer:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case DataType.Boolean:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case DataType.String:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    throw new ArgumentException(String.Format(SemanticModelDataProvider.Resources.SemanticModelDataProvider.DataTypeIsNotSupports, dataType.ToString()));
            }
        }

        /// <summary>
        /// Infers a type by trying parsers in order: Integer, Float, Decimal, Boolean, DateTime,
        /// then String as the fallback. So "42" gives Integer, "4.2" Float, "true" Boolean and
        /// "abc" String, while null and DBNull give Unknown.
        /// </summary>
        private DataType GetType(object value)
        {
            if (value == null) return DataType.Unknown;
            if (value == DBNull.Value) return DataType.Unknown;

            var parsingText = Convert.ToString(value, CultureInfo.InvariantCulture);

            int intValue;
            if (int.TryParse(parsingText, out intValue))
                return DataType.Integer;

            float doubleValue;
            // A leading sign and a decimal point are allowed, so "-1.5" is Float; thousands
            // separators are not.
            if (float.TryParse(parsingText, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out doubleValue))
                return DataType.Float;

            decimal decimalValue;
            if (decimal.TryParse(parsingText, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out decimalValue))
                return DataType.Decimal;

            bool booleanValue;
            if (bool.TryParse(parsingText, out booleanValue))
                return DataType.Boolean;

            DateTime dateTimeValue;
            if (DateTime.TryParse(parsingText, CultureInfo.InvariantCulture, DateTimeStyles.None,
                out dateTimeValue))
                return DataType.DateTime;
            return DataType.String;
        }

        /// <summary>
        /// Expands a role field into one expression per identifying attribute of the reached
        /// entity. Each is named with RelatedExpressionNameFormat, so field "Customer" and
        /// attribute "Id" give "[Customer.Id (Related field Customer)]". Its path is the select
        /// item's roles followed by the reference's own path.
        /// </summary>
        private static List<Expression> ParseRole(EntityWithPath entityWithPath, SelectItem selectItem)
        {
            if (entityWithPath == null)
                throw new ArgumentNullException(nameof(entityWithPath));

            if (selectItem == null)
                throw new ArgumentNullException(nameof(selectItem));

            var result = new List<Expression>();

            var attributeReferences = entityWithPath.Entity.IdentifyingAttributes;
            var fullName = selectItem.FullName;

            foreach (var reference in attributeReferences)
            {
                string fieldNameForExpression = string.Join(PathSeparator, new[] { fullName, reference.Attribute.Name });
                var expression = new Expression(string.Format(RelatedExpressionNameFormat, fieldNameForExpression, selectItem.FullName),
                    new AttributeReferenceNode(reference.Attribute));

                foreach (var role in entityWithPath.Roles)
                    expression.Path.Add(new RolePathItem(role));
                foreach (var roleItem in reference.Path)
                    expression.Path.Add(roleItem);

                result.Add(expression);
            }

            return result;
        }

        /// <summary>
        /// Matches by exact name and uses the first entity with that name.
        /// </summary>
        private Entity GetBaseEntity(string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
                throw new ArgumentNullException(nameof(entityName));

            var baseEntity = _semanticModel.Entities.FirstOrDefault(e => e.Name == entityName);
            if (baseEntity == null)
                throw new ArgumentException(string.Format(SemanticModelDataProvider.Resources.SemanticModelDataProvider.EntityNotFoundMessage, entityName));

            return baseEntity;
        }

        /// <summary>
        /// Resolves the attribute by name on the last entity and names the expression after the
        /// select item's full name. Aggregate bookkeeping happens here, and Avg companions are
        /// returned through the out list.
        /// </summary>
        private Expression ParseAttribute(Entity entity, SelectItem selectItem, out IReadOnlyList<Expression> additionalAggregateExpressions)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (selectItem == null)
                throw new ArgumentNullException(nameof(selectItem));

            var attributeReference = entity.GetAttributeReferenceByName(selectItem.Name);
            if (attributeReference == null)
                throw new ArgumentException(string.Format(SemanticModelDataProvider.Resources.SemanticModelDataProvider.AttributeNotFoundMessage, selectItem.Name));

            var attribute = attributeReference.Attribute;

            var expressionName = selectItem.FullName;

            // ToList runs the iterator now, so the maps are filled once. A lazy sequence would
            // create fresh expressions on each enumeration, and the role paths added later would
            // then miss the expressions stored in the related map.
            additionalAggregateExpressions = AddAdditionalExpressionForAggregate(expressionName, attribute).ToList();

            return new Expression(expressionName,
                 new AttributeReferenceNode(attributeReference.Attribute));
        }

        /// <summary>
        /// Records the attribute's aggregate under the field name, with the first write kept. An
        /// Avg field also yields Count and Sum expressions from which the average can be derived.
        /// </summary>
        private IEnumerable<Expression> AddAdditionalExpressionForAggregate(string expressionName, Attribute attribute)
        {
            if (string.IsNullOrEmpty(expressionName))
                throw new ArgumentNullException(nameof(expressionName));

            if (attribute == null)
                throw new ArgumentNullException(nameof(attribute));

            var function = GetAggregateFunction(attribute);
            if (!_aggregateFunctionMap.ContainsKey(expressionName))
            {
                _aggregateFunctionMap.Add(expressionName, function);
            }

            // If function is avg, we need store relate sum() and count()
            if (function == AggregateFunction.Avg)
            {
                yield return AddToRelatedExpression(expressionName, attribute, AggregateFunction.Count);
                yield return AddToRelatedExpression(expressionName, attribute, AggregateFunction.Sum);
            }
        }

        /// <summary>
        /// For example, "Avg Price" and "Sum" give "[Avg Price (Related field Sum)]".
        /// </summary>
        private string GetRelatedExpressionName(string expressionName, string relatedFunctionName)
        {
            if (string.IsNullOrEmpty(expressionName))
                throw new ArgumentNullException(nameof(expressionName));

            if (string.IsNullOrEmpty(expressionName))
                throw new ArgumentNullException(nameof(relatedFunctionName));

            return string.Format(RelatedExpressionNameFormat, expressionName, relatedFunctionName);
        }

        /// <summary>
        /// Builds function(attribute.VariationOf), with the argument referencing the variation
        /// source rather than the attribute, named from the field and function. It joins the
        /// field's related list unless a same-named expression is already there, and its function
        /// is recorded once in the aggregate map. The newly built expression is returned either
        /// way.
        /// </summary>
        private Expression AddToRelatedExpression(string expressionName, Attribute attribute, AggregateFunction function)
        {
            if (string.IsNullOrEmpty(expressionName))
                throw new ArgumentNullException(nameof(expressionName));

            if (attribute == null)
                throw new ArgumentNullException(nameof(attribute));

            if (function == AggregateFunction.None)
                throw new ArgumentException(SemanticModelDataProvider.Resources.SemanticModelDataProvider.FunctionIsNotAggregateMessage);

            var functionNode = new FunctionNode(function.ToString());
            functionNode.Arguments.Add(new Expression { Node = new AttributeReferenceNode(attribute.VariationOf) });

            var relatedExpression = new Expression(
                GetRelatedExpressionName(expressionName, functionNode.FunctionName), functionNode);

            if (_relatedExpressionsMap.ContainsKey(expressionName))
            {
                var expressions = _relatedExpressionsMap[expressionName];

                if (expressions.FirstOrDefault(e => e.Name == relatedExpression.Name) == null)
                    expressions.Add(relatedExpression);
            }
            else
            {
                var expressions = new List<Expression> { relatedExpression };

                _relatedExpressionsMap.Add(expressionName, expressions);
            }

            if (!_aggregateFunctionMap.ContainsKey(relatedExpression.Name))
            {
                _aggregateFunctionMap.Add(relatedExpression.Name, function);
            }

            return relatedExpression;
        }

        /// <summary>
        /// Adds each role on the path to the main expression and to every Avg companion, so all of
        /// them are evaluated from the base entity through the same roles.
        /// </summary>
        private Expression ParseAttributeWithPath(EntityWithPath entityWithPath, SelectItem selectItem)
        {
            if (entityWithPath == null)
                throw new ArgumentNullException(nameof(entityWithPath));

            if (selectItem == null)
                throw new ArgumentNullException(nameof(selectItem));

            IReadOnlyList<Expression> additionalExpressions;
            var expression = ParseAttribute(entityWithPath.Entity, selectItem, out additionalExpressions);

            foreach (var role in entityWithPath.Roles)
            {
                expression.Path.Add(new RolePathItem(role));

                foreach (var additionalExpression in additionalExpressions)
                    additionalExpression.Path.Add(new RolePathItem(role));
            }

            return expression;
        }

        /// <summary>
        /// Walks the select item's path from the entity, following one role per segment and
        /// throwing if a segment is not a role. The final name is then an attribute (non-role
        /// result) or a role, whose related entity is returned as a role result. If it is neither,
        /// a non-role result is returned and the name is left to ParseAttribute, which throws when
        /// no attribute reference matches.
        /// </summary>
        private EntityWithPath GetPathAndLastEntity(Entity entity, SelectItem selectItem)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (selectItem == null)
                throw new ArgumentNullException(nameof(selectItem));

            var baseEntity = entity;

            var roles = new List<Role>();

            // A select item naming the base entity itself, bracketed as GetName would write it, is
            // a role field with an empty path.
            if (GetName(baseEntity.Name) == selectItem.FullName)
                return new EntityWithPath(baseEntity, roles, true);

            foreach (var path in selectItem.Path)
            {
                var role = baseEntity.Roles.Find(path);

                if (role == null)
                    throw new ArgumentException(string.Format(
                        SemanticModelDataProvider.Resources.SemanticModelDataProvider.RoleNotFoundMessage, path));

                baseEntity = role.RelatedEntity;

                roles.Add(role);
            }

            if (baseEntity.Attributes.Find(selectItem.Name) != null)
                return new EntityWithPath(baseEntity, roles);

            var roleWithEntity = baseEntity.Roles.Find(selectItem.Name);

            if (roleWithEntity != null)
            {
                roles.Add(roleWithEntity);

                baseEntity = roleWithEntity.RelatedEntity;

                return new EntityWithPath(baseEntity, roles, true);
            }

            return new EntityWithPath(baseEntity, roles);
        }

        /// <summary>
        /// Allows only letters, digits, underscore and space; empty counts as simple.
        /// </summary>
        private bool IsSimpleName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return true;

            return name.All(symbol => Char.IsLetter(symbol) ||
                    Char.IsDigit(symbol) || symbol == Underscore || symbol == Space);
        }

        /// <summary>
        /// Wraps names containing other characters in brackets: "Order Date" stays as it is, while
        /// "Order-Date" becomes "[Order-Date]".
        /// </summary>
        public string GetName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            return !IsSimpleName(name) ? $"[{name}]" : name;
        }
    }
}
