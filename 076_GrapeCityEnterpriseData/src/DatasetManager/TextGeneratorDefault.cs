/*
 * Turns a tree of ResultSet nodes into a single SQL SELECT string, together with the list of query
 * parameter values that the string refers to. Generate routes each node through GenerateInternal.
 * Outer, join and union nodes recurse into their children and wrap each child as a derived table
 * under a freshly generated alias. Raw table nodes emit the base SELECT with filter and
 * incremental-update WHERE clauses. Each builder collects its parameters section by section, in
 * the same order the sections appear in the text. Quoting, concatenation and placeholder naming
 * come from the delegate properties, which must be set before Generate is called, along with the
 * dictionaries and ViewModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Extensions.Logging;
using System.Collections;
using GrapeCity.Enterprise.Data.DatasetManager.SqlGeneration;
using GrapeCity.Enterprise.Data.Abstraction;
using System.Text;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Stateless between calls apart from its settable properties, so one instance can render
    /// several result sets once it is configured.
    /// </summary>
    internal class TextGeneratorDefault
    {
        /// <summary>
        /// When true, Generate returns every collected parameter, duplicates included, so values
        /// can be bound by position; when false, only the first entry per ParameterName is kept.
        /// </summary>
        public bool ParameteresMatchByIndex { get; set; } = false;

        /// <summary>
        /// Quotes identifiers through QuoteIdentifier and is also handed to ReviseGroupExpression;
        /// if it is unset, the first quoted name throws a NullReferenceException.
        /// </summary>
        public Func<string, string> QuoteFunc { get; set; }

        /// <summary>
        /// Receives already-rendered SQL pieces, such as a placeholder and the literal '%', and
        /// returns the provider's concatenation expression used to build LIKE patterns.
        /// </summary>
        public Func<string[], string> StrConcatFunc { get; set; }

        /// <summary>
        /// Maps a raw parameter name to a pair: the first item is written into the SQL text, and
        /// the second is stored as ParameterName.
        /// </summary>
        public ProviderInfoDelegates.GetQuoteParameter GetQuoteParameter { get; set; }

        //隐式添加的列（用于分组或者用于构建连接关系），记录对应在底层数据库的别名
        public Dictionary<ColumnIdentity, string> ImplictReferenceColumnsAliasDict { get; set; }

        /// <summary>
        /// Used only when group or aggregation expressions are rewritten by ReviseGroupExpression.
        /// </summary>
        public Dictionary<string, TableMetaInfo> TableFullNameInfoDict { get; set; }

        /// <summary>
        /// Used only when group or aggregation expressions are rewritten by ReviseGroupExpression.
        /// </summary>
        public Dictionary<string, Regex> ColumnOfTablesRegexDict { get; set; }

        /// <summary>
        /// Supplies the incremental update settings, the field metadata and the command model read
        /// by OnlyOneTable; it must be non-null whenever a raw or outer node is generated.
        /// </summary>
        public DataSetDocument ViewModel { get; set; }

        protected ILoggerFactory LoggerFactory { get; }
        protected ILogger Logger { get; }

        /// <summary>
        /// loggerFactory may be null, in which case Logger is null; the factory is still passed on
        /// to every SqlGenerator created here.
        /// </summary>
        public TextGeneratorDefault(ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
            Logger = loggerFactory?.CreateLogger<TextGeneratorDefault>();
        }

        /// <summary>
        /// Example: two filters bound to the same report parameter yield two entries with the same
        /// ParameterName; name mode keeps one, while index mode keeps both because each placeholder
        /// in the text needs its own value.
        /// </summary>
        public string Generate(ResultSet resultSet, out List<DataSetQueryValue> sqlParameters)
        {
            var sqlStr = GenerateInternal(resultSet, out var newSqlParameters);

            if (ParameteresMatchByIndex)
            {
                sqlParameters = newSqlParameters;
            }
            else
            {
                // LINQ GroupBy keeps groups in order of first occurrence, so the surviving
                // parameters keep the order in which they were collected.
                sqlParameters = newSqlParameters.GroupBy(s => s.ParameterName).Select(s => s.First()).ToList();
            }
            return sqlStr;
        }
        //递归构建
        private string GenerateInternal(ResultSet resultSet, out List<DataSetQueryValue> sqlParameters)
        {
            // Each branch fills sqlParameters from its builder; any other node type throws
            // NotSupportedException.
            switch (resultSet)
            {
                case OuterTableResult outerTableResult:
                    return GenerateOuterTableResult(outerTableResult, out sqlParameters);
                case JoinResult joinResult:
                    return GenerateJoinResult(joinResult, out sqlParameters);
                case UnionResult unionResult:
                    return GenerateUnionResult(unionResult, out sqlParameters);
                case RawTableResult rawTableResult:
                    return GenrateRawResult(rawTableResult, out sqlParameters);
                default:
                    throw new NotSupportedException();
            }
        }

        //从表结果集（非RawTableResult）
        private string GenerateOuterTableResult(OuterTableResult tableResult, out List<DataSetQueryValue> sqlParameters)
        {
            // Builds SELECT columns FROM (inner) alias, then an optional incremental WHERE, then
            // an optional GROUP BY. Parameters must follow that text order: columns, inner query,
            // incremental filter, group-by.
            var allParameters = new List<DataSetQueryValue>();
            // ToArray runs the lambda immediately, so column parameters enter allParameters before
            // those of the inner query.
            var columns = tableResult.Columns.Select(s =>
            {
                var newStr = NormalFieldToString(s, out var parameterList);
                allParameters.AddRange(parameterList);
                return newStr;
            }).ToArray();
            var columnStr = string.Join(",", columns);

            //生成内层语句
            var innerQueryStr = GenerateInternal(tableResult.InnerResultSet, out var parameterLst);
            allParameters.AddRange(parameterLst);

            // 生成 GROUP BY
            var groupbyParameters = new List<DataSetQueryValue>();
            // A null or empty GroupBy yields an empty string, so no clause is appended; group-by
            // parameters are buffered separately because the WHERE parameters must come first.
            var groupbyQueryStr = tableResult.GroupBy != null && tableResult.GroupBy.Any()
                ? "GROUP BY "
                  + string.Join(",", tableResult.GroupBy.Select(s =>
                  {
                      var newStr = NormalFieldToString(s, out var parameterList);
                      groupbyParameters.AddRange(parameterList);
                      return newStr;
                  }).ToArray())
                : string.Empty;

            //生成整个语句
            var resultStrBuider = new StringBuilder()
                .Append("SELECT ")
                .Append(columnStr)
                .Append(" FROM (")
                .Append(innerQueryStr)
                .Append(")")
                .Append(QuoteIdentifier(GenerationHelper.GetUniqueTempTableName()))
                .Append(" ");

            // useField is false here, so each incremental condition names the column as the inner
            // query exposes it (its Name when set) rather than the raw table field.
            if (BuildWhereClauseForIncrementalUpdate(false, out var where, out var incParameters))
            {
                allParameters.AddRange(incParameters);
                resultStrBuider.Append("WHERE ");
                resultStrBuider.Append(where);
                resultStrBuider.Append(" ");
            }
            // Appended only after the WHERE parameters so that the list matches the order of
            // placeholders in the text.
            allParameters.AddRange(groupbyParameters);
            resultStrBuider.Append(groupbyQueryStr);
            sqlParameters = allParameters;
            return resultStrBuider.ToString();
        }

        /// <summary>
        /// Joins the first result set with each joined set as "JoinType derived-table ON
        /// conditions"; join conditions add no parameters, so the list holds the first set's
        /// parameters followed by each right set's, in join order.
        /// </summary>
        private string GenerateJoinResult(JoinResult tableResult, out List<DataSetQueryValue> sqlParameters)
        {
            var allParameters = new List<DataSetQueryValue>();
            var resultList = new List<string>();

            var firstResultSetStatement = BuildResultInSubQueryJoin(tableResult.FirstResultSet, out var firstSqlParameters);
            allParameters.AddRange(firstSqlParameters);
            resultList.Add(firstResultSetStatement);
            foreach (var resultSet in tableResult.JoinedResultSets)
            {
                var joinData =
                    BuildResultInSubQueryJoin(resultSet.RightResultSet, out var rightSqlParameters);
                var joinConditionStr = string.Join(
                        " AND ",
                        resultSet.Conditions.Select(s =>
                        {
                            // Both sides are looked up by ColumnIdentity in the implicit column
                            // alias map; a column missing from the map throws
                            // KeyNotFoundException.
                            var leftColumn = ImplictReferenceColumnsAliasDict[s.LeftColumn];
                            var rightColumn = ImplictReferenceColumnsAliasDict[s.RightColumn];
                            return $"{QuoteIdentifier(leftColumn)} {s.Operator} {QuoteIdentifier(rightColumn)}";
                        })
                    );
                // JoinType and Operator are inserted as their string forms, and the leading space
                // separates each join from the previous part.
                resultList.Add($" {resultSet.JoinType} {joinData} ON {joinConditionStr}");
                allParameters.AddRange(rightSqlParameters);
            }

            //此时每个部分之间都已经有了空格
            sqlParameters = allParameters;

            string resultJoinAllStr = string.Join(" ", resultList);
            // The outer projection uses only each column's alias, or its DataField when the alias
            // is empty, so those names must already be exposed by the joined derived tables.
            var columns = tableResult.Columns.Select(s => QuoteIdentifier(string.IsNullOrEmpty(s.Alias) ? s.DataField : s.Alias));
            var columStr = string.Join(",", columns);
            var resultStr = "SELECT " + columStr + " FROM " + resultJoinAllStr;
            return resultStr;
        }
        //用于Join
        private string BuildResultInSubQueryJoin(ResultSet resultSet, out List<DataSetQueryValue> sqlParameters)
        {
            // A raw node is wrapped once as "(raw) alias". Any other node is wrapped twice, as
            // (SELECT cols FROM (inner) A) B, where A and B come from separate
            // GetUniqueTempTableName calls, so its columns are projected by alias or DataField
            // name.
            var resultStr = GenerateInternal(resultSet, out sqlParameters);
            if (resultSet is RawTableResult)
            {
                return "(" + resultStr + ") " + QuoteIdentifier(GenerationHelper.GetUniqueTempTableName());
            }
            else
            {
                var columns = resultSet.Columns.Select(s => QuoteIdentifier(string.IsNullOrEmpty(s.Alias) ? s.DataField : s.Alias));
                var columStr = string.Join(",", columns);
                return $"(SELECT {columStr} FROM ({resultStr}) {QuoteIdentifier(GenerationHelper.GetUniqueTempTableName())}) {QuoteIdentifier(GenerationHelper.GetUniqueTempTableName())}";
            }
        }
        //用于Union
        private string BuildResultInSubQueryUnion(ResultSet resultSet, out List<DataSetQueryValue> sqlParameters)
        {
            // A raw node is already a plain SELECT and is returned as is; any other node is
            // projected to its alias or DataField names, so every branch lines up by column name.
            var resultStr = GenerateInternal(resultSet, out sqlParameters);
            if (resultSet is RawTableResult)
            {
                return resultStr;
            }
            else
            {
                var columns = resultSet.Columns.Select(s => QuoteIdentifier(string.IsNullOrEmpty(s.Alias) ? s.DataField : s.Alias));
                var columStr = string.Join(",", columns);
                return $"SELECT {columStr} FROM ({resultStr}) {QuoteIdentifier(GenerationHelper.GetUniqueTempTableName())}";
            }
        }

        private string GenerateUnionResult(UnionResult unionResult, out List<DataSetQueryValue> sqlParameters)
        {
            var allParameters = new List<DataSetQueryValue>();
            var resultStrs = new List<string>();

            foreach (var resultSet in unionResult.UnionedResults)
            {
                var unionResultSetStatement = BuildResultInSubQueryUnion(resultSet, out var unionSqlParameters);
                resultStrs.Add(unionResultSetStatement);
                allParameters.AddRange(unionSqlParameters);
            }
            sqlParameters = allParameters;
            // With one branch no union keyword appears, and with no branches the result is an
            // empty string.
            return string.Join(" " + unionResult.UnionType + " ", resultStrs);
        }

        //生成原始结果集（处理优化）
        private string GenrateRawResult(RawTableResult rawTableResult, out List<DataSetQueryValue> sqlParameters)
        {
            var tableName = rawTableResult.Name;
            var allParameters = new List<DataSetQueryValue>();

            (var normalFieldStrs, var normalFieldParameters) = BuildNormalFieldStr();
            allParameters.AddRange(normalFieldParameters);

            var tableQueryStr = BuildTableQueryStr();

            (var filterStrs, var filterParameters) = BuildFilterStr();

            var resultStrBuider = new StringBuilder()
                .Append("SELECT ")
                .Append(normalFieldStrs)
                .Append(" FROM ")
                .Append(tableQueryStr)
                .Append(" ");

            // Tracks whether WHERE has been written, so the incremental clause is joined with AND
            // instead of starting a second WHERE.
            bool addWhereWord = false;

            //若过滤器里有字符串则加进去
            if (!string.IsNullOrEmpty(filterStrs))
            {
                // Filter parameters are added only when filter text exists, which keeps the list
                // in step with the emitted placeholders.
                allParameters.AddRange(filterParameters);
                if (!addWhereWord)
                {
                    resultStrBuider.Append("WHERE ");
                    addWhereWord = true;
                }
                resultStrBuider.Append(filterStrs);
                resultStrBuider.Append(" ");
            }

            // Only a query whose first table is not a union and that has no joins gets the
            // incremental clause here; useField is true, so raw field names are used.
            if (OnlyOneTable())
            {
                //构建IncrementalUpdate相应的where子句
                if (BuildWhereClauseForIncrementalUpdate(true, out var incrementalUpdateWhereStr, out var incrementalParameters))
                {
                    allParameters.AddRange(incrementalParameters);
                    if (!addWhereWord)
                    {
                        resultStrBuider.Append("WHERE ");
                        addWhereWord = true;
                    }
                    // Example: filter "x = p1" plus incremental "y > p2" gives "WHERE x = p1  AND
                    // y > p2 "; the extra spaces are harmless.
                    if (!string.IsNullOrEmpty(filterStrs))
                    {
                        resultStrBuider.Append(" AND ");
                    }
                    resultStrBuider.Append(incrementalUpdateWhereStr);
                    resultStrBuider.Append(" ");
                }
            }
            sqlParameters = allParameters;
            return resultStrBuider.ToString();

            //返回字符串与参数组成的元组
            (string, IEnumerable<DataSetQueryValue>) BuildNormalFieldStr()
            {
                // The lazy Select is materialized by ToArray below, so NormalFieldToString runs
                // once per column and its parameter lists are reused.
                var objs = rawTableResult.Columns.Select(s =>
                {
                    var fieldStr = NormalFieldToString(s, out var parameterList);
                    return (fieldStr, parameterList);
                });
                var strs2 = objs.ToArray();
                // Skips null or empty lists and flattens the rest in column order; the SelectMany
                // stays lazy until AddRange enumerates it.
                var parameters = strs2.Where(s => s.Item2 != null && s.Item2.Any()).SelectMany(s => s.Item2);
                string str = string.Join(",", strs2.Select(s => s.Item1));
                return (str, parameters);
            }

            //返回字符串与参数组成的元组
            (string, IEnumerable<DataSetQueryValue>) BuildFilterStr()
            {
                // A null Filter is treated as an empty list, for which BuildWhereClause returns an
                // empty string and no WHERE is written.
                var whereStr = BuildWhereClause(rawTableResult.Filter ?? new List<DataSetFilter>(), out var parameters);
                return (whereStr, parameters);
            }

            string BuildTableQueryStr()
            {
                // Schema and table are quoted separately and joined with a dot; an empty schema
                // gives just the quoted table name.
                var tableQueryStr = string.IsNullOrEmpty(rawTableResult.TableSchema)
                    ? QuoteIdentifier(rawTableResult.TableName)
                    : QuoteIdentifier(rawTableResult.TableSchema) + "." + QuoteIdentifier(rawTableResult.TableName);
                return tableQueryStr;
            }
        }

        #region Util

        //构建单列语句
        private string NormalFieldToString(NormalField normalField, out List<DataSetQueryValue> sqlParameters)
        {
            // Checks the field kinds in order: SQL expression, aggregation, aggregation
            // expression, then plain column. An aggregation field leaves the list empty because it
            // carries no parameters.
            sqlParameters = new List<DataSetQueryValue>();
            if ((normalField is SqlExpressionField sqlExpressionField))
            {
                //计算表达式
                var column = sqlExpressionField.Expression;
                // Group expressions are rewritten before parameters are read, so the parameter
                // scan sees the final text; the expression itself is emitted unquoted.
                if (sqlExpressionField.IsGroupExpression)
                {
                    column = ReviseGroupExpression(column);
                }
                sqlParameters = new SqlGenerator(LoggerFactory).ReadParametersInCustomSql(column);

                return string.IsNullOrEmpty(sqlExpressionField.Alias)
                    ? column
                    : column + " " + QuoteIdentifier(sqlExpressionField.Alias);
            }

            if (normalField is AggregationField aggregationField)
            {
                return BuildAggregateFunction(aggregationField);
            }

            if (normalField is AggregationExpressionField aggregationSqlField)
            {
                return BuildAggregateExpressionFunction(aggregationSqlField, out sqlParameters);
            }

            // The literal DataField "NULL" passes through unquoted, so it renders as a SQL null
            // constant rather than a column name.
            var column2 = normalField.DataField == "NULL"
                ? "NULL"
                : QuoteIdentifier(normalField.DataField);

            // The alias is added only when it is non-empty and differs from DataField under
            // IdentifierComparer; otherwise the bare quoted column is returned.
            return !string.IsNullOrEmpty(normalField.Alias) && !SqlGeneratorConstants.IdentifierComparer.Equals(normalField.Alias, normalField.DataField)
                ? column2 + " " + QuoteIdentifier(normalField.Alias)
                : column2;
        }
        //处理聚合函数
        protected virtual string BuildAggregateFunction(AggregationField aggregationField)
        {
            // Example: Aggregation "Sum", DataField "Qty", Alias "Total" give sum("Qty") "Total",
            // with the quote characters decided by QuoteFunc.
            var aggregateFunc = GetAggregateFunction(aggregationField.Aggregation);
            var column = QuoteIdentifier(aggregationField.DataField);
            var alias = QuoteIdentifier(aggregationField.Alias);
            return $"{aggregateFunc}({column}) {alias}";
        }

        //处理聚合表达式
        protected virtual string BuildAggregateExpressionFunction(AggregationExpressionField aggregationSqlField, out List<DataSetQueryValue> sqlParameters)
        {
            var aggregateFunc = GetAggregateFunction(aggregationSqlField.Aggregation);
            var expression = aggregationSqlField.Expression;
            var alias = QuoteIdentifier(aggregationSqlField.Alias);

            // Unlike SqlExpressionField, which is revised only when IsGroupExpression is set, an
            // aggregation expression is always revised.
            expression = ReviseGroupExpression(expression);

            sqlParameters = new SqlGenerator(LoggerFactory).ReadParametersInCustomSql(expression);
            return $"{aggregateFunc}({expression}) {alias}";
        }

        protected virtual string ReviseGroupExpression(string expression)
        {
            // Passes all three lookup dictionaries and the quote delegate, so they must be
            // populated before any group or aggregation expression is rendered.
            return GroupByExpressionHelper.ReviseGroupExpression(expression, TableFullNameInfoDict, ColumnOfTablesRegexDict, ImplictReferenceColumnsAliasDict, QuoteFunc);
        }


        //函数对齐
        protected virtual string GetAggregateFunction(string aggregationFunc)
        {
            // Lower-casing makes the match case-insensitive: "Average" gives AVG, "Distinct Count"
            // gives COUNT_DISTINCT, and anything else, such as "Max", passes through as "max". A
            // null aggregation throws.
            var funcLower = aggregationFunc.ToLower();
            switch (funcLower)
            {
                case "average":
                    return "AVG";
                case "distinct count":
                    return "COUNT_DISTINCT";
                default:
                    return funcLower;
            }
        }



        private string GetUniqueParamName()
        {
            // Returns "p" followed by the first 8 hex digits of a new GUID, fresh on every call,
            // so two filters with equal literals still get separate parameters.
            return "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
        //获取不同数据库的参数
        protected virtual (string identifier, string identifierWithQuote) GetParam(string identifierName) => GetQuoteParameter(identifierName);
        protected virtual string QuoteIdentifier(string str) => QuoteFunc(str);

        //构建过滤子句
        protected virtual string BuildWhereClause(IList<DataSetFilter> filterExpressions, out List<DataSetQueryValue> sqlParameters)
        {
            // Renders each filter as "quoted-column op value" and joins them with AND; an empty
            // list gives an empty string. A filter whose FilterValueDataType is "Parameter" reuses
            // its FilterValue names with a null Value to be bound elsewhere, while literal filters
            // get fresh names that carry the value.
            var allParameters = new List<DataSetQueryValue>();
            // Used only to decide whether a BETWEEN condition needs its own parentheses.
            bool onlyOneFilter = filterExpressions.Count == 1;
            var whereClauses = filterExpressions.Select(s =>
                {
                    var filterOperator = s.Operator.ToLower();
                    var op = filterOperator;
                    var val = string.Empty;
                    var isParameter = s.FilterValueDataType == "Parameter";
                    // Example: a parameter filter whose FilterValue.First is "Region" keeps the
                    // name Region; a literal filter gets a generated name such as "p" plus 8 hex
                    // digits.
                    var paramName = isParameter ? s.FilterValue.First.ToString() : GetUniqueParamName();
                    string paramName2 = null;

                    var (paramIentifier, paramWithQuoteIdentifier) = GetParam(paramName);
                    string paramWithQuoteIdentifier2;
                    // The LIKE variants wrap the placeholder in '%' through StrConcatFunc, so the
                    // bound value carries no wildcards; for example, contains gives col LIKE
                    // concat('%', placeholder, '%'). The default case uses the lower-cased
                    // operator text as is, such as "=" or ">=".
                    switch (filterOperator)
                    {
                        case "startswith":
                            op = "LIKE";
                            val = StrConcatFunc(new[] { paramIentifier, "'%'" });
                            break;
                        case "notstartswith":
                            op = "NOT LIKE";
                            val = StrConcatFunc(new[] { paramIentifier, "'%'" });
                            break;
                        case "endswith":
                            op = "LIKE";
                            val = StrConcatFunc(new[] { "'%'", paramIentifier });
                            break;
                        case "notendswith":
                            op = "NOT LIKE";
                            val = StrConcatFunc(new[] { "'%'", paramIentifier });
                            break;
                        case "contains":
                            op = "LIKE";
                            val = StrConcatFunc(new[] { "'%'", paramIentifier, "'%'" });
                            break;
                        case "notcontains":
                            op = "NOT LIKE";
                            val = StrConcatFunc(new[] { "'%'", paramIentifier, "'%'" });
                            break;
                        // BETWEEN needs two placeholders, taken from FilterValue.First and Second,
                        // and records both entries here in that order; the generic add at the end
                        // of the switch skips this operator.
                        case "between":
                            paramName2 = isParameter ? s.FilterValue.Second.ToString() : GetUniqueParamName();
                            (var paramIentifier2, paramWithQuoteIdentifier2) = GetParam(paramName2);
                            val = paramIentifier + " AND " + paramIentifier2;
                            allParameters.Add(new DataSetQueryValue
                            {
                                ParameterIdentifier = paramName,
                                ParameterName = paramWithQuoteIdentifier,
                                Value = isParameter ? null : s.FilterValue.First,
                                TargetType = s.FilterValue.TargetType
                            });
                            allParameters.Add(new DataSetQueryValue
                            {
                                ParameterIdentifier = paramName2,
                                ParameterName = paramWithQuoteIdentifier2,
                                Value = isParameter ? null : s.FilterValue.Second,
                                TargetType = s.FilterValue.TargetType
                            });
                            break;
                        // IS and IS NOT compare against null, so neither records a parameter.
                        case "is":
                            op = "IS";
                            val = "null";
                            break;
                        case "notis":
                            op = "IS NOT";
                            val = "null";
                            break;
                        // A parameter filter yields one parenthesized placeholder. A literal
                        // filter enumerates FilterValue.First and creates one fresh parameter per
                        // element, so three values give three placeholders in the list. A value
                        // that is not IEnumerable<object> yields no elements.
                        case "in":
                            op = "IN";
                            if (isParameter)
                            {
                                val = "(" + paramIentifier + ")";
                                allParameters.Add(new DataSetQueryValue
                                {
                                    ParameterIdentifier = paramName,
                                    ParameterName = paramWithQuoteIdentifier,
                                    Value = null
                                });
                            }
                            else
                            {
                                (string, string, string, object)[] paramIdentifiers = (s.FilterValue.First as IEnumerable<object> ?? Enumerable.Empty<object>())
                                    .Select(v =>
                                    {
                                        var paramName = GetUniqueParamName();
                                        (var paramIentifier, var paramWithQuoteIdentifier) = GetParam(paramName);
                                        return (paramName, paramWithQuoteIdentifier, paramIentifier, v);
                                    }).ToArray();
                                val = "(" + string.Join(",", paramIdentifiers.Select(v => v.Item3)) + ")";
                                allParameters.AddRange(paramIdentifiers.Select(v => new DataSetQueryValue
                                {
                                    ParameterIdentifier = v.Item1,
                                    ParameterName = v.Item2,
                                    Value = v.Item4
                                }));
                            }
                            break;
                        // Mirrors the IN case with a negated operator; SQL keywords are
                        // case-insensitive, so "Not IN" is accepted.
                        case "notin":
                            op = "Not IN";
                            if (isParameter)
                            {
                                val = "(" + paramIentifier + ")";
                                allParameters.Add(new DataSetQueryValue
                                {
                                    ParameterIdentifier = paramName,
                                    ParameterName = paramWithQuoteIdentifier,
                                    Value = null
                                });
                            }
                            else
                            {
                                (string, string, string, object)[] paramIdentifiers = (s.FilterValue.First as IEnumerable<object> ?? Enumerable.Empty<object>())
                                    .Select(v =>
                                    {
                                        var paramName = GetUniqueParamName();
                                        (var paramIentifier, var paramWithQuoteIdentifier) = GetParam(paramName);
                                        return (paramName, paramWithQuoteIdentifier, paramIentifier, v);
                                    }).ToArray();
                                val = "(" + string.Join(",", paramIdentifiers.Select(v => v.Item3)) + ")";
                                allParameters.AddRange(paramIdentifiers.Select(v => new DataSetQueryValue
                                {
                                    ParameterIdentifier = v.Item1,
                                    ParameterName = v.Item2,
                                    Value = v.Item4
                                }));
                            }
                            break;
                        default:
                            val = paramIentifier;
                            break;
                    }
                    // Adds the single parameter for the LIKE variants and the default comparison;
                    // the excluded operators have already recorded theirs or need none.
                    if (filterOperator != "between" && filterOperator != "is" && filterOperator != "notis" && filterOperator != "in" && filterOperator != "notin")
                    { 
                        allParameters.Add(new DataSetQueryValue
                        {
                            ParameterIdentifier = paramName,
                            ParameterName = paramWithQuoteIdentifier,
                            Value = isParameter ? null : s.FilterValue.First,
                            TargetType = s.FilterValue.TargetType
                        });
                    }
                    var filterExpressionString = $"{QuoteIdentifier(s.Column)} {op} {val}";

                    // When other conditions are joined with AND, the parentheses keep the inner
                    // AND grouped with its BETWEEN.
                    if (filterOperator == "between" && !onlyOneFilter)
                    {
                        filterExpressionString = "(" + filterExpressionString + ")";
                    }

                    return filterExpressionString;
                }).ToArray();
            sqlParameters = allParameters;
            var whereStr = string.Join(" AND ", whereClauses);
            return whereStr ?? string.Empty;
        }

        /// <summary>
        /// Returns false with null outputs when the dataset does not support incremental update or
        /// when any of its filters is not an IncrementalUpdateFilterEx. Otherwise it renders each
        /// Table-type filter with a non-null Value as "field op placeholder", joined by AND.
        /// </summary>
        private bool BuildWhereClauseForIncrementalUpdate(bool useField, out string where, out List<DataSetQueryValue> parameters)
        {
            var checker = new IncrementalUpdatableDatasetChecker();
            bool containsSpecificIncrementalUpdateFilter(GrapeCity.Enterprise.Data.Abstraction.IncrementalUpdateFilter f) => f is IncrementalUpdateFilterEx;

            // All returns true for an empty filter collection, so a dataset with no filters passes
            // this check and reaches the empty-result branch below.
            if (checker.SupportIncrementalUpdate(ViewModel) == false
                || (ViewModel.IncrementalUpdateSettings.Filters.All(containsSpecificIncrementalUpdateFilter) == false))
            {
                where = null;
                parameters = null;
                return false;
            }

            List<DataSetQueryValue> ps = new List<DataSetQueryValue>();
            var whereClauses = ViewModel.IncrementalUpdateSettings.Filters.Where(x => x.FilterType.Equals(GrapeCity.Enterprise.Data.Abstraction.FilterType.Table))
                .Cast<IncrementalUpdateFilterEx>()
                .Where(x => x.Value != null)
                .Select(s =>
                {
                    // The operator is lower-cased and inserted directly into the text; each
                    // condition gets a fresh placeholder.
                    var filterOperator = s.Operator.ToLower();
                    var op = filterOperator;
                    var val = string.Empty;
                    var paramName = GetUniqueParamName();
                    var (paramIentifier, paramWithQuoteIdentifier) = GetParam(paramName);

                    val = paramIentifier;

                    // Looks up the field by TableName and DataField to supply the TargetType; if
                    // no field matches, TargetType is null and the name is quoted.
                    var filterField = ViewModel.Fields.FirstOrDefault(f => f.TableName == s.Table && f.DataField == s.Field);
                    ps.Add(new DataSetQueryValue
                    {
                        ParameterIdentifier = paramName,
                        ParameterName = paramWithQuoteIdentifier,
                        Value = s.Value,
                        TargetType = filterField?.TypeName
                    });

                    // Raw queries (useField true) use the table field. Outer queries use Name when
                    // it is set, since that is the column the inner query exposes, and fall back
                    // to Field otherwise.
                    var fieldName = useField ? s.Field : string.IsNullOrEmpty(s.Name) ? s.Field : s.Name;
                    // A name is quoted only when no metadata was found or when its FieldType is
                    // "Normal", compared case-insensitively; fields of any other type are inserted
                    // unquoted.
                    fieldName = filterField != null && !StringComparer.InvariantCultureIgnoreCase.Equals(filterField.FieldType, "Normal") ? fieldName : QuoteIdentifier(fieldName);

                    var filterExpressionString = $"{fieldName} {op} {val}";
                    return filterExpressionString;
                }).ToArray();

            parameters = ps;
            // parameters is already assigned an empty list here, but callers read it only when the
            // method returns true.
            if (whereClauses.Any())
            {
                where = string.Join(" AND ", whereClauses) ?? string.Empty;
                return true;
            }
            else
            {
                where = null;
                return false;
            }
        }

        private bool OnlyOneTable()
        {
            // True when the first table is not a UnionTable and JoinRelations is null or empty;
            // "?.Any() != true" treats a null collection the same as an empty one.
            return ViewModel.Query.CommandModel.FirstTable.TableType != TableType.UnionTable && ViewModel.Query.CommandModel.JoinRelations?.Any() != true;
        }



        #endregion
    }
}
