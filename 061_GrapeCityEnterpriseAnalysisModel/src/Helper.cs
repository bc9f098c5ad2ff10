/*
 * Builds the parts of DAX query trees: it maps aggregation enums to function names, forms internal
 * column and value names joined by triple underscores, and assembles elements such as CALCULATE,
 * DATEADD, SUMMARIZE, ADDCOLUMNS, CALCULATETABLE and window functions. Two tree shapes are built:
 * IDaxElement nodes with Elements and DaxExpressionItem nodes with Arguments. Both are linked
 * through AddRelationAndElements or AddRelationAndArguments, which append only non-null children
 * and set each child's Parent. Date columns with a timezone offset are first shifted with DATEADD
 * by hours, then wrapped in a sub-type extraction function. Custom attributes are matched
 * case-insensitively, and extension dictionaries supply the WeekType, NoNeedCheckPath and
 * CustomAttributeExt options.
 */
using System;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// Holds no fields or other state; every member works only on its arguments, so the helpers can
    /// be called in any order and from any builder.
    /// </summary>
    internal static class Helper
    {
        /// <summary>
        /// GetAggregationStringX
        /// </summary>
        /// <param name="aggregationType"></param>
        /// <returns></returns>
        public static string GetAggregationStringX(AggregationMethodEnum aggregationType)
        {
            // Maps an aggregation method to a DAX function name. Any member without a case yields
            // an empty string instead of throwing. CreateFullName(Value) then still builds a name,
            // but it ends in a bare triple underscore.
            switch (aggregationType)
            {
                case AggregationMethodEnum.Sum: return "SUMX";
                case AggregationMethodEnum.Count: return "COUNTX";
                case AggregationMethodEnum.Max: return "MAXX";
                case AggregationMethodEnum.Min: return "MINX";
                case AggregationMethodEnum.Average: return "AVERAGEX";
                case AggregationMethodEnum.DistinctCount: return "DISTINCTCOUNTX";
                case AggregationMethodEnum.FirstValue: return "FIRSTVALUEW";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// GetAggregationStringX
        /// </summary>
        /// <param name="aggregationType"></param>
        /// <returns></returns>
        public static string GetAggregationStringX(ComputationalMethodEnum aggregationType)
        {
            // Same mapping for ComputationalMethodEnum, except that an unmapped member throws
            // AggregationTypeNotSupported instead of returning an empty string. Callers that put
            // the result straight into a function element therefore never get an empty function
            // name.
            switch (aggregationType)
            {
                case ComputationalMethodEnum.Sum: return "SUMX";
                case ComputationalMethodEnum.Count: return "COUNTX";
                case ComputationalMethodEnum.Max: return "MAXX";
                case ComputationalMethodEnum.Min: return "MINX";
                case ComputationalMethodEnum.Average: return "AVERAGEX";
                case ComputationalMethodEnum.DistinctCount: return "DISTINCTCOUNTX";
                default: throw Exceptions.AggregationTypeNotSupported();
            }
        }
        /// <summary>
        /// Maps a computational method to the window function name passed to
        /// CreateWindowFunctionElement. The DistinctCount label falls into default, so it throws
        /// AggregationTypeNotSupported like any unlisted member.
        /// </summary>
        public static string GetWindowFunctionName(ComputationalMethodEnum aggregationType)
        {
            switch (aggregationType)
            {
                case ComputationalMethodEnum.Sum: return "SUMW";
                case ComputationalMethodEnum.Count: return "COUNTW";
                case ComputationalMethodEnum.Max: return "MAXW";
                case ComputationalMethodEnum.Min: return "MINW";
                case ComputationalMethodEnum.Average: return "AVGW";
                case ComputationalMethodEnum.DistinctCount:
                default: throw Exceptions.AggregationTypeNotSupported();
            }
        }

        /// <summary>
        /// AddIfNotNull
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exp"></param>
        public static void AddIfNotNull(List<DaxExpressionItem> list, DaxExpressionItem exp)
        {
            // Appends only a non-null item, so optional children passed to the AddRelation helpers
            // are left out of the argument list rather than stored as null entries.
            if (exp != null)
            {
                list.Add(exp);
            }
        }
        /// <summary>
        /// AddIfNotNull
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exp"></param>
        public static void AddIfNotNull(List<IDaxElement> list, IDaxElement exp)
        {
            // Twin of the method above for IDaxElement lists; the Elements-based builders rely on
            // it to drop optional children such as absent filters.
            if (exp != null)
            {
                list.Add(exp);
            }
        }

        /// <summary>
        /// AddRangeIfNotNull
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exps"></param>
        public static void AddRangeIfNotNull(List<DaxExpressionItem> list, IEnumerable<DaxExpressionItem> exps)
        {
            // A null or empty sequence is ignored. The Any check enumerates the sequence once and
            // AddRange enumerates it again, so a lazily built sequence runs its query twice.
            if (exps != null && exps.Any())
            {
                list.AddRange(exps);
            }
        }

        /// <summary>
        /// AddRangeIfNotNull
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exps"></param>
        public static void AddRangeIfNotNull(List<IDaxElement> list, IEnumerable<IDaxElement> exps)
        {
            // Same rule for IDaxElement sequences: null or empty input leaves the list untouched.
            if (exps != null && exps.Any())
            {
                list.AddRange(exps);
            }
        }

        /// <summary>
        /// AddParentIfNotNull
        /// </summary>
        /// <param name="current"></param>
        /// <param name="parent"></param>
        public static void AddParentIfNotNull(DaxExpressionItem current, DaxExpressionItem parent)
        {
            // Sets the back-link from child to parent. A null child is skipped, so callers can
            // pass optional children without checking them first; the parent itself may be null.
            if (current != null)
            {
                current.Parent = parent;
            }
        }

        /// <summary>
        /// AddParentIfNotNull
        /// </summary>
        /// <param name="current"></param>
        /// <param name="parent"></param>
        public static void AddParentIfNotNull(IDaxElement current, IDaxElement parent)
        {
            // Assigns only the child's Parent. The parent's Elements list is filled separately by
            // AddIfNotNull, so both calls are needed to link a child fully.
            if (current != null)
            {
                current.Parent = parent;
            }
        }

        /// <summary>
        /// AddParentIfNotNull
        /// </summary>
        /// <param name="currents"></param>
        /// <param name="parent"></param>
        public static void AddParentIfNotNull(IEnumerable<DaxExpressionItem> currents, DaxExpressionItem parent)
        {
            if (currents != null)
            {
                // Materializes the sequence before walking it. Each member goes through the
                // single-item overload, so null members inside a non-null sequence are skipped
                // rather than throwing.
                currents.ToList().ForEach(current =>
                {
                    AddParentIfNotNull(current, parent);
                });
            }
        }

        /// <summary>
        /// AddParentIfNotNull
        /// </summary>
        /// <param name="currents"></param>
        /// <param name="parent"></param>
        public static void AddParentIfNotNull(IEnumerable<IDaxElement> currents, IDaxElement parent)
        {
            if (currents != null)
            {
                // Same walk for IDaxElement sequences; a null sequence does nothing.
                currents.ToList().ForEach(current =>
                {
                    AddParentIfNotNull(current, parent);
                });
            }
        }

        /// <summary>
        /// AddRelationAndArguments
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="arguments"></param>
        public static void AddRelationAndArguments(this DaxExpressionItem parent, params DaxExpressionItem[] arguments)
        {
            // For each argument, the list append and the Parent assignment happen together, which
            // keeps the downward Arguments list and the upward Parent link consistent. Order is
            // kept: calling with (a, b) appends a and then b. A null argument is skipped in both
            // steps.
            foreach (var argument in arguments)
            {
                AddIfNotNull(parent.Arguments, argument);
                AddParentIfNotNull(argument, parent);
            }
        }

        /// <summary>
        /// AddRelationAndElements
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="arguments"></param>
        public static void AddRelationAndElements(this IDaxElement parent, params IDaxElement[] arguments)
        {
            // Elements counterpart used by every IDaxElement builder here. Because this is a
            // params method, a single IDaxElement variable that holds null arrives as a one-item
            // array containing null, and it is dropped. Callers can therefore pass optional
            // filters directly.
            foreach (var argument in arguments)
            {
                AddIfNotNull(parent.Elements, argument);
                AddParentIfNotNull(argument, parent);
            }
        }

        /// <summary>
        /// AddRelationAndArguments
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="arguments"></param>
        public static void AddRelationAndArguments(this DaxExpressionItem parent, params IEnumerable<DaxExpressionItem>[] arguments)
        {
            // Each argument is a whole sequence. Its members are appended in order after those of
            // the previous sequence, and every member gets the parent; null or empty sequences add
            // nothing.
            foreach (var argument in arguments)
            {
                AddRangeIfNotNull(parent.Arguments, argument);
                AddParentIfNotNull(argument, parent);
            }
        }

        /// <summary>
        /// AddRelationAndElements
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="arguments"></param>
        public static void AddRelationAndElements(this IDaxElement parent, params IEnumerable<IDaxElement>[] arguments)
        {
            // Chosen when callers pass IEnumerable<IDaxElement> values, such as the group-by list
            // in CreateSummarize or new[] { calcFilterTable } in GetUserDefinedMeasureExpression.
            // A null sequence is skipped both for the append and for the parent assignment.
            foreach (var argument in arguments)
            {
                AddRangeIfNotNull(parent.Elements, argument);
                AddParentIfNotNull(argument, parent);
            }
        }

        /// <summary>
        /// ConvertComputationalValueToValue
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Value ConvertComputationalValueToValue(ComputationalValue value)
        {
            // Keeps the column and converts the computational method. A method outside the six
            // mapped ones throws AggregationTypeNotSupported inside the conversion, before any
            // Value is created.
            return ConvertComputationalValueToValue(value, Helper.ConvertComputationalTypeToAggregationType(value.AggregationType));
        }

        /// <summary>
        /// ConvertComputationalValueToValue
        /// </summary>
        /// <param name="value"></param>
        /// <param name="specialType"></param>
        /// <returns></returns>
        public static Value ConvertComputationalValueToValue(ComputationalValue value, AggregationMethodEnum specialType)
        {
            // Takes the Column from value and the given aggregation type, so a caller can override
            // the type that value.AggregationType would give.
            return new Value { Column = value.Column, AggregationType = specialType };
        }

        /// <summary>
        /// ConvertComputationalTypeToAggregationType
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static AggregationMethodEnum ConvertComputationalTypeToAggregationType(ComputationalMethodEnum type)
        {
            // One-to-one mapping of the six members shared by both enums. Any other
            // ComputationalMethodEnum member throws, so a new member must get a case here or every
            // conversion of it fails.
            switch (type)
            {
                case ComputationalMethodEnum.Average:
                    return AggregationMethodEnum.Average;
                case ComputationalMethodEnum.Count:
                    return AggregationMethodEnum.Count;
                case ComputationalMethodEnum.DistinctCount:
                    return AggregationMethodEnum.DistinctCount;
                case ComputationalMethodEnum.Max:
                    return AggregationMethodEnum.Max;
                case ComputationalMethodEnum.Min:
                    return AggregationMethodEnum.Min;
                case ComputationalMethodEnum.Sum:
                    return AggregationMethodEnum.Sum;
                default:
                    throw Exceptions.AggregationTypeNotSupported();
            }
        }

        /// <summary>
        /// Only Average, Count, Sum, Max and Min are accepted. Every other accumulation type throws
        /// AggregationTypeNotSupported, so DistinctCount can never come out of this conversion.
        /// </summary>
        public static ComputationalMethodEnum ConvertAccumulationTypeToComputationalMethodType(AccumulationTypeEnum type)
        {
            switch (type)
            {
                case AccumulationTypeEnum.Average:
                    return ComputationalMethodEnum.Average;
                case AccumulationTypeEnum.Count:
                    return ComputationalMethodEnum.Count;
                case AccumulationTypeEnum.Sum:
                    return ComputationalMethodEnum.Sum;
                case AccumulationTypeEnum.Max:
                    return ComputationalMethodEnum.Max;
                case AccumulationTypeEnum.Min:
                    return ComputationalMethodEnum.Min;
                default:
                    throw Exceptions.AggregationTypeNotSupported();
            }
        }

        /// <summary>
        /// Builds a function element named functionName whose Elements are the parameters in order,
        /// with null parameters dropped. For example, ("MAXX", table, expr) gives a two-argument
        /// call, and a null expr would leave a one-argument call.
        /// </summary>
        public static IDaxElement CreateFunctionDaxExpressionElement(string functionName, params IDaxElement[] parameters)
        {
            var element = new DaxExpressionElement(JsonDaxExpressionType.Function, functionName);
            Helper.AddRelationAndElements(element, parameters);
            return element;
        }

        /// <summary>
        /// Interleaves names with their expressions for DAX argument lists of the form name,
        /// expression, name, expression. Example: names [n1, n2] and expressions [e1, e2] yield
        /// [n1, e1, n2, e2]. If either input is null or empty, it returns null, which the
        /// AddRelation helpers ignore when they are given that result.
        /// </summary>
        public static List<IDaxElement> MixTwoList(IEnumerable<IDaxElement> namesEnumerable, IEnumerable<IDaxElement> expressionsEnumerable)
        {
            if (namesEnumerable != null && namesEnumerable.Any() && expressionsEnumerable != null && expressionsEnumerable.Any())
            {
                var namesList = namesEnumerable.ToList();
                var expressionsList = expressionsEnumerable.ToList();
                // Lengths must match pairwise; a mismatch throws rather than dropping or
                // misaligning entries.
                if (namesList.Count != expressionsList.Count)
                {
                    throw Exceptions.NamesAndExpressionsAmountInconsistentException();
                }
                var elements = new List<IDaxElement>();
                for (int i = 0; i < namesList.Count; i++)
                {
                    elements.Add(namesList[i]);
                    elements.Add(expressionsList[i]);
                }
                return elements;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Merges two lists that are each laid out as consecutive pairs: one pair from the first
        /// list, then the pair at the same position from the second. Only lists[0] and lists[1] are
        /// read, and only when every list in the array has the same count; otherwise null is
        /// returned.
        /// </summary>
        public static List<IDaxElement> MixDimensionsAndOrders(List<IDaxElement>[] lists)
        {
            if (lists != null && lists.Any())
            {
                if (lists.Select(x => x.Count).Distinct().Count() == 1)
                {
                    var elements = new List<IDaxElement>();
                    var onedList = lists[0];
                    var otherList = lists[1];
                    // Steps two at a time, and the i + 1 < Count test stops before an unpaired
                    // last item. Example: [a, b, c, d] and [w, x, y, z] give [a, b, w, x, c, d, y,
                    // z]. With three items each, the third item of each list is left out.
                    for (var i = 0; i + 1 < onedList.Count; i += 2)
                    {
                        elements.Add(onedList[i]);
                        elements.Add(onedList[i + 1]);
                        elements.Add(otherList[i]);
                        elements.Add(otherList[i + 1]);
                    }
                    return elements;
                }
            }
            return null;
        }

        public static bool Equal(string left, string right)
        {
            // Case-insensitive comparison using the current culture, so "Sales" and "SALES" count
            // as the same name when custom attributes are matched to columns.
            return left.Equals(right, StringComparison.CurrentCultureIgnoreCase);
        }
        /// <summary>
        /// Compares only the table name and the column id, ignoring SubColumnType and
        /// IsCustomAttribute, with case-sensitive ordinal string equality. A null c2 matches only a
        /// null c1.
        /// </summary>
        public static bool ColumnEqual(Column c1, Column c2)
        {
            if (c2 == null)
            {
                return c1 == null;
            }
            return c1.TableName.Equals(c2.TableName) && c1.ColumnId.Equals(c2.ColumnId);
        }

        /// <summary>
        /// Stricter than ColumnEqual: the sub type and the custom-attribute flag must also match,
        /// and a null c2 never matches.
        /// </summary>
        public static bool ColumnExactEqual(Column c1, Column c2)
        {
            if (c2 == null)
            {
                return false;
            }
            return c1.TableName.Equals(c2.TableName) && c1.ColumnId.Equals(c2.ColumnId) && c1.SubColumnType == c2.SubColumnType && c1.IsCustomAttribute == c2.IsCustomAttribute;
        }

        /// <summary>
        /// Returns the suffix used in internal column names. None gives an empty string; any other
        /// member gives a triple underscore followed by the enum member name, so Week gives
        /// "___Week".
        /// </summary>
        public static string GetSubType(SubColumnTypeEnum type)
        {
            if (type == SubColumnTypeEnum.None)
            {
                return string.Empty;
            }
            else
            {
                return string.Format("{0}{1}", "___", type);
            }
        }

        /// <summary>
        /// Builds the internal name TableName___ColumnId plus the sub-type suffix. Example: table
        /// Orders, column Date and sub type Week give "Orders___Date___Week"; sub type None gives
        /// "Orders___Date".
        /// </summary>
        public static string CreateFullName(Column column)
        {
            return column.TableName + "___" + column.ColumnId + GetSubType(column.SubColumnType);
        }

        /// <summary>
        /// Extends the column name with the aggregation function name and, when supplied,
        /// otherInfo, each joined by a triple underscore. Example: Orders, Amount, None, Sum and
        /// otherInfo "p" give "Orders___Amount___SUMX___p". An aggregation type with no mapping
        /// leaves the name ending in "___".
        /// </summary>
        public static string CreateFullName(Value value, string otherInfo = null)
        {
            var name = value.Column.TableName + "___" + value.Column.ColumnId + GetSubType(value.Column.SubColumnType) + "___" + Helper.GetAggregationStringX(value.AggregationType);
            if (!string.IsNullOrEmpty(otherInfo))
            {
                return name + "___" + otherInfo;
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// Unlike CreateFullName, always writes the sub type, so None appears literally, as in
        /// "Orders___Date___None".
        /// </summary>
        public static string CreateFullNameWithSubType(Column column)
        {
            return $"{column.TableName}___{column.ColumnId}___{column.SubColumnType}";
        }

        /// <summary>
        /// Wraps the internal full name in DaxWordTable's square-bracket tokens. The result refers
        /// to a column by its internal name rather than by table and column.
        /// </summary>
        public static string CreateFullNameExpressionText(Column column)
        {
            return DaxWordTable.LeftSquareBracket + CreateFullName(column) + DaxWordTable.RightSquareBracket;
        }

        /// <summary>
        /// With no timezone offset, writes the table between single-quote tokens, then the column
        /// id plus the sub-type suffix between square-bracket tokens; the suffix is empty for None.
        /// With any nonzero offset, the sub type is appended through ToString in every case, so a
        /// column with sub type None gets the suffix ___None.
        /// </summary>
        public static string CreateTableColumnUnderSubTypeText(Column column)
        {
            if (column.TimezoneOffset==0)
            {
                return DaxWordTable.SingleQuote + column.TableName + DaxWordTable.SingleQuote + DaxWordTable.LeftSquareBracket + column.ColumnId + GetSubType(column.SubColumnType) + DaxWordTable.RightSquareBracket;
            }
            else
            {
                return DaxWordTable.SingleQuote + column.TableName + DaxWordTable.SingleQuote + DaxWordTable.LeftSquareBracket + column.ColumnId + "___" + column.SubColumnType.ToString() + DaxWordTable.RightSquareBracket;
            }
        }

        /// <summary>
        /// Returns the raw column id, or an empty string when it is null, without the table or the
        /// sub type.
        /// </summary>
        public static string CreateColumnName(Column column)
        {
            return column.ColumnId ?? "";
        }

        /// <summary>
        /// Writes the table between single-quote tokens, followed by the column id between
        /// square-bracket tokens. SubColumnType is ignored here because the expression builders
        /// below apply it as a wrapping function instead.
        /// </summary>
        public static string CreateTableColumnNameWithoutSubTypeExpressionText(Column column)
        {
            return DaxWordTable.SingleQuote + column.TableName + DaxWordTable.SingleQuote + DaxWordTable.LeftSquareBracket + column.ColumnId + DaxWordTable.RightSquareBracket; ;
        }

        /// <summary>
        /// Writes only the column id between square-bracket tokens, without the table name.
        /// </summary>
        public static string CreateColumnGroupByColumnNameOrExpression(Column column)
        {
            return DaxWordTable.LeftSquareBracket + column.ColumnId + DaxWordTable.RightSquareBracket;
        }
        /// <summary>
        /// QuoteName
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string QuoteName(string name, string quote)
        {
            // Puts the same quote token on both sides of the name; nothing inside the name is
            // changed.
            return quote + name + quote;
        }

        public static CustomAttributeExt GetCustomAttribute(List<CustomAttributeExt> customAttributes, Column column)
        {
            // Takes the first custom attribute whose table and column id match the column,
            // ignoring case. A missing entry throws AttributeNotFound rather than returning null,
            // so each caller below uses the result directly.
            var customAttribute = customAttributes.FirstOrDefault(x => Equal(x.TableName, column.TableName) && Equal(x.ColumnId, column.ColumnId));
            if (customAttribute == null)
            {
                throw Exceptions.AttributeNotFound();
            }
            return customAttribute;
        }

        /// <summary>
        /// Builds CALCULATE(measure, filterExpression, calcFilterTable..., removeFilters) for a
        /// custom attribute of type Measure. A matching attribute of any other type throws the same
        /// AttributeNotFound as a missing one.
        /// </summary>
        public static IDaxElement GetUserDefinedMeasureExpression(List<CustomAttributeExt> customAttributes, Column column,
            IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilterTable, IDaxElement removeFilters)
        {
            CustomAttributeExt customAttribute = GetCustomAttribute(customAttributes, column);
            if (customAttribute.Type == CustomAttributeTypeEnum.Measure)
            {
                var exp = customAttribute.Expression;
                var expression = new DaxExpressionElement(JsonDaxExpressionType.UserDefined, exp);
                // 构建VAR计算表达式
                if (exp.DefineStatements?.VarDefineStatements?.Any() == true)
                {
                    // Each VAR definition is wrapped as its own user-defined element and stored on
                    // the measure element under the variable's name, so the variables stay
                    // attached to the expression that declares them.
                    foreach (var statement in exp.DefineStatements.VarDefineStatements.Select(x => (x.Key, x.Value.Expression)))
                    {
                        var thisExpression = new DaxExpressionElement(JsonDaxExpressionType.UserDefined, statement.Item2);
                        expression.DaxVarElements.Add(statement.Item1, thisExpression);
                    }
                }

                // Argument order matters: the measure expression goes first and the filters
                // follow. Null pieces are dropped by the helpers, so with no filters at all the
                // result is CALCULATE(measure).
                var calcute = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATE");
                Helper.AddRelationAndElements(calcute, expression);
                Helper.AddRelationAndElements(calcute, filterExpression);
                // Wrapping calcFilterTable in an array selects the sequence overload. That
                // overload appends each filter table as a separate argument and skips a null
                // sequence.
                Helper.AddRelationAndElements(calcute, new[] { calcFilterTable });
                Helper.AddRelationAndElements(calcute, removeFilters);
                return calcute;
            }
            throw Exceptions.AttributeNotFound();
        }

        public static void ValidateCalculatedColumn(DaxExpressionItem exp)
        {
        }

        /// <summary>
        /// Wraps an existing expression item as an exact table-column group-by element.
        /// </summary>
        public static IDaxElement CreateGroupByColumnNameElement(DaxExpressionItem exp)
        {
            return new DaxGroupByColumnNameElement(JsonDaxGroupByColumnNameType.Table_Column_Exact, exp);
        }

        /// <summary>
        /// Same as above, but starts from raw text, which becomes a Name item.
        /// </summary>
        public static IDaxElement CreateGroupByColumnNameElement(string expValue)
        {
            var expItem = new DaxExpressionItem(expValue, DaxExpressionType.Name);
            return new DaxGroupByColumnNameElement(JsonDaxGroupByColumnNameType.Table_Column_Exact, expItem);
        }

        /// <summary>
        /// Applies a date offset to a calculated column, starting from the user-defined Column
        /// expression found for the offset's Subdate. With no Subdate timezone offset, the result
        /// is Extract(DATEADD(expr, -Offset, subdate type)). Otherwise, expr is first shifted by
        /// columnTimezoneOffset hours. The zero test reads Subdate's own offset, but the shift
        /// amount comes from columnTimezoneOffset.
        /// </summary>
        public static IDaxElement GetUserDefinedCalculateColumnExpressionForDateOffsetValue(List<CustomAttributeExt> customAttributes,
            int columnTimezoneOffset, SubColumnTypeEnum columnSubColumnType, DateOffsetValue dateOffset, IReadOnlyDictionary<string, object> extensionInfo)
        {
            var expression = Helper.GetUserDefinedCalculateColumnExpression(customAttributes, dateOffset.Options.Subdate);
            if (dateOffset.Options.Subdate.TimezoneOffset==0)
            {
                return CreateDateAddFun(expression, dateOffset.Options.Offset, dateOffset.Options.Subdate.SubColumnType.ToString(), columnSubColumnType, extensionInfo);
            }
            else
            {
                return CreateDateAddFun(CreateDateAddFun(expression, columnTimezoneOffset, SubColumnTypeEnum.Hour.ToString(), SubColumnTypeEnum.None, extensionInfo),
                    dateOffset.Options.Offset,
                    dateOffset.Options.Subdate.SubColumnType.ToString(), columnSubColumnType, extensionInfo);
            }
        }
        /// <summary>
        /// Returns the parsed definition of a Column-type custom attribute as a user-defined
        /// element that carries its VAR definitions. Unlike the measure version, it is not wrapped
        /// in CALCULATE, and an attribute of another type throws AttributeNotFound.
        /// </summary>
        public static IDaxElement GetUserDefinedCalculateColumnExpression(List<CustomAttributeExt> customAttributes, Column column)
        {
            CustomAttributeExt customAttribute = GetCustomAttribute(customAttributes, column);
            if (customAttribute.Type == CustomAttributeTypeEnum.Column)
            {
                var exp = customAttribute.Expression;
                ValidateCalculatedColumn(exp);
                var expression = new DaxExpressionElement(JsonDaxExpressionType.UserDefined, exp);

                // 构建VAR计算表达式
                if (exp.DefineStatements?.VarDefineStatements?.Any() == true)
                {
                    foreach (var statement in exp.DefineStatements.VarDefineStatements.Select(x => (x.Key, x.Value.Expression)))
                    {
                        var thisExpression = new DaxExpressionElement(JsonDaxExpressionType.UserDefined, statement.Item2);
                        expression.DaxVarElements.Add(statement.Item1, thisExpression);
                    }
                }

                return expression;
            }
            throw Exceptions.AttributeNotFound();
        }

        /// <summary>
        /// GetUserDefinedExpressionForFilter
        /// </summary>
        /// <param name="customAttributes"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public static DaxExpressionItem GetUserDefinedExpressionForFilter(List<CustomAttributeExt> customAttributes, Column column)
        {
            // Returns the attribute's parsed DaxExpressionItem itself, with no wrapping element
            // and no VAR elements, for building expressions on the item tree.
            CustomAttributeExt customAttribute = GetCustomAttribute(customAttributes, column);
            if (customAttribute.Type == CustomAttributeTypeEnum.Column)
            {
                var exp = customAttribute.Expression;
                ValidateCalculatedColumn(exp);
                return customAttribute.Expression;
            }
            throw Exceptions.AttributeNotFound();
        }

        /// <summary>
        /// Builds DATEADD(exp, -offset, type), so the sign is flipped: offset 8 with type Hour
        /// becomes DATEADD(exp, -8, Hour). When extractType is not None, the result is wrapped in
        /// the extraction function from GetSubColumnTypeStr. For Week this gives
        /// WEEKNUM(DATEADD(...), firstDay), where firstDay is 1 when extensionInfo is null.
        /// </summary>
        public static IDaxElement CreateDateAddFun(IDaxElement exp, int offset, string type, SubColumnTypeEnum extractType, IReadOnlyDictionary<string, object> extensionInfo)
        {
            var dateAdd = new DaxExpressionElement(JsonDaxExpressionType.Function, "DATEADD");
            Helper.AddRelationAndElements(dateAdd,
               exp,
                new DaxExpressionElement(JsonDaxExpressionType.Constant, (-offset)),
                new DaxExpressionElement(JsonDaxExpressionType.Constant, type));
            if (extractType == SubColumnTypeEnum.None)
            {
                return dateAdd;
            }
            else
            {
                var noe = new DaxExpressionElement(JsonDaxExpressionType.Function, GetSubColumnTypeStr(extractType));
                if (extractType == SubColumnTypeEnum.Week)
                {
                    var firstDay = new DaxExpressionElement(JsonDaxExpressionType.Constant, GetFirstDayNumberOfWeek(extensionInfo));
                    Helper.AddRelationAndElements(noe, dateAdd, firstDay);
                }
                else
                {
                    Helper.AddRelationAndElements(noe, dateAdd);
                }
                return noe;
            }
        }

        /// <summary>
        /// Same construction on the DaxExpressionItem tree, using Arguments instead of Elements, so
        /// item-based expressions get the same sign flip and week numbering.
        /// </summary>
        public static DaxExpressionItem CreateDateAddFunExpression(DaxExpressionItem exp, int offset, string type, SubColumnTypeEnum extractType, IReadOnlyDictionary<string, object> extensionInfo)
        {
            var dateAdd = new DaxExpressionItem("DATEADD", DaxExpressionType.Function);
            Helper.AddRelationAndArguments(dateAdd,
               exp,
                new DaxExpressionItem(-offset),
                new DaxExpressionItem(type));
            if (extractType == SubColumnTypeEnum.None)
            {
                return dateAdd;
            }
            else
            {
                var noe = new DaxExpressionItem(GetSubColumnTypeStr(extractType), DaxExpressionType.Function);
                if (extractType == SubColumnTypeEnum.Week)
                {
                    var firstDay = new DaxExpressionItem(GetFirstDayNumberOfWeek(extensionInfo));
                    Helper.AddRelationAndArguments(noe, dateAdd, firstDay);
                }
                else
                {
                    Helper.AddRelationAndArguments(noe, dateAdd);
                }
                return noe;
            }
        }

        /// <summary>
        /// GetOriginalColumnExpressionElement
        /// </summary>
        /// <param name="column"></param>
        /// <param name="isASC"></param>
        /// <param name="extensionInfo"></param>
        /// <returns></returns>
        public static IDaxElement GetOriginalColumnExpressionElement(Column column, IReadOnlyDictionary<string, object> extensionInfo = null, bool isASC = true, bool useColumnFilter = false)
        {
            // Four cases. With no sub type and no offset, the result is the bare column. With no
            // sub type but an offset, it is DATEADD(column, -offset, Hour) with no extraction.
            // With a sub type and no offset, it is Sub(column), or WEEKNUM(column, firstDay) for
            // Week. With both, the extraction is applied to the shifted value. isASC is stored on
            // the inner name item.
            if (column.SubColumnType == SubColumnTypeEnum.None)
            {
                var exp = new DaxExpressionItem(CreateTableColumnNameWithoutSubTypeExpressionText(column), DaxExpressionType.Name) { IsASC = isASC };
                var columnExp = new DaxExpressionElement(JsonDaxExpressionType.Table_Column, exp);
                //是否调整时区
                if (column.TimezoneOffset==0)
                {
                    return columnExp;
                }
                else
                {
                    return CreateDateAddFun(columnExp, column.TimezoneOffset, SubColumnTypeEnum.Hour.ToString(), column.SubColumnType, extensionInfo);
                }
            }
            else
            {
                var exp = new DaxExpressionItem(CreateTableColumnNameWithoutSubTypeExpressionText(column), DaxExpressionType.Name) { IsASC = isASC };
                var columnExp = new DaxExpressionElement(JsonDaxExpressionType.Table_Column, exp);
                //是否调整时区
                if (column.TimezoneOffset==0)
                {
                    var subElement = new DaxExpressionElement(JsonDaxExpressionType.Function, GetSubColumnTypeStr(column.SubColumnType));
                    if (column.SubColumnType == SubColumnTypeEnum.Week)
                    {
                        var firstDay = new DaxExpressionElement(JsonDaxExpressionType.Constant, GetFirstDayNumberOfWeek(extensionInfo));
                        Helper.AddRelationAndElements(subElement, columnExp, firstDay);
                    }
                    else
                    {
                        Helper.AddRelationAndElements(subElement, columnExp);
                    }

                    return subElement;
                }
                else
                {
                    // Shift and extraction happen in one call: CreateDateAddFun shifts by hours
                    // and then wraps the result in the extraction for column.SubColumnType. For
                    // example, offset 8 and Week give WEEKNUM(DATEADD(col, -8, Hour), firstDay).
                    return CreateDateAddFun(columnExp, column.TimezoneOffset, SubColumnTypeEnum.Hour.ToString(), column.SubColumnType, extensionInfo);
                }

            }
        }

        /// <summary>
        /// Builds the offset expression from the table column named by dateOffset.Options.Subdate.
        /// Example: a nonzero Subdate offset, columnTimezoneOffset 8, Offset 1, Subdate type Week
        /// and columnSubColumnType Week give WEEKNUM(DATEADD(DATEADD(col, -8, Hour), -1, Week),
        /// firstDay). If columnSubColumnType is None, no extraction wraps the result.
        /// </summary>
        public static IDaxElement GetDateOffsetValueExpressionElement(int columnTimezoneOffset, SubColumnTypeEnum columnSubColumnType
            , IReadOnlyDictionary<string, object> extensionInfo, DateOffsetValue dateOffset)
        {
            //偏移量列的子列类型必须与原始列的类型一致，所以不用比较列的子类型
            //其子列的时区标记需要经过比较
            if (dateOffset.Options.Subdate.TimezoneOffset == 0)
            {
                var exp = new DaxExpressionItem(CreateTableColumnNameWithoutSubTypeExpressionText(dateOffset.Options.Subdate), DaxExpressionType.Name);
                return CreateDateAddFun(new DaxExpressionElement(JsonDaxExpressionType.Table_Column, exp), dateOffset.Options.Offset,
                    dateOffset.Options.Subdate.SubColumnType.ToString(), columnSubColumnType, extensionInfo);
            }
            else
            {
                var exp = new DaxExpressionItem(CreateTableColumnNameWithoutSubTypeExpressionText(dateOffset.Options.Subdate), DaxExpressionType.Name);
                return CreateDateAddFun(CreateDateAddFun(new DaxExpressionElement(JsonDaxExpressionType.Table_Column, exp),
                    columnTimezoneOffset, SubColumnTypeEnum.Hour.ToString(), SubColumnTypeEnum.None, extensionInfo), dateOffset.Options.Offset,
                    dateOffset.Options.Subdate.SubColumnType.ToString(), columnSubColumnType, extensionInfo);
            }
        }

        /// <summary>
        /// CreateAttributeDaxExpressionElement
        /// </summary>
        /// <param name="expStr"></param>
        /// <param name="isASC"></param>
        /// <returns></returns>
        public static IDaxElement CreateAttributeDaxExpressionElement(string expStr, bool isASC = true)
        {
            // Wraps a Name item that carries the sort direction as a Column element. expStr is
            // used unchanged as the item text.
            var attribute = new DaxExpressionItem(expStr, DaxExpressionType.Name) { IsASC = isASC };
            return new DaxExpressionElement(JsonDaxExpressionType.Column, attribute);
        }



        /// <summary>
        /// CreateSummarize
        /// SUMMARIZE ( <table>, [<groupBy_ColumnName>[, <groupBy_ColumnName>]…[, <name>, <expression>]…] )
        /// Example:SUMMARIZE(DailySales, DailySales[Order Date], DailySales[CustomerKey], DailySales[ProductKey], "Sales per Customer", SUM(DailySales[SalesAmount]))
        /// </summary>
        /// <param name="table"></param>
        /// <param name="groupbyColumns"></param>
        /// <param name="nameAndExpressions"></param>
        /// <returns></returns>
        public static IDaxElement CreateSummarize(IDaxElement table, IEnumerable<IDaxElement> groupbyColumns,
            params IEnumerable<IDaxElement>[] nameAndExpressions)
        {
            // Arguments are appended as the table, then the group-by columns, then each
            // name/expression sequence in order, which matches SUMMARIZE's positional layout. A
            // null table, a null group-by list or a null sequence simply leaves that part out.
            var element = new DaxTableElement(JsonTableType.Expression, "SUMMARIZE");

            Helper.AddRelationAndElements(element, table);
            Helper.AddRelationAndElements(element, groupbyColumns);
            for (var i = 0; i < nameAndExpressions.Length; i++)
            {
                Helper.AddRelationAndElements(element, nameAndExpressions[i]);
            }
            return element;
        }

        /// <summary>
        /// CreateExpressionElement
        /// </summary>
        /// <param name="func"></param>
        /// <param name="column"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IDaxElement CreateExpressionElement(Func<Column, string> func, Column column, JsonDaxExpressionType type)
        {
            // func chooses the text form, such as CreateFullNameExpressionText or
            // CreateTableColumnNameWithoutSubTypeExpressionText. type chooses the element kind
            // that wraps the resulting Name item.
            var exp = new DaxExpressionItem(func(column), DaxExpressionType.Name);
            return new DaxExpressionElement(type, exp);
        }

        /// <summary>
        /// GetOriginalColumnExpression
        /// </summary>
        /// <param name="column"></param>
        /// <param name="extensionInfo"></param>
        /// <returns></returns>
        public static DaxExpressionItem GetOriginalColumnExpression(Column column, IReadOnlyDictionary<string, object> extensionInfo)
        {
            // Item-tree counterpart of GetOriginalColumnExpressionElement, without timezone
            // handling. A sub type wraps the column in its extraction function, with a first-day
            // argument for Week; otherwise the bare column name item is returned. No sort
            // direction is set.
            if (column.SubColumnType != SubColumnTypeEnum.None)
            {
                var exp = new DaxExpressionItem(GetSubColumnTypeStr(column.SubColumnType), DaxExpressionType.Function);
                var columnExp = new DaxExpressionItem(CreateTableColumnNameWithoutSubTypeExpressionText(column), DaxExpressionType.Name);
                if (column.SubColumnType == SubColumnTypeEnum.Week)
                {
                    var firstDay = new DaxExpressionItem(GetFirstDayNumberOfWeek(extensionInfo));
                    Helper.AddRelationAndArguments(exp, columnExp, firstDay);
                }
                else
                {
                    Helper.AddRelationAndArguments(exp, columnExp);
                }
                return exp;
            }
            else
            {
                return new DaxExpressionItem(CreateTableColumnNameWithoutSubTypeExpressionText(column), DaxExpressionType.Name);
            }
        }


        /// <summary>
        /// GetValueExpression
        /// </summary>
        /// <param name="aggrTypeStr"></param>
        /// <param name="table"></param>
        /// <param name="expression"></param>
        /// <param name="removeFilters"></param>
        /// <returns></returns>
        public static IDaxElement GetValueExpression(string aggrTypeStr, IDaxElement table,
            IDaxElement expression, IDaxElement removeFilters = null)
        {
            // Produces CALCULATE(aggr(table, expression), removeFilters), with aggr taken from a
            // name such as "SUMX" from GetAggregationStringX. A null removeFilters is dropped,
            // giving CALCULATE(SUMX(table, expression)).
            var calcuate = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATE");
            var noe = new DaxExpressionElement(JsonDaxExpressionType.Function, aggrTypeStr);
            Helper.AddRelationAndElements(noe, table, expression);
            Helper.AddRelationAndElements(calcuate, noe);
            Helper.AddRelationAndElements(calcuate, removeFilters);
            return calcuate;
        }

        /// <summary>
        /// CreateFullColumnNameElement
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public static IDaxElement CreateFullColumnNameElement(Column column, string otherInfo = null)
        {
            // Puts the internal name between double-quote tokens as a string literal. otherInfo is
            // appended directly with no separator, unlike CreateFullName(Value), and a null
            // otherInfo adds nothing.
            var exp = new DaxExpressionItem(Helper.QuoteName(Helper.CreateFullName(column) + otherInfo, DaxWordTable.DoubleQuote), DaxExpressionType.STRING);
            return new DaxNameElement(JsonDaxNameType.Table_Column_Exact, exp);
        }

        /// <summary>
        /// 创建内部列字段表达式，给Summarize使用
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public static IDaxElement CreateFullColumnExpressionElement(Column column, string otherInfo = null, bool isASC = true)
        {
            // Writes between square-bracket tokens the same text that CreateFullColumnNameElement
            // puts between quotes. The two produce matching names only when they are given the
            // same column and otherInfo.
            var exp = new DaxExpressionItem($"{DaxWordTable.LeftSquareBracket}{Helper.CreateFullName(column) + otherInfo}{DaxWordTable.RightSquareBracket}", DaxExpressionType.Name) { IsASC = isASC };
            return new DaxExpressionElement(JsonDaxExpressionType.Column, exp);
        }

        /// <summary>
        /// CreateFullValueExpressionElement
        /// </summary>
        /// <param name="value"></param>
        /// <param name="otherInfo"></param>
        /// <param name="isASC"></param>
        /// <returns></returns>
        public static IDaxElement CreateFullValueExpressionElement(Value value, string otherInfo = null, bool isAsc = true)
        {
            // Writes between square-bracket tokens the value's full name, including the
            // aggregation function suffix and any otherInfo, and sets the sort direction on the
            // item.
            var exp = new DaxExpressionItem($"{DaxWordTable.LeftSquareBracket}{Helper.CreateFullName(value, otherInfo)}{DaxWordTable.RightSquareBracket}", DaxExpressionType.Name) { IsASC = isAsc };
            return new DaxExpressionElement(JsonDaxExpressionType.Column, exp);
        }

        /// <summary>
        /// CreateFullValueNameElement
        /// </summary>
        /// <param name="value"></param>
        /// <param name="otherInfo"></param>
        /// <returns></returns>
        public static IDaxElement CreateFullValueNameElement(Value value, string otherInfo = null)
        {
            // Quoted counterpart of CreateFullValueExpressionElement; the same value and otherInfo
            // produce the same name inside both.
            var exp = new DaxExpressionItem(Helper.QuoteName(Helper.CreateFullName(value, otherInfo), DaxWordTable.DoubleQuote), DaxExpressionType.STRING);
            return new DaxNameElement(JsonDaxNameType.Table_Column_Exact, exp);
        }

        /// <summary>
        /// Gives the DAX function that extracts a sub type: Week maps to WEEKNUM, and every other
        /// member is used by its enum name as the function name.
        /// </summary>
        public static string GetSubColumnTypeStr(SubColumnTypeEnum type)
        {
            if (type == SubColumnTypeEnum.Week)
            {
                return "WEEKNUM";
            }
            return type.ToString();
        }
        /// <summary>
        /// GetFirstDayNumberOfWeek
        /// </summary>
        /// <returns></returns>
        public static int GetFirstDayNumberOfWeek(IReadOnlyDictionary<string, object> extensionInfo)
        {
            // Converts the chosen first day to the number placed after WEEKNUM's date argument in
            // this class: Sunday gives 0, Monday gives 1, and any other day throws
            // WeekTypeNotSupported.
            int SwitchWeek(DayOfWeek dayOfWeek)
            {
                switch (dayOfWeek)
                {
                    case DayOfWeek.Sunday: return 0;
                    case DayOfWeek.Monday: return 1;
                    default:
                        throw Exceptions.WeekTypeNotSupported(dayOfWeek);
                }
            }

            // With no extension info, the week starts on Monday, which gives 1.
            if (extensionInfo == null)
            {
                return SwitchWeek(DayOfWeek.Monday);
            }

            extensionInfo.TryGetValue("WeekType", out var obj);

            // A missing WeekType key, a null value, or text that does not parse as WeekType all
            // fall back to FirstDayOfWeekIsMonday.
            var option = Enum.TryParse<WeekType>(obj?.ToString(), out WeekType weekType) ? weekType : WeekType.FirstDayOfWeekIsMonday;

            // Any parsed WeekType other than FirstDayOfWeekIsMonday selects Sunday, which gives 0.
            if (option != WeekType.FirstDayOfWeekIsMonday)
            {
                return SwitchWeek(DayOfWeek.Sunday);
            }
            else
            {
                return SwitchWeek(DayOfWeek.Monday);
            }
        }

        /// <summary>
        /// CreateAddColumns
        /// </summary>
        /// <param name="table"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static IDaxElement CreateAddColumns(IDaxElement table, IEnumerable<(IDaxElement, IDaxElement)> list)
        {
            // Builds ADDCOLUMNS(table, name1, expr1, name2, expr2, ...), with each tuple
            // contributing its two items in order. A null item inside a tuple is dropped, and
            // every later argument moves up one position.
            var element = new DaxTableElement(JsonTableType.Expression, "ADDCOLUMNS");
            Helper.AddRelationAndElements(element, table);
            foreach ((var item1, var item2) in list)
            {
                Helper.AddRelationAndElements(element, item1, item2);
            }
            return element;
        }

        /// <summary>
        /// SELECTCOLUMNS ( <table>, <name>, <expression> [, <name>, <expression>]… )
        /// </summary>
        /// <param name="table"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static IDaxElement CreateSelectColumns(IDaxElement table, IEnumerable<(IDaxElement, IDaxElement)> list)
        {
            // Same layout with SELECTCOLUMNS. list is enumerated directly, so a null list throws
            // NullReferenceException instead of being skipped.
            var element = new DaxTableElement(JsonTableType.Expression, "SELECTCOLUMNS");
            Helper.AddRelationAndElements(element, table);
            foreach ((var item1, var item2) in list)
            {
                Helper.AddRelationAndElements(element, item1, item2);
            }
            return element;
        }

        /// <summary>
        /// CALCULATETABLE ( <expression>[, <filter1>[, <filter2> [, …]]] )
        /// </summary>
        /// <param name="table"></param>
        /// <param name="filterExpression">FilterTree中的筛选条件表达式</param>
        /// <param name="calcFilters">DataFilter中的筛选器表达式</param>
        /// <returns></returns>
        public static IDaxElement CreateCalculateTable(IDaxElement table, IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            // Builds CALCULATETABLE(table, filterExpression, calcFilters...), with the single
            // filter expression placed before the listed filters. A null filterExpression and a
            // null or empty calcFilters leave only the table.
            var element = new DaxTableElement(JsonTableType.Expression, "CALCULATETABLE");
            Helper.AddRelationAndElements(element, table);
            Helper.AddRelationAndElements(element, filterExpression);
            if (calcFilters != null && calcFilters.Any())
            {
                Helper.AddRelationAndElements(element, calcFilters.ToArray());
            }
            return element;
        }

        /// <summary>
        /// CreateDistinct
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static IDaxElement CreateDistinct(IDaxElement table)
        {
            // Wraps the table in DISTINCT; UseDistinctFunctionOrNot calls this when a distinct
            // result is needed.
            var element = new DaxTableElement(JsonTableType.Expression, "DISTINCT");
            Helper.AddRelationAndElements(element, table);
            return element;
        }

        /// <summary>
        /// Builds CALCULATE(win(CALCULATETABLE(table, calcFilterElement, calcFilterLists...),
        /// expression, partitionBy, orderBy, frame), removeFilterLists). Each null optional part is
        /// omitted, and the window function's arguments appear in the order of the calls below.
        /// </summary>
        public static IDaxElement CreateWindowFunctionElement(string windowFunctionName, IDaxElement table,
            IDaxElement expression = null, IDaxElement partitionBy = null, IDaxElement orderByElement = null,
            IDaxElement frame = null, IDaxElement removeFilterLists = null, IDaxElement calcFilterElement = null, IEnumerable<IDaxElement> calcFilterLists = null)
        {
            // The table is filtered by CALCULATETABLE inside the window function, while
            // removeFilterLists goes to the outer CALCULATE, so filters limit the rows the window
            // sees, and removal applies to the context of the whole result.
            var calcuate = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATE");
            var winFuc = new DaxExpressionElement(JsonDaxExpressionType.Function, windowFunctionName);

            var calcuateTable = new DaxExpressionElement(JsonDaxExpressionType.Function, "CALCULATETABLE");
            Helper.AddRelationAndElements(calcuateTable, table);
            if (calcFilterElement != null) Helper.AddRelationAndElements(calcuateTable, calcFilterElement);
            if (calcFilterLists != null) Helper.AddRelationAndElements(calcuateTable, calcFilterLists);

            Helper.AddRelationAndElements(winFuc, calcuateTable);
            if (expression != null) Helper.AddRelationAndElements(winFuc, expression);
            if (partitionBy != null) Helper.AddRelationAndElements(winFuc, partitionBy);
            if (orderByElement != null) Helper.AddRelationAndElements(winFuc, orderByElement);
            if (frame != null) Helper.AddRelationAndElements(winFuc, frame);

            Helper.AddRelationAndElements(calcuate, winFuc);
            if (removeFilterLists != null) Helper.AddRelationAndElements(calcuate, removeFilterLists);
            return calcuate;
        }

        /// <summary>
        /// Shorthand mapping: inner becomes the table, over the order-by element, relation the
        /// CALCULATETABLE filter, windowFilters the extra CALCULATETABLE filters, and filters the
        /// outer CALCULATE filter. expression, partitionBy and frame stay null and are omitted.
        /// </summary>
        public static IDaxElement CreateWindowFunctionElement(string windowFunctionName, IDaxElement inner, IDaxElement over,
            IDaxElement relation = null, IDaxElement filters = null, IEnumerable<IDaxElement> windowFilters = null)
            => CreateWindowFunctionElement(windowFunctionName, inner, orderByElement: over, removeFilterLists: filters, calcFilterElement: relation, calcFilterLists: windowFilters);

        /// <summary>
        /// Returns the table unchanged unless NeedDistinct reports true, in which case it returns
        /// DISTINCT(table).
        /// </summary>
        public static IDaxElement UseDistinctFunctionOrNot(IModelContext modelContext, ILoggerFactory loggerFactory,
            IDaxElement table, string baseTableName, HashSet<string> otherTableNames)
        {
            if (!NeedDistinct(modelContext, loggerFactory, baseTableName, otherTableNames))
            {
                return table;
            }
            return CreateDistinct(table);
        }
        /// <summary>
        /// Creates a new QueryModelActuator for each call and returns its HasOneToManyRelation
        /// answer for the queried tables against the base table.
        /// </summary>
        public static bool NeedDistinct(IModelContext modelContext, ILoggerFactory loggerFactory, string baseTableName, HashSet<string> queryEntitys)
        {
            return new QueryModelActuator(modelContext, loggerFactory).HasOneToManyRelation(queryEntitys, baseTableName);
        }

        /// <summary>
        /// Collects every table name used by filters anywhere in the tree, recursing into nested
        /// trees. results is a set, so a table that appears repeatedly is stored once.
        /// </summary>
        public static void GetWhereUsedTableNames(FilterTree tree, HashSet<string> results)
        {
            // ValidateTree returns true for a null tree or one without items, so this check is the
            // recursion's stopping case.
            if (ValidateTree(tree))
            {
                return;
            }
            for (int i = 0; i < tree.Items.Length; i++)
            {
                var item = tree.Items[i];
                if (item is Filter filter)
                {
                    GetFilterTableNames(filter, results);
                }
                else
                {
                    // An item that is neither a Filter nor a FilterTree becomes null through the
                    // as cast and is then skipped by the check at the top of the recursive call.
                    GetWhereUsedTableNames(item as FilterTree, results);
                }
            }
        }

        public static void GetFilterTableNames(Filter filter, HashSet<string> results)
        {
            // Adds the table of each filter column to the set; a filter with no columns adds
            // nothing.
            var tableNames = filter.Columns.Select(x => x.TableName);
            if (tableNames != null && tableNames.Any())
            {
                foreach (var tableName in tableNames)
                {
                    results.Add(tableName);
                }
            }
        }

        /// <summary>
        /// True means there is nothing to walk: the tree is null, its Items is null, or Items is
        /// empty.
        /// </summary>
        public static bool ValidateTree(FilterTree tree)
        {
            return tree == null || tree.Items?.Any() != true;
        }

        public static bool ExistColumnFilter(IModelContext modelContext, Column column, string baseEntity)
        {
            // Only the column's table name is used for the path check.
            return ExistColumnFilter(modelContext, column.TableName, baseEntity);
        }

        public static bool ExistColumnFilter(IModelContext modelContext, string targetEntity, string baseEntity)
        {
            // With no model context or no base entity, the check passes and returns true.
            // Otherwise the result is whether the model has a consistent path from baseEntity to
            // targetEntity.
            if (modelContext == null || string.IsNullOrEmpty(baseEntity))
            {
                return true;
            }
            return modelContext.HasConsistentPath(baseEntity, targetEntity);
        }

        /// <summary>
        /// GetNoNeedCheckPath
        /// </summary>
        /// <param name="extensionInfo"></param>
        /// <returns></returns>
        public static bool GetNoNeedCheckPath(IReadOnlyDictionary<string, object> extensionInfo)
        {
            // True only when the key exists and holds true. The value is cast to bool directly, so
            // any other type stored under the key throws; ReBuildExtensionDict stores true under
            // this key.
            return extensionInfo.TryGetValue("NoNeedCheckPath", out object obj) && (bool)obj;
        }

        /// <summary>
        /// GetCustomAttributeExts
        /// </summary>
        /// <param name="aggregationModel"></param>
        /// <param name="extensionInfo"></param>
        /// <returns></returns>
        public static List<CustomAttributeExt> GetCustomAttributeExts(AggregationModel aggregationModel, IReadOnlyDictionary<string, object> extensionInfo)
        {
            // Without extension info, the attributes are parsed from the model. Each definition
            // goes through DaxParser.ParseExpression, which also receives the full custom
            // attribute list. A model with no custom attributes gives an empty list.
            if (extensionInfo == null)
            {
                if (aggregationModel.CustomAttributes?.Any() == true)
                {
                    return aggregationModel.CustomAttributes.Select(x => new CustomAttributeExt
                    {
                        TableName = x.TableName,
                        ColumnId = x.ColumnId,
                        Type = x.Type,
                        Expression = DAX.DaxParser.ParseExpression(x.Definition, true, aggregationModel.CustomAttributes?.ToList()),
                    }).ToList();
                }
                else
                {
                    return new List<CustomAttributeExt>();
                }
            }
            else
            {
                // With extension info, nothing is parsed: the list stored under CustomAttributeExt
                // is returned as is. A missing key, or a value of another type, gives an empty
                // list even if the model defines custom attributes.
                if (extensionInfo.TryGetValue("CustomAttributeExt", out var obj)
                    && (obj is List<CustomAttributeExt> list))
                {
                    return list;
                }
                else
                {
                    return new List<CustomAttributeExt>();
                }
            }
        }

        /// <summary>
        /// ReBuildExtensionDict
        /// </summary>
        /// <param name="extensiveConfigs"></param>
        /// <returns></returns>
        public static Dictionary<string, object> ReBuildExtensionDict(IReadOnlyDictionary<string, object> extensiveConfigs)
        {
            // Copies every entry into a new mutable dictionary, so the caller's dictionary is not
            // modified, and then adds NoNeedCheckPath, which GetNoNeedCheckPath reads.
            var dict = new Dictionary<string, object>();
            if (extensiveConfigs != null)
            {
                foreach (var item in extensiveConfigs)
                {
                    dict.Add(item.Key, item.Value);
                }
            }
            // Uses Add rather than the indexer, so a source that already has a NoNeedCheckPath
            // entry makes this throw ArgumentException.
            dict.Add("NoNeedCheckPath", true);
            return dict;
        }
    }
}
