/*
 * Translates a parsed SQL SELECT statement into an OData request URL, using a schema set to
 * resolve entity sets, columns and navigation relations. BuildSelectString drives the work: it
 * turns parameters into a name-keyed dictionary, expands wildcard columns, maps table identifiers
 * to table names and groups the selected columns by identifier. It then appends $select, $filter,
 * $orderby, $top, $skip and $expand options. Filter text comes from the recursive
 * BuildFilterString, which maps SQL operators and functions through lookup tables. Join clauses
 * become navigation relations that drive both the nested $expand text and the OdataResult tree
 * describing where each column lands; the base URL, schema set and complex-type flag are fixed at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.DataType;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression.ExpressionExtensions;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    /// <summary>
    /// Carries the normalized base URL, the schema set used for every table, column and relation
    /// lookup, and the flag that decides whether complex-type columns are flattened into separate
    /// columns.
    /// </summary>
    internal class ODataRequestBuilder
    {
        /// <summary>
        /// Either empty or ending with "/", because the constructor passes it through
        /// ReviseBaseUrl, so an entity set name can be appended directly.
        /// </summary>
        private string _baseUrl;
        private ODataSchemaSet _schemaSet;
        /// <summary>
        /// When true, each field of a complex-type column is treated as its own column named
        /// Parent_Field; when false, the complex column is kept as one column.
        /// </summary>
        private bool _expandComplexType;

        /// <summary>
        /// Query option names carry their trailing "=" so a value can be appended directly;
        /// $metadata has none because it is a path segment, not a query option.
        /// </summary>
        private const string K_metadata = "$metadata";
        private const string K_select = "$select=";
        private const string K_filter = "$filter=";
        private const string K_orderby = "$orderby=";
        private const string K_top = "$top=";
        private const string K_skip = "$skip=";
        private const string K_expand = "$expand=";
        /// <summary>
        /// OData logical and comparison keywords, shared by the operator table, the IN expansion,
        /// BETWEEN and LIKE translation.
        /// </summary>
        private const string K_and = "and";
        private const string K_or = "or";
        private const string K_greaterOrEquals = "ge";
        private const string K_lessOrEquals = "le";
        private const string K_greater = "gt";
        private const string K_less = "lt";
        private const string K_equals = "eq";
        private const string K_notEquals = "ne";

        /// <summary>
        /// Keys compare case-insensitively, so "and" and "AND" both map to "and". IS and IS NOT
        /// become eq and ne, so "x IS NULL" turns into "x eq null". IN and NOT IN give the per-item
        /// comparison used when a list is expanded into chained comparisons. Operators missing from
        /// this table are written out as they appear in the SQL.
        /// </summary>
        internal static readonly ReadOnlyDictionary<string, string> OperatorMapping = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "=", K_equals },
            { "!=", K_notEquals },
            { "<>", K_notEquals },
            { ">", K_greater },
            { ">=", K_greaterOrEquals },
            { "<", K_less },
            { "<=", K_lessOrEquals },
            { "+", "add" },
            { "-", "sub" },
            { "*", "mul" },
            { "/", "div" },
            { "%", "mod" },
            { "AND", K_and },
            { "OR", K_or },
            { "IS", K_equals },
            { "IS NOT", K_notEquals },
            { "IN", K_equals },
            { "NOT IN", K_notEquals },
        });

        /// <summary>
        /// SQL function names mapped to OData canonical function names. Any other function except
        /// DATEPART, which has its own branch, raises UnSupportODataFunction.
        /// </summary>
        internal static readonly ReadOnlyDictionary<string, string> FunctionMapping = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "CONCAT", "concat" },
            { "INDEXOF", "indexof" },
            { "LEN", "length" },
            { "SUBSTRING", "substring" },
            { "LOWER", "tolower" },
            { "UPPER", "toupper" },
            { "TRIM", "trim" },
            { "GETDATE", "now" },
            { "CEILING", "ceiling" },
            { "FLOOR", "floor" },
            { "ROUND", "round" },
        });

        /// <summary>
        /// Maps the first DATEPART argument, including its abbreviations, to an OData date
        /// function. For example, "yy" maps to year, so DATEPART(yy, OrderDate) becomes
        /// year(OrderDate).
        /// </summary>
        private static readonly ReadOnlyDictionary<string, string> _datepartParamMapping =
            new ReadOnlyDictionary<string, string>(new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
            {
                { "year", "year" },
                { "yy", "year" },
                { "yyyy", "year" },
                { "month", "month" },
                { "mm", "month" },
                { "m", "month" },
                { "day", "day" },
                { "dd", "day" },
                { "d", "day" },
                { "hour", "hour" },
                { "hh", "hour" },
                { "minute", "minute" },
                { "mi", "minute" },
                { "n", "minute" },
                { "second", "second" },
                { "ss", "second" },
                { "s", "second" },
            });
        public ODataRequestBuilder(string inputBaseUrl, ODataSchemaSet schemaSet, bool expandComplexType)
        {
            _baseUrl = ReviseBaseUrl(inputBaseUrl);
            _schemaSet = schemaSet;
            _expandComplexType = expandComplexType;
        }

        /// <summary>
        /// Trims whitespace and appends "/" when it is missing, so "svc " becomes "svc/". A null or
        /// empty input returns an empty string.
        /// </summary>
        private static string ReviseBaseUrl(string inputBaseUrl)
        {
            if (string.IsNullOrEmpty(inputBaseUrl))
                return string.Empty;
            var r = inputBaseUrl.Trim();
            if (!r.EndsWith("/"))
                return r + "/";
            return r;
        }

        /// <summary>
        /// Builds the metadata document address from a base URL, for example "svc" gives
        /// "svc/$metadata".
        /// </summary>
        public static string BuildGetSchemaString(string baseUrl)
        {
            return ReviseBaseUrl(baseUrl) + K_metadata;
        }

        /// <summary>
        /// Recursively turns an expression tree into OData $filter text. Each node kind returns
        /// from its own branch, and a null expression or an unhandled kind yields null. Parameter
        /// dictionary keys have no leading "@".
        /// </summary>
        private string BuildFilterString(IExpression expression, Dictionary<string, DbParameter> parametersDict)
        {
            if (expression == null)
                return null;
            if (expression is ParamExpression paramExp)
            {
                var paramName = paramExp.ParamName;
                // The "@" prefix is trimmed so the name matches the keys BuildSelectString puts in
                // the dictionary.
                if (parametersDict.TryGetValue(paramName.TrimStart('@'), out var parameter))
                {
                    // The GUID check comes before the type checks. Any value whose text parses as
                    // a GUID, including a string parameter, is written bare in hyphenated "d" form
                    // without quotes.
                    if (Guid.TryParse(parameter.Value?.ToString(), out var guidVal))
                    {
                        return guidVal.ToString("d");
                    }

                    // Type is null when the parameter value is null; that case falls through to
                    // the "null" branch below.
                    var type = parameter.Value?.GetType();
                    if (DataTypeHelper.NumericTypes.Contains(type))
                    {
                        // Invariant culture keeps "." as the decimal separator whatever the thread
                        // culture, so 1.5 is always written as "1.5".
                        return Convert.ToString(parameter.Value, CultureInfo.InvariantCulture);
                    }

                    if (DataTypeHelper.DateTimeTypes.Contains(type))
                    {
                        // Date values are written in the sortable "s" format with a "Z" suffix,
                        // for example 2020-01-02T03:04:05Z. Local times are converted to UTC first.
                        object dateValue = parameter.Value is DateTime dt && dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : parameter.Value is DateTimeOffset dto ? dto.UtcDateTime : parameter.Value;
                        // Utc and Unspecified DateTime values are not shifted, so the clock time
                        // of an Unspecified value is sent as if it were UTC.
                        return string.Format("{0:s}", dateValue) + "Z";
                    }

                    if (DataTypeHelper.StringTypes.Contains(type))
                    {
                        // Single quotes are doubled, as OData string literals require, so O'Brien
                        // becomes 'O''Brien'.
                        return "'" + parameter.Value.ToString().Replace("'","''") + "'";
                    }

                    if (typeof(bool) == type)
                    {
                        // bool.ToString gives "True" or "False"; lowering it gives OData's true or
                        // false.
                        return parameter.Value.ToString().ToLower();
                    }

                    if (type == null || type == typeof(DBNull))
                    {
                        return "null";
                    }
                    // Any other runtime type is rejected, with the type name attached to the
                    // exception.
                    throw new GcException(GcErrorCode.UnSupportODataParamType).AddInfo("ValueTypeName", type.Name);
                }
            }

            if (expression is ColumnExpression columnExp)
            {
                // The column is resolved against the schema; a complex-type field becomes a
                // "Parent/Field" path.
                return GetRealColumnName(columnExp.ColumnName, columnExp.TableName);
            }

            if (expression is LiteralValueExpression valueExp)
            {
                // This check runs before the value-type switch, so a literal inferred as a date is
                // not quoted. It is reparsed and written like a date parameter but without UTC
                // conversion; for example, 2020-01-02 gives 2020-01-02T00:00:00Z.
                if (DataTypeInfer.Infer(valueExp.Value) == typeof(DateTime))
                {
                    var time = DateTime.Parse(valueExp.Value, CultureInfo.InvariantCulture);
                    return string.Format("{0:s}", time) + "Z";
                }

                switch (valueExp.ValueType)
                {
                    case LiteralValueType.Number:
                        return valueExp.Value.ToString();
                    case LiteralValueType.String:
                        return "'" + valueExp.Value.Replace("'", "''") + "'";
                    case LiteralValueType.Boolean:
                        // A boolean literal such as TRUE is lowered to OData's true.
                        return valueExp.Value.ToLower();
                    case LiteralValueType.Null:
                        return "null";
                }
            }
            if (expression is FunctionExpression functionExp)
            {
               
                //specical case, Datepart function's FirstSubExp is a special parameter
                if (string.Equals("Datepart", functionExp.FunctionName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The datepart argument may arrive as a quoted string literal, so its quotes
                    // are trimmed before the lookup; 'dd' becomes dd, which maps to day.
                    var param = BuildFilterString(functionExp.SubExpressions[0], parametersDict)?.Trim('\'');
                    if (!_datepartParamMapping.TryGetValue(param, out var targetOp))
                    {
                        throw new GcException(GcErrorCode.UnSupportODataFunction);
                    }

                    // The output carries a leading space, as the other function branches do; for
                    // example, DATEPART(dd, OrderDate) gives " day(OrderDate)".
                    return $" {targetOp}({BuildFilterString(functionExp.SubExpressions[1], parametersDict)})";
                }

                if (!FunctionMapping.TryGetValue(functionExp.FunctionName, out var tarOp))
                {
                    throw new GcException(GcErrorCode.UnSupportODataFunction).AddInfo("FunctionName", functionExp.FunctionName);
                }
                // Arguments are translated recursively and joined with commas, so UPPER(Name)
                // gives " toupper(Name)".
                return " " + tarOp + "(" + string.Join(",", functionExp.SubExpressions.Select(s => BuildFilterString(s, parametersDict)).ToArray()) + ")";
            }

            if (expression is OperationExpression operationExp)
            {
                if (string.Equals(operationExp.Operator, "LIKE", StringComparison.InvariantCultureIgnoreCase)
                    || string.Equals(operationExp.Operator, "NOT LIKE", StringComparison.InvariantCultureIgnoreCase))
                {
                    var isPositiveMatch = string.Equals(operationExp.Operator, "LIKE", StringComparison.InvariantCultureIgnoreCase);

                    // TryParseLikeExpression evaluates the pattern with the current parameters. It
                    // only accepts patterns whose "%" signs sit at the ends, and reports whether
                    // the result is a function call or a plain comparison.
                    if (TryParseLikeExpression(operationExp, parametersDict.Values,out var op,out var isOp, out var likeParam))
                    {
                        var posiOp = isPositiveMatch ? "" : "not";
                        // The stripped pattern is requoted with its single quotes doubled, so the
                        // right side is always sent as a string literal.
                        likeParam = "'" + likeParam.Replace("'", "''") + "'";
                        var subFilterString = BuildFilterString(operationExp.SubExpressions[0], parametersDict);
                        if (isOp)
                        {
                            // Function form: Name LIKE 'ab%' gives " startswith(Name,'ab')", and
                            // Name NOT LIKE '%ab%' gives "not contains(Name,'ab')".
                            return $"{posiOp} {op}({subFilterString},{likeParam})";
                        }
                        else
                        {
                            // Comparison form, used when the pattern has no "%": Name LIKE 'ab'
                            // gives "Name eq 'ab'". For NOT LIKE the negation is already in the ne
                            // operator, so posiOp is not used here.
                            return $"{subFilterString} {op} {likeParam}";
                        }
                    }

                    // Patterns that TryParseLikeExpression rejects, such as ones containing "_" or
                    // an inner "%", cannot be expressed in OData.
                    throw new GcException(GcErrorCode.UnSupportODataLikeExpression);
                }

                if (string.Equals(operationExp.Operator, "IN", StringComparison.InvariantCultureIgnoreCase)
                    || string.Equals(operationExp.Operator, "NOT IN", StringComparison.InvariantCultureIgnoreCase))
                {
                    var isPositiveMatch = string.Equals(operationExp.Operator, "IN", StringComparison.InvariantCultureIgnoreCase);
                    // Each item of the right-hand list is translated and compared with the left
                    // operand. Id IN (1,2) gives "(Id eq 1 or Id eq 2)", and Id NOT IN (1,2) gives
                    // "(Id ne 1 and Id ne 2)".
                    var filterStringArray = ((ListExpression)operationExp.SubExpressions[1]).SubExpressions.Select(s => BuildFilterString(s, parametersDict)).ToList();
                    var leftSubExpression = BuildFilterString(operationExp.SubExpressions[0], parametersDict);
                    var innerOperator = OperatorMapping[operationExp.Operator];
                    var r = string.Join(" " + (isPositiveMatch ? K_or : K_and) + " ", filterStringArray.Select(s => leftSubExpression + " " + innerOperator + " " + s));
                    // Parentheses are added only when there are several items, so a one-item list
                    // stays "Id eq 1" and a chained or/and cannot bind to its neighbours.
                    if (filterStringArray.Count>1)
                    {
                        r = "(" + r + ")";
                    }
                    return r;
                }
                //most operator are in the dict, those that are not are returned directly
                if (!OperatorMapping.TryGetValue(operationExp.Operator, out var operatorStr))
                {
                    operatorStr = operationExp.Operator;
                }

                switch (operationExp.OperationType)
                {
                    case OperationType.Unary:
                        // The operator text, mapped or as written, goes in front of the translated
                        // operand.
                        return operatorStr + " " + BuildFilterString(operationExp.SubExpressions[0], parametersDict);
                    case OperationType.Binary:
                        // Both operands of and/or are wrapped in parentheses to keep the grouping
                        // of the SQL tree, so a AND (b OR c) gives "(a) and ((b) or (c))".
                        if (operatorStr == K_and || operatorStr == K_or)
                        {
                            return "(" + BuildFilterString(operationExp.SubExpressions[0], parametersDict) + ") " + operatorStr + " (" + BuildFilterString(operationExp.SubExpressions[1], parametersDict) + ")";
                        }
                        var subLeftFilteString = BuildFilterString(operationExp.SubExpressions[0], parametersDict);
                        var subRightFilterString = BuildFilterString(operationExp.SubExpressions[1], parametersDict);
                        //for left column expression,to checj if the right value is enum or not,if it's enum type,parse it
                        if (operationExp.SubExpressions[0] is ColumnExpression columnExpression)
                        {
                            var column = GetOdataColumnSchema(columnExpression.ColumnName, columnExpression.TableName);
                            if (column!=null && column.EnumType != null)
                            {
                                subRightFilterString = column.EnumType.Namespace + "." + column.EnumType.TypeName + subRightFilterString;
                            }
                        }
                        return subLeftFilteString + " " + operatorStr + " " + subRightFilterString;
                }
            }
            if (expression is BetweenExpression betweenExp)
            {
                // BETWEEN is inclusive at both ends: Price BETWEEN 1 AND 5 gives "(Price ge 1) and
                // (Price le 5)".
                var col = BuildFilterString(betweenExp.SubExpressions[0], parametersDict);
                var bottom = BuildFilterString(betweenExp.SubExpressions[1], parametersDict);
                var upper = BuildFilterString(betweenExp.SubExpressions[2], parametersDict);
                return "(" + col + " " + K_greaterOrEquals + " " + bottom + ") " + K_and + " (" + col + " " + K_lessOrEquals + " " + upper + ")";
            }
            // Any other expression kind yields null; at the top level, BuildSelectString then
            // leaves out $filter.
            return null;
        }

        private static bool ContainsColumExpression(IExpression expression)
        {
            if (expression is ColumnExpression)
            {
                return false;
            }

            if (expression.SubExpressions != null)
            {
                foreach (var subExpression in expression.SubExpressions)
                {
                    if (ContainsColumExpression(subExpression))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// return true if like exp can be tranform to odata expression
        /// </summary>
        internal static bool TryParseLikeExpression(OperationExpression operationExpression, IEnumerable<DbParameter> parameters,out string op,out bool isFunctionOp,out string queryStr)
        {
            // The pattern operand is evaluated as a constant expression with the supplied
            // parameters, so a parameter or a constant computation works. A result that is not a
            // string makes the method return false.
            var likeExpr = CompilerHelper.EvaluateConstantExpressions(operationExpression.SubExpressions[1],
                    new GlobalExecuteContext {ParameterContext = new ParameterContext(parameters)}).Item1 as string;
            // Function form is the default; only the exact-match branch below switches to a
            // comparison operator.
            isFunctionOp = true;
            if (likeExpr == null)
            {
                op = null;
                queryStr = null;
                return false;
            }
            string targetOp = null;
            string qStr = likeExpr;
            // An underscore anywhere, or a "%" left after trimming the outer ones, cannot be
            // mapped. So "a_b" and "a%b" fail while "%ab%" passes.
            if (likeExpr.Contains("_") || likeExpr.Trim('%').Contains('%'))
            {
                op = null;
                queryStr = null;
                return false;
            }

            // "%ab%" gives contains with "ab". A lone "%" both starts and ends with "%", so it
            // gives contains with an empty string.
            if (likeExpr.StartsWith("%") && likeExpr.EndsWith("%"))
            {
                targetOp = "contains";
                qStr = qStr.Trim('%');
            }
            else if (likeExpr.StartsWith("%"))
            {
                targetOp = "endswith";
                qStr = qStr.TrimStart('%');
            }
            else if (likeExpr.EndsWith("%"))
            {
                targetOp = "startswith";
                qStr = qStr.TrimEnd('%');
            }
            else
            {
                // With no "%" at either end the pattern is an exact match, so LIKE gives eq and
                // NOT LIKE gives ne, and the caller writes a plain comparison.
                if (operationExpression.Operator.Equals("not like", StringComparison.InvariantCultureIgnoreCase))
                {
                    targetOp = K_notEquals;
                    isFunctionOp = false;
                }
                else
                {
                    targetOp = K_equals;
                    isFunctionOp = false;
                }
                
                qStr = qStr.TrimEnd('%');
            }
            op = targetOp;
            queryStr = qStr;
            return true;
        }

        /// <summary>
        /// Returns an empty clause when a wildcard was selected, so the server sends every
        /// property, or when the table is not in the schema. Otherwise each column maps to its
        /// schema column name, and columns with no match are dropped.
        /// </summary>
        private string BuildSelectSubClause(string tableName, IEnumerable<ColumnExpression> columns, bool useWildcard)
        {
            if (useWildcard)
            {
                return string.Empty;
            }
            var odataTable = GetTableDefinition(tableName);
            if (odataTable == null)
            {
                return string.Empty;
            }

            var selec = columns.Select(s =>
                    {
                        return ODataHelper.TryToMatchOdataColumnSchema(odataTable.Columns, s.ColumnName,
                            _expandComplexType, out string complexTypeName)?.ColumnName;
                    }
                ).Where(s => !string.IsNullOrEmpty(s));
            // A complex-type field resolves to its containing column, so several fields can yield
            // the same name; Distinct keeps it once.
            selec = selec.Distinct();
            if (selec.Any())
            {
                // For example, "$select=Id,Name".
                return K_select + string.Join(",", selec);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when there is no ORDER BY. Any order value other than "desc" (checked
        /// case-insensitively) gets no suffix and so sorts ascending; ORDER BY Name DESC, Id gives
        /// "$orderby=Name desc,Id".
        /// </summary>
        private string BuildOrderBySubClause(IList<OrderbyColumn> orderby)
        {
            if (orderby == null || orderby.Count == 0)
            {
                return null;
            }

            return K_orderby + string.Join(",", orderby.Select(s => (GetRealColumnName(s.Column.ColumnName, s.Column.TableName) + (string.Equals(s.Order, "desc", StringComparison.InvariantCultureIgnoreCase) ? " desc" : null))));
        }
       
        /// <summary>
        /// Entry point. It resolves the base table, expands and groups the columns, builds each
        /// query option and the result tree, and returns the full URL. ignoreLimitOffset drops $top
        /// and $skip.
        /// </summary>
        public string BuildSelectString(SelectStatement statement, IEnumerable<DbParameter> parameters, bool ignoreLimitOffset, out OdataResult schemaResult, out IEnumerable<ColumnExpression> realResultColumns)
        {
            StringBuilder buf = new StringBuilder();
            //for param
            Dictionary<string, DbParameter> parametersDict = (parameters ?? Enumerable.Empty<DbParameter>()).ToDictionary(
                s => s.ParameterName.TrimStart('@'),
                v => v,
                StringComparer.InvariantCultureIgnoreCase);
            //build direct query url
            buf.Append(_baseUrl);
            // The base table must exist in the schema, or TableNotFoundInodataSource is raised
            // with its name.
            var odataTable = GetTableDefinition(statement.TableOrSubquery.Name);
            if (odataTable == null)
            {
                throw new GcException(GcErrorCode.TableNotFoundInodataSource)
                     .AddInfo("TableName", statement.TableOrSubquery.Name);
            }
            //expand wildcard
            var columns = ParseTotractSelect(statement);
            // One "*" item, even a qualified one such as p.*, turns off $select for the base table
            // and for every expanded table.
            var useWildcard = statement.Columns.Any(s => s.ColumnName == "*");
            realResultColumns = columns;
       
            // The same table used twice without distinct aliases gives a duplicate identifier,
            // which is rejected.
            if (!TryGetTableIdentifierMapping(statement,out var tableIdentifierMapping))
            {
                throw new GcException(GcErrorCode.MultipleTableIdentifierMappingOfSameSchemaTable).AddInfo("TableName",
                    statement.TableOrSubquery.Name);
            }

            // Every identifier in the mapping gets a group, even one with no columns, so the
            // identifier lookups below cannot miss.
            var groupedColumns = GroupColumns(columns, tableIdentifierMapping);

            //add base table's entity set ,such as "products","customers"
            buf.Append(odataTable.EntitySetName);
            //base table's identifier such as "products","p", the identifier is a entity set if there's no alias for it
            var baseTableIdentifier = statement.TableOrSubquery.TableIdentifier();
            // Only columns grouped under the base identifier go into the top-level $select;
            // columns of joined tables go into the nested $select inside $expand.
            var select = BuildSelectSubClause(statement.TableOrSubquery.Name, 
                groupedColumns[baseTableIdentifier].ColumnItems.Select(s => s.ColumnExpression), useWildcard);
            //filter clause
            var filter = BuildFilterString(statement.Where, parametersDict);
            if (!string.IsNullOrEmpty(filter))
            {
                // The filter text is URL-encoded as a whole; the select and orderby clauses are
                // appended as they are.
                filter = K_filter + HttpUtility.UrlEncode(filter);
            }
            //order by clause
            var orderby = BuildOrderBySubClause(statement.Orderby);
            //top
            var top = !statement.Limit.HasValue || ignoreLimitOffset ? null : K_top + statement.Limit.Value.ToString();
            //skip
            var skip = !statement.Offset.HasValue || ignoreLimitOffset ? null : K_skip + statement.Offset.Value.ToString();
            //expand
            var relations = ParseJoinRelation(statement);
            var expand = BuildExpandString(baseTableIdentifier, groupedColumns, relations, useWildcard);
            // The options keep this fixed order and empty ones are dropped. "?" is added only when
            // at least one option remains, giving for example "svc/Products?$select=Id&$top=5".
            var arr = new[] { select, filter, orderby, top, skip,expand }.Where(s => !string.IsNullOrEmpty(s)).ToArray();
            if (arr.Length > 0)
            {
                buf.Append("?");
                buf.Append(string.Join("&", arr));
            }
            
            // The result tree is built from the same groups and relations as $expand, so its
            // nesting mirrors the expand text and each column keeps its Index in the select list.
            schemaResult = BuildOdataResult(baseTableIdentifier, statement.TableOrSubquery.Name, groupedColumns, relations);

            return buf.ToString();
        }



        /// <summary>
        /// if * is included in the select statement, it will be transformed to a column expression,otherwise return directly.
        /// </summary>
        IEnumerable<ColumnExpression> ParseTotractSelect(SelectStatement statement)
        {
            // Select items are handled in order and each "*" is replaced in place by schema
            // columns, so the output order follows the select list.
            foreach (var item in statement.Columns)
            {
                if (item.ColumnName == "*")
                {
                    // An unqualified "*" covers the base table and every joined table; a qualified
                    // one such as p.* covers only the table whose identifier matches.
                    List<TableOrSubquery> tables = new List<TableOrSubquery>(){statement.TableOrSubquery};
                    if (statement.IsJoin)
                    {
                        tables.AddRange(statement.JoinTables.Select(s => s.Table));
                    }

                    var enumerable = tables.Where(s =>
                        string.IsNullOrEmpty(item.TableName) ||
                        StringComparer.InvariantCultureIgnoreCase.Equals(s.TableIdentifier(), item.TableIdentifier()));
                    foreach (var table in enumerable)
                        {
                            var odataTable = GetTableDefinition(table.Name);
                            foreach (var column in odataTable.Columns)
                            {
                                // With flattening on, a complex column Address with fields City
                                // and Zip yields Address_City and Address_Zip instead of Address.
                                if (column.ComplexType == null || !_expandComplexType)
                                {
                                    yield return new ColumnExpression()
                                    {
                                        ColumnName = column.ColumnName,
                                        TableName = table.Name,
                                        TableAlias = table.Alias
                                    };
                                }
                                else
                                {
                                    foreach (var key in column.ComplexType.Fields)
                                    {
                                        yield return new ColumnExpression()
                                        {
                                            ColumnName = column.ColumnName + "_" + key.Key,
                                            TableName = table.Name,
                                            TableAlias = table.Alias
                                        };
                                    }
                                }

                            }
                       }

                       // Skips the "*" item itself, since its columns have already been yielded.
                       continue;
                }
                yield return item;
            }
        }
        /// <summary>
        /// Assigns each column to a table identifier and records its position in the select list as
        /// Index, so the columns of different tables can be put back in select order.
        /// </summary>
        Dictionary<string, GroupedItem> GroupColumns(IEnumerable<ColumnExpression> columns, Dictionary<string, string> tableIdentifierMapping)
        {
            var dict = new Dictionary<string, GroupedItem>(StringComparer.InvariantCultureIgnoreCase);
            var colUnits = columns.ToArray();
            // With a single table, every column belongs to it whatever its qualifier, and no
            // schema lookup is done.
            if (tableIdentifierMapping.Count==1)
            {
                var fiestValue = tableIdentifierMapping.First();
                var firstItem = new GroupedItem()
                {
                    TableName = fiestValue.Value,
                    TableIdentifier = fiestValue.Key,
                    ColumnItems = new List<ColumnItem>()
                };
                for (int i = 0; i < colUnits.Length; i++)
                {
                    var item = colUnits[i];
                    firstItem.ColumnItems.Add(new ColumnItem()
                    {
                        ColumnExpression = item,
                        Index = i
                    });
                }
                dict.Add(fiestValue.Key,firstItem);
                return dict;
            }
            for (var i = 0; i < colUnits.Length; i++)
            {
                var column = colUnits[i];
                //if column is from a certain table
                string tableIdentifier = null;
                // An unqualified column in a join is looked up in each distinct table name.
                // pair.Value counts how many identifiers share that table name, and a match is
                // accepted only once and only for a table used once. A column found in both Orders
                // and Customers, or in a table joined twice, raises ODataColumnCanNotBeIdentified.
                if (string.IsNullOrEmpty(column.TableName))
                {
                    var matchedTableName = null as string;
                    foreach (var pair in tableIdentifierMapping.Values.GroupBy(x=>x, StringComparer.InvariantCultureIgnoreCase).ToDictionary(x=>x.Key,x=>x.Count(), StringComparer.InvariantCultureIgnoreCase))
                    {
                        if (GetTableDefinition(pair.Key).Columns.Any(s =>
                            StringComparer.InvariantCultureIgnoreCase.Equals(s.ColumnName, column.ColumnName) || 
                            (s.ComplexType != null && s.ComplexType.Fields.Any(v =>
                                 StringComparer.InvariantCultureIgnoreCase.Equals(s.ColumnName + "_" + v.Key, column.ColumnName)))))
                        {
                            if (matchedTableName == null && pair.Value ==1)
                            {
                                matchedTableName = pair.Key;
                                tableIdentifier = tableIdentifierMapping.First(s=>StringComparer.InvariantCultureIgnoreCase.Equals(matchedTableName, s.Value)).Key;
                            }
                            else
                            {
                                throw new GcException(GcErrorCode.ODataColumnCanNotBeIdentified);
                            }
                        }
                    }
                }
                else
                {
                    // A qualified column is keyed by its alias or table name, which must be one of
                    // the mapping's identifiers for the lookup below to succeed.
                    tableIdentifier = column.TableIdentifier();
                }
                if (!dict.TryGetValue(tableIdentifier, out var groupedItem))
                {
                    groupedItem = new GroupedItem()
                    {
                        TableName = tableIdentifierMapping[tableIdentifier],
                        TableIdentifier = tableIdentifier,
                        ColumnItems = new List<ColumnItem>()
                    };

                    dict.Add(tableIdentifier, groupedItem);
                }

                groupedItem.ColumnItems.Add(new ColumnItem()
                {
                    ColumnExpression = column,
                    Index = i,
                });

            }
            //clear invalid sourceIdentifier group,for some not really saved from table identifier, such as order by ,group by
            foreach (var key in tableIdentifierMapping.Where(s=>!dict.ContainsKey(s.Key)).Select(s=>s.Key).ToArray())
            {
                   dict.Add(key,new GroupedItem()
                   {
                       TableName = tableIdentifierMapping[key],
                       TableIdentifier = key,
                       ColumnItems = new List<ColumnItem>()
                   });
            }
            return dict;
        }


        /// <summary>
        /// build a dictionary mapping keys are table identifier and values are real tablename of statment
        /// the realtablename may appear multi times in from clause and join clause,so the keys can not be this real table name
        /// </summary>
        public static bool TryGetTableIdentifierMapping(SelectStatement statement, out Dictionary<string,string> mappingDict) 
        {
            // Keys are identifiers (alias or table name), compared case-insensitively. FROM Orders
            // JOIN Orders without aliases returns false; with aliases o1 and o2 both map to
            // Orders.
            mappingDict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            var tables = new List<TableOrSubquery>(){statement.TableOrSubquery};
            if (statement.JoinTables != null)
            {
                tables.AddRange(statement.JoinTables.Select(s=>s.Table));
            }
            foreach (var tableOrSubquery in tables)
            {
                var tableIdentifier = tableOrSubquery.TableIdentifier();
                if (mappingDict.ContainsKey(tableIdentifier))
                {
                    return false;
                }

                mappingDict.Add(tableIdentifier, tableOrSubquery.Name);
            }

            return true;
        }
        /// <summary>
        /// Turns each join into a navigation relation, in join order. Each join must be inner or
        /// left, and its condition must be a single "=" between two columns that matches a
        /// reference relation in the schema. Otherwise GcOdataJoinConversionException is raised.
        /// </summary>
        internal IEnumerable<OdataJoinRelation> ParseJoinRelation(SelectStatement statement)
        {
            //check base table
            var odataTable = GetTableDefinition(statement.TableOrSubquery.Name);
            var baseIdentifier = statement.TableOrSubquery.TableIdentifier();
            //store parsed table identifier
            var resultDict = new  Dictionary<string, string>();
            var result = new List<OdataJoinRelation>();
            if (statement.IsJoin == false)
            {
                return result;
            }

            //check join operator and binds
            foreach (var rightTable in statement.JoinTables)
            {
                //Odata just support inner join and left join 
                if (rightTable.JoinType != JoinType.Inner && rightTable.JoinType != JoinType.Left)
                {
                    throw new GcOdataJoinConversionException(GcErrorCode.OdataJoinConditionInvalidError);
                }
                var joinCondition = rightTable.JoinContraints;
                if (joinCondition is OperationExpression operationExpression && operationExpression.Operator == "="
                                                                                         && joinCondition.SubExpressions != null && joinCondition.SubExpressions.Count == 2)
                {
                    var leftExpression = joinCondition.SubExpressions[0];
                    var rightExpression = joinCondition.SubExpressions[1];


                    if (leftExpression is ColumnExpression leftColumn
                        && rightExpression is ColumnExpression rightColumn)
                    {
                        ColumnExpression[] columns = new ColumnExpression[] { leftColumn, rightColumn };
                        // The column whose identifier equals the joined table's identifier is the
                        // child side and the other is the parent. So ON o.CustomerId = c.Id and ON
                        // c.Id = o.CustomerId give the same relation.
                        var firstRightParsedColumn = columns.FirstOrDefault(s =>
                            StringComparer.InvariantCultureIgnoreCase.Equals(s.TableIdentifier(), rightTable.Table.TableIdentifier()));
                        var firstLeftParsedColumn = columns.FirstOrDefault(s => s != firstRightParsedColumn);
                        string calatedExpandName = null;
                        bool isParentRelateToChild = false;
                        // First looks for a reference from the parent column to the child column,
                        // which gives a single-valued navigation and RelationType.Master. Failing
                        // that, it looks for the reverse, which gives a collection navigation and
                        // Detail. With reference Orders.CustomerId to Customers.Id, FROM Orders o
                        // JOIN Customers c ON o.CustomerId = c.Id takes the first path.
                        var leftToRight = _schemaSet.ReferenceRelations.FirstOrDefault(s =>
                            String.Equals(s.TableName, firstLeftParsedColumn.TableName, StringComparison.InvariantCultureIgnoreCase)
                            &&
                            String.Equals(s.ColumnName, firstLeftParsedColumn.ColumnName, StringComparison.InvariantCultureIgnoreCase)
                            &&
                            String.Equals(s.ReferencedTableName, firstRightParsedColumn.TableName, StringComparison.InvariantCultureIgnoreCase)
                            &&
                            String.Equals(s.ReferencedColumnName, firstRightParsedColumn.ColumnName, StringComparison.InvariantCultureIgnoreCase));
                        if (leftToRight != null)
                        {
                            calatedExpandName = leftToRight.NavigationExpandName;
                            isParentRelateToChild = true;
                        }
                        else
                        {
                            var rightToLeft = _schemaSet.ReferenceRelations.FirstOrDefault(s =>
                                  String.Equals(s.TableName, firstRightParsedColumn.TableName, StringComparison.InvariantCultureIgnoreCase)
                                  &&
                                  String.Equals(s.ColumnName, firstRightParsedColumn.ColumnName, StringComparison.InvariantCultureIgnoreCase)
                                  &&
                                  String.Equals(s.ReferencedTableName, firstLeftParsedColumn.TableName, StringComparison.InvariantCultureIgnoreCase)
                                && String.Equals(s.ReferencedColumnName, firstLeftParsedColumn.ColumnName, StringComparison.InvariantCultureIgnoreCase));
                            if (rightToLeft != null)
                            {
                                calatedExpandName = rightToLeft.CollectionExpandName;
                                isParentRelateToChild = false;
                            }
                            else
                            {
                                throw new GcOdataJoinConversionException(GcErrorCode.OdataJoinConditionInvalidError);
                            }
                        }

                        var childRelateToParent = firstRightParsedColumn.TableIdentifier();
                        var parentRelateToChild = firstLeftParsedColumn.TableIdentifier();
                        // The parent must be the base table or a table added by an earlier join.
                        // So a table reached through another joined table must be joined after it.
                        if (!StringComparer.InvariantCultureIgnoreCase.Equals(parentRelateToChild, baseIdentifier) && !result.Any(s=>StringComparer.InvariantCultureIgnoreCase.Equals(s.TableIdentifier, parentRelateToChild)))
                        {
                            throw new GcException(GcErrorCode.ODataJoinParentNotExist).AddInfo("TargetColumnName", firstLeftParsedColumn?.ColumnName);
                        }
                        result.Add(new OdataJoinRelation()
                        {
                            TableIdentifier = childRelateToParent,
                            TableName = firstRightParsedColumn.TableName,
                            ParentTableIdentifier = parentRelateToChild,
                            ParentTableName = firstLeftParsedColumn.TableName,
                            RelationName = calatedExpandName,
                            RelationType = isParentRelateToChild ? RelationType.Master : RelationType.Detail,
                        });
                        continue;
                    }
                }
                // Any other condition shape, such as a non-equality, an AND, or a literal operand,
                // cannot be mapped to a navigation.
                throw new GcOdataJoinConversionException(GcErrorCode.OdataJoinConditionInvalidError);
            }

            return result;
            
        }

        /// <summary>
        /// Root of the result tree: the base table's column group plus one sub-result per relation
        /// hanging off it.
        /// </summary>
        OdataResult BuildOdataResult(string baseTableIdnetifier, string baseTableName, Dictionary<string, GroupedItem> groupedColumns, IEnumerable<OdataJoinRelation> relations)
        {
            return new OdataResult()
            {
                TableIdentifier = baseTableIdnetifier,
                TableName = baseTableName,
                Columns = groupedColumns[baseTableIdnetifier],
                SubResult = BuildOdataSubResult(baseTableIdnetifier, groupedColumns, relations)
            };
        }

        /// <summary>
        /// Follows ParentTableIdentifier links down from the given identifier. Each relation's
        /// parent is the base or an earlier relation, and identifiers are unique, so the recursion
        /// ends.
        /// </summary>
        IList<OdataSubResult> BuildOdataSubResult(string baseTableIdnetifier, Dictionary<string, GroupedItem> groupedColumns, IEnumerable<OdataJoinRelation> relations)
        {
            return relations.Where(s=>StringComparer.InvariantCultureIgnoreCase.Equals(s.ParentTableIdentifier, baseTableIdnetifier)).Select(item => new OdataSubResult()
            {
               TableName = item.TableName,
               TableIdentifier = item.TableIdentifier,
               RelationName  = item.RelationName,
               RelationType  = item.RelationType,
               Columns = groupedColumns[item.TableIdentifier],
               SubResult = BuildOdataSubResult(item.TableIdentifier, groupedColumns, relations)
            }).ToList();
        }


       /// <summary>
       /// No relations means no $expand. Otherwise the whole nested expand text is URL-encoded
       /// once, here at the top.
       /// </summary>
       string  BuildExpandString(string baseTableIdnetifier,Dictionary<string, GroupedItem> groupedColumns, IEnumerable<OdataJoinRelation> relations, bool useWildcard)
        {
            if (relations == null || relations.Count()<=0)
            {
                return string.Empty;
            }

            return K_expand + HttpUtility.UrlEncode(BuildExpendElement(baseTableIdnetifier,groupedColumns,relations, useWildcard));
        }

        /// <summary>
        /// Writes each child relation as Relation(select;$expand=...), recursing for grandchildren;
        /// for example "Customer($select=Name;$expand=Country($select=Code))". A child with no
        /// selected columns and no children gives "Customer()".
        /// </summary>
        string BuildExpendElement(string baseTableIdnetifier, Dictionary<string, GroupedItem> groupedColumns, IEnumerable<OdataJoinRelation> relations, bool useWildcard)
        {
            var subRelations = relations.Where(s => StringComparer.InvariantCultureIgnoreCase.Equals(s.ParentTableIdentifier, baseTableIdnetifier));
            if (subRelations.Any() == false)
            {
                return string.Empty;
            }
            return string.Join(",", subRelations.Select(t =>
            {
                var groupItem = groupedColumns[t.TableIdentifier];
                var select = BuildSelectSubClause(t.TableName, groupItem.ColumnItems.Select(s=>s.ColumnExpression), useWildcard);
                var subExpand = BuildExpendElement(t.TableIdentifier, groupedColumns, relations,useWildcard);
                // Nested query options inside an expand item are separated by ";", as OData expand
                // syntax requires.
                var expandElement = string.IsNullOrEmpty(subExpand) ? string.Empty : ";$expand=" + subExpand;
                return t.RelationName + "(" + select + expandElement + ")";
            }));
        }

        /// <summary>
        ///  if column is not found directly in odata schema,it can fond a same name column in odata schema
        ///  such as "first_name", the schema has a complex type "name" which contains "first" field
        /// </summary>
        private OdataColumnSchema GetOdataColumnSchema(string columnName, string tableName,out string complexTypeName)
        {
            // An empty tableName searches the columns of every table; otherwise tableName is
            // matched case-insensitively against entity set names. complexTypeName is set when the
            // match is a field inside a complex column.
            return ODataHelper.TryToMatchOdataColumnSchema(_schemaSet.Tables.Where(s => string.IsNullOrEmpty(tableName) || string.Equals(s.EntitySetName, tableName, StringComparison.InvariantCultureIgnoreCase))
                .SelectMany(s => s.Columns), 
                columnName, 
                _expandComplexType, 
                out complexTypeName);
        }
        private OdataColumnSchema GetOdataColumnSchema(string columnName, string tableName)
        {
            
            return GetOdataColumnSchema(columnName, tableName, out string s);
        }

        /// <summary>
        /// A complex-type field becomes a "Column/Field" path; a name not found in the schema is
        /// returned unchanged.
        /// </summary>
        private string GetRealColumnName(string columnName, string tableName)
        {
            var column = GetOdataColumnSchema(columnName, tableName, out var complexTypeName);
            if (column != null)
            {
                if (!string.IsNullOrEmpty(complexTypeName))
                    return column.ColumnName + "/" + complexTypeName;
                return column.ColumnName;
            }
            return columnName;
        }

        private ODataTable GetTableDefinition(string tableName)
        {
            // Matches on entity set name ignoring case and returns null when no table matches,
            // which each caller checks or relies on.
            return _schemaSet.Tables.FirstOrDefault(s => string.Equals(s.EntitySetName, tableName, StringComparison.InvariantCultureIgnoreCase));
        }

    }
}
