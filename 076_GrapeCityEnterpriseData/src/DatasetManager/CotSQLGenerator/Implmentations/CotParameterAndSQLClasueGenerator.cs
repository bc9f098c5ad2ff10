/*
 * Turns a dataset filter tree into a parameterized SQL WHERE clause plus its parameter values.
 * ProcessDatasetFilterTree converts the tree to an expression, and Visit walks it. Columns become
 * double-quoted names and literals are written inline. Parameters are expanded by Converter into
 * one randomly suffixed SQL parameter per value, collected in the dictionary returned with the
 * clause. Each operand of an operation is visited with the text of the operand before it, so a
 * value that follows a column can find that column in the metadata to decide how dates and text
 * are rendered.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations
{
    internal class CotParameterAndSQLClasueGenerator
    {
        private readonly ICotMeta _meta;
        private readonly CotParameterModel _cotParameterModel;
        /// <summary>
        /// Supplies the numeric suffixes that keep parameter names apart across arrays and repeated
        /// uses; one instance serves all calls on this generator.
        /// </summary>
        private readonly Random _random = new Random();
        public CotParameterAndSQLClasueGenerator(CotParameterModel cotParameterModel, ICotMeta meta)
        {
            _cotParameterModel = cotParameterModel;
            _meta = meta;
        }

        public (string SQLWhereClause, Dictionary<string, object> SQLParameters) ProcessDatasetFilterTree()
        {
            var converter = new FilterToExpConverter(null);
            var exprs = converter.ToIExpression(_cotParameterModel.FilterConditions);
            var param = new Dictionary<string, object>();
            var value = Visit(exprs, param, string.Empty);
            return (value, param);
        }
        /// <summary>
        /// Returns an empty string for an operation with no operands, for a parameter name absent
        /// from the model, and for any other expression type; that empty text is still joined into
        /// the parent.
        /// </summary>
        private string Visit(IExpression exprs, Dictionary<string, object> parameters, string filterName)
        {
            switch (exprs.Type)
            {
                case ExpressionType.Literal:
                    var literalValueExpression = exprs as LiteralValueExpression;
                    return LiteraValueConverter(literalValueExpression.ValueType, literalValueExpression.Value, filterName);
                case ExpressionType.Column:
                    var columnValueExpression = exprs as ColumnExpression;
                    var columnName = columnValueExpression.ColumnName;
                    return Quote(columnName);
                case ExpressionType.Operation:
                    var operationExpression = exprs as OperationExpression;
                    var opr = operationExpression.Operator;
                    if (operationExpression.SubExpressions.Count > 0)
                    {
                        var segmentList = new List<string>();
                        foreach (var subExpression in operationExpression.SubExpressions)
                        {
                            // filterName is the previous segment, so in an operation over "Amount"
                            // and a parameter, the parameter sees "\"Amount\"", which DeQuoted
                            // turns back into a column name. An operand that comes before its
                            // column gets no column.
                            var segment = Visit(subExpression, parameters, segmentList.Count > 0 ? segmentList[segmentList.Count - 1] : string.Empty);
                            // More than one '@' means the segment holds several parameter names,
                            // as an array expands to, so "@p12,@p34" becomes "(@p12,@p34)", while
                            // a single name stays bare.
                            var count = segment.Count(x => x == '@');
                            if (count > 1)
                                segmentList.Add($"({segment})");
                            else
                                segmentList.Add(segment);
                        }
                        // Every operation is wrapped in parentheses to keep nesting intact.
                        // Operands "\"Region\"" and "(@p12,@p34)" give ("Region" op (@p12,@p34)),
                        // where op is the operator's text.
                        return $"({String.Join($" {opr} ", segmentList)})";
                    }
                    break;
                case ExpressionType.Param:
                    var paramExpression = exprs as ParamExpression;
                    if (_cotParameterModel.Parameters.TryGetValue(paramExpression.ParamName, out var item))
                    {
                        var tmpName = $"@{paramExpression.ParamName.TrimStart('@')}";
                        var list = Converter(new List<(string, object)>(), item.Type, item.Value, tmpName, filterName);
                        list.ForEach(x => parameters.Add(x.Item1, x.Item2));
                        return string.Join(",", list.Select(x => x.Item1).ToList());
                    }
                    break;
            }
            return string.Empty;
        }

        private List<(string, object)> Converter(List<(string, object)> list, Type paramDataType, object ParamValue, string tmpName, string filterName)
        {
            object retval = null;
            try
            {
                var deserializedValueType = (JsonConvert.DeserializeObject(ParamValue.ToString()) ?? DBNull.Value).GetType();
                if (deserializedValueType == typeof(JArray))
                {
                    switch (paramDataType.Name)
                    {
                        case "Double":
                            var arrDouble = JsonConvert.DeserializeObject<double[]>(ParamValue.ToString());
                            for (var i = 0; i < arrDouble.Length; i++)
                                Converter(list, typeof(double), arrDouble[i], tmpName, filterName);
                            break;
                        case "String":
                            var arrstr = JsonConvert.DeserializeObject<string[]>(ParamValue.ToString());
                            for (var i = 0; i < arrstr.Length; i++)
                                Converter(list, typeof(string), arrstr[i], tmpName, filterName);
                            break;
                        case "DateTime":
                            var arrDateTime = JsonConvert.DeserializeObject<DateTime[]>(ParamValue.ToString());
                            for (var i = 0; i < arrDateTime.Length; i++)
                                Converter(list, typeof(DateTime), arrDateTime[i], tmpName, filterName);
                            break;
                        case "Boolean":
                            var arrBool = JsonConvert.DeserializeObject<bool[]>(ParamValue.ToString());
                            for (var i = 0; i < arrBool.Length; i++)
                                Converter(list, typeof(bool), arrBool[i], tmpName, filterName);
                            break;
                        case "Guid":
                            var arrGuid = JsonConvert.DeserializeObject<Guid[]>(ParamValue.ToString());
                            for (var i = 0; i < arrGuid.Length; i++)
                                Converter(list, typeof(Guid), arrGuid[i], tmpName, filterName);
                            break;
                        default:
                            var arrObj = JsonConvert.DeserializeObject<object[]>(ParamValue.ToString());
                            for (var i = 0; i < arrObj.Length; i++)
                                Converter(list, typeof(object), arrObj[i], tmpName, filterName);
                            break;
                    }
                }
                else
                {
                    retval = (paramDataType.Name.Equals("DateTime") || paramDataType.Name.Equals("Date")) ? ConvertDateTime(ParamValue, filterName) : ParamValue;
                    // Random.Next is never negative, so the name is the '@'-prefixed parameter
                    // name followed by digits.
                    list.Add((tmpName + _random.Next().ToString(), retval));
                }
            }
            catch
            {
                retval = (paramDataType.Name.Equals("DateTime") || paramDataType.Name.Equals("Date")) ? ConvertDateTime(ParamValue, filterName) : ParamValue;
                list.Add((tmpName + _random.Next().ToString(), retval));
            }
            return list;
        }

        /// <summary>
        /// Parses with the current culture, and a failed parse leaves DateTime.MinValue. With no
        /// matching column the DateTime itself is returned. Column types other than Date and
        /// DateTime get a string from UnifyTimeZone.
        /// </summary>
        private object ConvertDateTime(object obj, string filterName)
        {
            var column = _meta.Columns.Where(x => x.Name.Equals(DeQuoted(filterName))).FirstOrDefault();
            DateTime.TryParse(obj.ToString(), out var istring);
            if (column == null)
                return istring;
            if (column.LogicalDataType == ColumnLogicalDataType.DateTime ||
                column.LogicalDataType == ColumnLogicalDataType.Date)
            {
                // Date and DateTime columns keep the wall-clock value; the parsed DateTime is
                // passed on unformatted.
                return istring;
            }
            return UnifyTimeZone(istring);
        }

        /// <summary>
        /// Unspecified times are formatted as they are; Local times are converted to UTC first, and
        /// Utc times stay unchanged. The text is the entry at position 5 of GetDateTimeFormats for
        /// the current culture.
        /// </summary>
        private static object UnifyTimeZone(DateTime dt)
        {
            if (dt.Kind == DateTimeKind.Unspecified)
                return dt.GetDateTimeFormats()[5];

            return TimeZoneInfo.ConvertTimeToUtc(dt).GetDateTimeFormats()[5];
        }
        /// <summary>
        /// Renders a literal inline in SQL: null as NULL, valid numbers bare, anything else as a
        /// quoted string; text that reads as a date is reformatted unless it is compared with a
        /// text column (filterName).
        /// </summary>
        private string LiteraValueConverter(LiteralValueType valueType, string value, string filterName)
        {
            // This runs before the null check, and TryParse on null returns false. A missing
            // column makes ?. yield null, which counts as not Text, so any parseable value is
            // treated as a date unless the preceding column is Text.
            var isDateTime = DateTime.TryParse(value, out var dt) && _meta.Columns.FirstOrDefault(x => x.Name.Equals(DeQuoted(filterName)))?.LogicalDataType != ColumnLogicalDataType.Text;
            if (value == null)
                return "NULL";
            // Only Number literals that parse as finite invariant-culture floats go out bare, such
            // as 1e3. Other text is quoted with single quotes doubled, so it's becomes 'it''s'.
            if (valueType == LiteralValueType.Number && IsNumericLiteral(value))
                return value;
            else
                return isDateTime ? $"'{dt.GetDateTimeFormats()[5]}'" : $"'{value.Replace("'", "''")}'";
        }

        private static bool IsNumericLiteral(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                && !double.IsNaN(number) && !double.IsInfinity(number);
        }

        /// <summary>
        /// Double quotes are removed, not escaped, before wrapping, so my"col becomes "mycol".
        /// </summary>
        private string Quote(string value)
        {
            return "\"" + value.Replace("\"", "") + "\"";
        }
        private string DeQuoted(string value)
        {
            return value.Replace("\"", "");
        }
    }
}
