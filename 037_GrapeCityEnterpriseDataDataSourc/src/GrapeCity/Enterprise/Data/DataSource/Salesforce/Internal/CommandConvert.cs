/*
 * Translates a parsed SQL SELECT into a Salesforce SOQL query string, together with a list that
 * describes each result column. The SQLToSOQL entry points parse the text if needed and build a
 * parameter lookup, then hand off to ConvertSelect. ConvertSelect checks table identifiers,
 * assigns unqualified columns to their table and builds relationship maps through
 * GetTableJoinMapping and TryParseJoin. It then expands stars and splits columns into the outer
 * select list and child-relationship subqueries, and appends WHERE (built recursively by
 * GenerateWhere), GROUP BY, ORDER BY, LIMIT and OFFSET. Every column reference passes through
 * GetRealColumnName, which prefixes the relationship path of a parent join. ConvertSelect changes
 * the statement's column objects in place.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression.ExpressionExtensions;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal
{
    internal static class CommandConvert
    {
        /// <summary>
        /// Only SELECT statements are converted; any other statement type yields an empty string
        /// and a null column list. Each tuple in the list holds the SOQL column name, the
        /// caller-facing name and whether the column came from an expression.
        /// </summary>
        public static (string, List<(string, string, bool)>) SQLToSOQL(ISQLStatement statement, SalesforceConnectionImpl connection, IEnumerable<DbParameter> parameters = null)
        {
            if (statement.Type == StatementType.Select)
            {
                // Keys drop the leading '@' and compare case-insensitively, so "@Id" and "id"
                // share one key, and ToDictionary throws if both are passed. A null parameter
                // sequence gives an empty dictionary.
                Dictionary<string, DbParameter> parametersDict = (parameters ?? Enumerable.Empty<DbParameter>()).ToDictionary(s => s.ParameterName.TrimStart('@'), v => v, StringComparer.InvariantCultureIgnoreCase);
                return ConvertSelect(statement as SelectStatement, connection, parametersDict);
            }
            return (string.Empty, null);
        }
        /// <summary>
        /// Parses the raw SQL text with GcSqlParser and then converts the result like the statement
        /// overload.
        /// </summary>
        static internal (string, List<(string, string, bool)>) SQLToSOQL(string sqlText, SalesforceConnectionImpl connection, IEnumerable<DbParameter> parameters = null)
        {
            ISQLStatement statement = new GcSqlParser().Parse(sqlText);
            return SQLToSOQL(statement, connection, parameters);
        }
        /// <summary>
        /// Maps each table identifier (from TableIdentifier()) to its table name for the base table
        /// and every joined table. It returns false as soon as two tables share an identifier,
        /// compared case-insensitively, because later lookups by identifier could not tell them
        /// apart.
        /// </summary>
        static bool TryGetTableIdentifierMapping(SelectStatement statement, out Dictionary<string, string> mappingDict)
        {
            mappingDict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            List<TableOrSubquery> tables = new List<TableOrSubquery> { statement.TableOrSubquery };
            if (statement.JoinTables != null)
            {
                tables.AddRange(statement.JoinTables.Select(s => s.Table));
            }
            foreach (var table in tables)
            {
                var tableIdentifier = table.TableIdentifier();
                if (mappingDict.ContainsKey(tableIdentifier))
                {
                    return false;
                }
                mappingDict.Add(tableIdentifier, table.Name);
            }
            return true;
        }
        /// <summary>
        /// Keeps only the duplicate check; the mapping itself is discarded.
        /// </summary>
        static bool CheckTableAliasValid(SelectStatement statement)
        {
            Dictionary<string, string> mappingDict;
            return TryGetTableIdentifierMapping(statement, out mappingDict);
        }
        static (string, List<(string, string, bool)>) ConvertSelect(SelectStatement statement, SalesforceConnectionImpl connection, Dictionary<string, DbParameter> parametersDict)
        {
            List<int> columnRequireQuotedIndexes = new List<int>();
            List<string> columnTranslatedNames = new List<string>();

            //check table validation 
            if (!CheckTableAliasValid(statement))
                throw new GcException(GcErrorCode.InvalidSQL);

            // One entry per table, the FROM table first and then the joins in order. It holds the
            // column names from the connection's SObject definition so that unqualified and star
            // columns can be resolved.
            List<(string TableIdentifier, string TableName, string TableAlias, List<string> ColumnNames)> tables = new List<(string TableIdentifier, string TableName, string TableAlias, List<string> ColumnNames)>
            {
                (statement.TableOrSubquery.TableIdentifier(), statement.TableOrSubquery.Name, statement.TableOrSubquery.Alias, connection.GetSObjectDefintion( statement.TableOrSubquery.Name).Columns.Select(s => s.ColumnName).ToList() )
            };
            if (statement.JoinTables != null)
            {
                foreach (var joinTable in statement.JoinTables)
                {
                    tables.Add((joinTable.Table.TableIdentifier(), joinTable.Table.Name, joinTable.Table.Alias, connection.GetSObjectDefintion(joinTable.Table.Name).Columns.Select(s => s.ColumnName).ToList()));
                }
            }

            #region compare table name with column details and update table name and table alias if empty table name
            // Only runs for joins. An unqualified plain column must exist in exactly one table's
            // definition, compared case-insensitively. If Name exists in both joined objects, or
            // in neither, the query is rejected; otherwise the column takes that table's name and
            // alias.
            foreach (var item in statement.Columns.Where(s => statement.IsJoin && !s.IsExpression && s.ColumnName != "*" && String.IsNullOrEmpty(s.TableName)))
            {
                var relatedTables = tables.Where(s => s.ColumnNames.Any(v => IgnoreCaseEquals(v, item.ColumnName)));
                if (relatedTables.Count() != 1)
                {
                    //different table's column have same name.
                    throw new GcException(GcErrorCode.InvalidSQL);
                }
                else
                {
                    item.TableName = relatedTables.First().TableName;
                    item.TableAlias = relatedTables.First().TableAlias;
                }
            }
            #endregion

            // Built before the select list is processed because every column name, WHERE, GROUP BY
            // and ORDER BY reference is resolved against these maps.
            List<TableRelationMapItem> maps = GetTableJoinMapping(statement, connection);

            //select
            List<ColumnExpression> realSelectColumns = new List<ColumnExpression>();
            foreach (var column in statement.Columns)
            {
                // An expression keeps its original text as the caller-facing name when it has no
                // alias. Its position is recorded so the result column is flagged as coming from
                // an expression.
                if (column.IsExpression)
                {
                    var oriName = column.ColumnName;
                    // A star inside an expression is rewritten to Id, so COUNT(*) is sent as
                    // COUNT(Id).
                    if (column.ColumnName.Contains("*"))
                    {
                        column.ColumnName = column.ColumnName.Replace("*", "Id");
                    }
                    realSelectColumns.Add(column);
                    columnRequireQuotedIndexes.Add(realSelectColumns.Count - 1);
                    columnTranslatedNames.Add(String.IsNullOrEmpty(column.Alias) ? oriName : column.Alias);
                }
                else if(column.ColumnName == "*")
                {
                    //select table.* -> select name,id,xxx
                    foreach (var table in (!String.IsNullOrEmpty(column.TableName) ? tables.Where(s=> IgnoreCaseEquals(s.TableIdentifier,column.TableIdentifier())) : tables))
                    {
                        // A star expands to every column of the matching table, or of all tables
                        // when unqualified, tagged with that table's name and alias so it resolves
                        // through the maps like an explicit column.
                        realSelectColumns.AddRange(table.ColumnNames.Select(s => new ColumnExpression() { TableName = table.TableName, ColumnName = s, TableAlias = table.TableAlias }));
                        // Each expanded column gets the star's alias as its caller-facing name,
                        // keeping columnTranslatedNames aligned one-to-one with realSelectColumns.
                        columnTranslatedNames.AddRange(Enumerable.Repeat(column.Alias, table.ColumnNames.Count()));
                    }
                }
                else
                {
                    realSelectColumns.Add(column);
                    columnTranslatedNames.Add(column.Alias);
                }
            }
            // Columns whose table was mapped as a child relationship are grouped by relationship
            // name; they are emitted as nested selects, not as outer columns.
            var subQueryDict = ExtractSubQueryDict(realSelectColumns, maps);
            
            // Whatever was not grouped into a subquery stays in the outer select list, in its
            // original order.
            var outMostColumns = realSelectColumns.Except(subQueryDict.SelectMany(s => s.Value));

            //select
            var selectSOQL = string.Join(",", outMostColumns.Select(c=> GetRealColumnName(maps, c) ?? ""));
                
            // Each child relationship becomes a nested select over bare column names, e.g.
            // relationship Contacts with LastName and Email gives (SELECT LastName,Email FROM
            // Contacts).
            var subSelectSOQL = string.Join(",", subQueryDict.Select(s => string.Join("," ,$"(SELECT {string.Join(",", s.Value.Select(v=>v.ColumnName))} FROM {s.Key})")));
           
           // FROM names only the base table; joined tables are reached through relationship paths
           // and nested selects, so no join syntax appears in SOQL.
           var soql = $"SELECT {selectSOQL}{(string.IsNullOrEmpty(subSelectSOQL) ? string.Empty : "," + subSelectSOQL)} FROM {statement.TableOrSubquery.Name}";
            
            //where
            if (statement.Where != null)
            {
                string whereSql = GenerateWhere(statement.Where, maps, parametersDict);
                soql += " WHERE " + whereSql;
            }

            //groupby
            if (statement.Groupby != null && statement.Groupby.Columns != null)
            {
                //still not supported subquery group by
                if (maps.Any(s=>s.IsSubQuery))
				{
                    // GROUP BY is rejected whenever any join was mapped as a child-relationship
                    // subquery.
                    throw new GcException(GcErrorCode.SalesforceSubQueryDoesNotSupportGroupBy);
				}
                // Qualified group columns are resolved to relationship paths; unqualified ones are
                // used as written.
                List<string> groupByColumns = statement.Groupby.Columns.Select(c=>
                {
                    if(!string.IsNullOrEmpty(c.TableName))
					{
                        var realColumName = GetRealColumnName(maps, c);
                        return realColumName ?? "";
                    }
                    return c.ColumnName;
                }).ToList();
                soql += " GROUP BY " + string.Join(",", groupByColumns);
            }

            //orderby
            if (statement.Orderby != null && statement.Orderby.Count > 0)
            {
                // Each ORDER BY column is resolved through the maps and followed by the
                // statement's sort order text.
                var orderbyStringArray = statement.Orderby.Select(s => $"{GetRealColumnName(maps, s.Column)} {s.Order}").ToList();
                soql += " ORDER BY " + string.Join(",", orderbyStringArray);
            }

            //limit
            if (statement.Limit.HasValue)
            {
                soql += string.Format(" LIMIT {0}", statement.Limit.Value);
            }

            //offset
            if (statement.Offset.HasValue)
            {
                soql += string.Format(" OFFSET {0}", statement.Offset.Value);
            }

            // The index is each outer-most column's position among all selected columns, which
            // is how the translated-name and quote lists are filled.
            int index = 0;
            // Subquery columns follow all outer columns in this list, matching neither the SQL
            // select order nor the SOQL text order for nested selects.
            List<(string, string, bool)> columns = new List<(string, string, bool)>();
            foreach (var column in outMostColumns)
            {
                // IndexOf returns the first matching position, which is the slot used when the
                // name and expression-flag lists were filled.
                index = realSelectColumns.IndexOf(column);
                columns.Add((GetRealColumnName(maps, column), columnTranslatedNames[index], columnRequireQuotedIndexes.Contains(index)));
            }
            foreach (var item in subQueryDict)
            {
                foreach (var subQuerycolumn in item.Value)
                {
                    // Child-relationship columns are reported as Relationship.Column, with no
                    // caller-facing name and the expression flag false.
                    columns.Add(($"{item.Key}.{subQuerycolumn.ColumnName}", null, false));
                }
            }
            return (soql, columns);
        }
        /// <summary>
        /// Uses the first non-subquery map whose identifier matches the column's table. If the
        /// joined table aliased a has relationship path R, then a.Name becomes R.Name. Columns of
        /// the base table, or of child-relationship tables, are returned bare.
        /// </summary>
        static string GetRealColumnName(List<TableRelationMapItem> maps,ColumnExpression column)
        {
            var map = maps.Where(s => !s.IsSubQuery).FirstOrDefault(v => IgnoreCaseEquals(column.TableIdentifier(), v.TableIdentifier));
            if (map != null)
            {
                return map.RelationshipName + "." + column.ColumnName;
            }
            return column.ColumnName;
        }
        /// <summary>
        /// Turns each join into a relationship map entry, in join order. A non-join statement gets
        /// an empty list, so every column later resolves to its bare name.
        /// </summary>
        static List<TableRelationMapItem> GetTableJoinMapping(SelectStatement statement,SalesforceConnectionImpl connection)
        {
            List<TableRelationMapItem> maps = new List<TableRelationMapItem>();
            if (!statement.IsJoin)
            {
                return maps;
            }
            //circleFrame represent the A in A left join B.
            string circleFrameTableIdentifier = statement.TableOrSubquery.TableIdentifier();

            //circleFrame left outer join circleFrame.
            foreach (var table in statement.JoinTables)
            {
                // The ON clause is read as a single binary operation whose two operands are
                // columns.
                OperationExpression expression = table.JoinContraints as OperationExpression;
                //we only support inner join and left outer join relation.
                if (table.JoinType != JoinType.Left && table.JoinType != JoinType.Inner)
                {
                    throw new GCSalesforceJoinConversionException(GcErrorCode.InvalidSQL);
                }
                if (expression.Operator != "=")
                {
                    //salesforce always use A foreignKey = B primaryKey for relationship expression
                    throw new GCSalesforceJoinConversionException(GcErrorCode.IncompatibleFunction);
                }
                var col1 = table.JoinContraints.SubExpressions[0] as ColumnExpression;
                var col2 = table.JoinContraints.SubExpressions[1] as ColumnExpression;

                // Works out which side of the ON clause belongs to the joined table and what kind
                // of Salesforce relationship links them.
                var ret = TryParseJoin(table.Table.TableIdentifier(), col1, col2, connection);
                string realName = ret.ChildRelationshipName;

                //add table relation maps
                string leftTableIdentifier = ret.LeftTableIdentifier;
                //wether leftTableIdentifier is a subquery(childRelationship).
                bool isLeftTableIdentifierSubQuery = ret.IsLeftTableIdentifierSubQuery;
                // A child relationship can only hang off the FROM table, because SOQL nests child
                // subqueries directly under the queried object. A child join from any other table
                // is rejected.
                if (isLeftTableIdentifierSubQuery)
                {
                    if (IgnoreCaseEquals(leftTableIdentifier, circleFrameTableIdentifier))
                    {
                        //only the circle frame can hold a subquery.
                        maps.Add(new TableRelationMapItem() { TableIdentifier = table.Table.TableIdentifier(), RelationshipName = realName, IsSubQuery = isLeftTableIdentifierSubQuery });
                    }
                    else
                    {
                        throw new GCSalesforceJoinConversionException(GcErrorCode.InvalidSQL);
                    }
                }
                else
                {
                    // A parent join chains onto the left table's existing parent path. Given c
                    // JOIN a ON c.AccountId = a.Id JOIN u ON a.OwnerId = u.Id, a maps to R1 and u
                    // to R1.R2. This only works if the left table's join appears earlier in the
                    // statement.
                    string foreignKeyTableRelationShipName = maps.Where(s=> !s.IsSubQuery).FirstOrDefault(v => IgnoreCaseEquals(v.TableIdentifier, leftTableIdentifier))?.RelationshipName;
                    string fullRelationShipName = (string.IsNullOrEmpty(foreignKeyTableRelationShipName) ? string.Empty : foreignKeyTableRelationShipName + ".") + realName;
                    //the order of relationshipName is related to query string.
                    maps.Add(new TableRelationMapItem() { TableIdentifier = table.Table.TableIdentifier(), RelationshipName = fullRelationShipName, IsSubQuery = isLeftTableIdentifierSubQuery });
                }
            }
            return maps;
        }
        /// <summary>
        /// Groups select columns by the child-relationship name of their table, compared
        /// case-insensitively, keeping the order in which columns appear within each group.
        /// </summary>
        static Dictionary<string, List<ColumnExpression>> ExtractSubQueryDict(IEnumerable<ColumnExpression> realSelectColumns,List<TableRelationMapItem> maps)
        {
            Dictionary<string, List<ColumnExpression>> subQueryDict = new Dictionary<string, List<ColumnExpression>>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var column in realSelectColumns)
            {
                var map = maps.Where(s => s.IsSubQuery).FirstOrDefault(v => IgnoreCaseEquals(column.TableIdentifier(), v.TableIdentifier));
                if (map != null)
                {
                    subQueryDict.TryGetValue(map.RelationshipName, out List<ColumnExpression> columns);
                    if (columns == null)
                    {
                        columns = new List<ColumnExpression>();
                        subQueryDict[map.RelationshipName] = columns;
                    }
                    columns.Add(column);
                }
            }
            return subQueryDict;
        }
        /// <summary>
        /// The right table is the joined one; the other ON column belongs to the left table. Id on
        /// the right means the left column must be a lookup whose ReferenceTo lists the right
        /// object, which gives a parent path. Id on the left means the left object must declare a
        /// child relationship for that right object and field, which gives a subquery. When both
        /// columns are Id, the parent case is tried first.
        /// </summary>
        static (string ChildRelationshipName, string LeftTableIdentifier, bool IsLeftTableIdentifierSubQuery) TryParseJoin(string rightTableIdentifier, ColumnExpression col1, ColumnExpression col2, SalesforceConnectionImpl connection)
        {
            ColumnExpression rightTableColumn = null;
            if (IgnoreCaseEquals(col1.TableIdentifier(), rightTableIdentifier))
            {
                rightTableColumn = col1;
            }
            else if (IgnoreCaseEquals(col2.TableIdentifier(), rightTableIdentifier))
            {
                rightTableColumn = col2;
            }
            if (rightTableColumn == null)
            {
                throw new GcException(GcErrorCode.InvalidSQL);
            }
            // If both columns belong to the joined table, col1 is treated as right and col2 as
            // left.
            ColumnExpression leftTableColumn = rightTableColumn == col1 ? col2 : col1;

            if (IgnoreCaseEquals(rightTableColumn.ColumnName, "Id"))
            {
                // The left object's definition is looked up by the column's table name, not its
                // alias.
                var column = connection.GetSObjectDefintion(leftTableColumn.TableName).Columns.FirstOrDefault(s => IgnoreCaseEquals(s.ColumnName, leftTableColumn.ColumnName));
                if (column != null && column.ReferenceTo != null && column.ReferenceTo.Any(s => IgnoreCaseEquals(s, rightTableColumn.TableName)))
                {
                    return (column.RelationshipName, leftTableColumn.TableIdentifier(), false);
                }
                throw new GcException(GcErrorCode.InvalidSQL);
            }
            else if (IgnoreCaseEquals(leftTableColumn.ColumnName, "Id"))
            {
                // Looks up the child relationship whose child object and field match the
                // right-hand column; the definition may have no child relationships at all.
                ChildRelationship column = connection.GetSObjectDefintion(leftTableColumn.TableName).ChildRelationships?.
                    FirstOrDefault(s => IgnoreCaseEquals(s.ChildSObject, rightTableColumn.TableName) && IgnoreCaseEquals(s.Field, rightTableColumn.ColumnName));
                if (column != null)
                {
                    return (column.RelationshipName, leftTableColumn.TableIdentifier(), true);
                }
                throw new GcException(GcErrorCode.InvalidSQL);
            }
            else
            {
                //must has a related column name Id on one side.
                throw new GcException(GcErrorCode.IncompleteRelationship);
            }
        }
        /// <summary>
        /// Culture-invariant, case-insensitive comparison used for all table, column, relationship
        /// and operator matching in this file.
        /// </summary>
        static bool IgnoreCaseEquals(string str1, string str2)
        {
            return String.Equals(str1, str2, StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Recursively renders a WHERE expression tree, wrapping each operation in parentheses so
        /// the original grouping survives. allowWildCard is true only for the right operand of LIKE
        /// or NOT LIKE.
        /// </summary>
        static string GenerateWhere(IExpression where, List<TableRelationMapItem> maps, Dictionary<string, DbParameter> parametersDict, bool allowWildCard = false)
        {
            if (where == null)
            {
                return String.Empty;
            }

            var containsOptrs = new List<string>
            {
                "IN",
                "NOT IN"
            };
            var logicOptrs = new List<string>
            {
                "AND",
                "OR",
                "=",
                "=",
                "!=",
                "<>",
                "NOT",
                "LIKE",
                "NOT LIKE",
                "IS",
                "IS NOT",
                ">",
                ">=",
                "<",
                "<="
            };
            var exchangeDict = new List<(string, string)>
            {
                ("IS", "="),
                ("IS NOT", "!=")
            };
            // A binary operator that is in neither list, or any non-binary, non-unary operation,
            // falls through to the InvalidSQL exception at the end.
            if (where.Type == ExpressionType.Operation)
            {
                var operationExpression = where as OperationExpression;
                var upperOptr = operationExpression.Operator.ToUpper();
                switch (operationExpression.OperationType)
                {
                    case OperationType.Binary:
                        if (containsOptrs.Contains(upperOptr))
                        {
                            var left = GenerateWhere(operationExpression.SubExpressions[0], maps, parametersDict);
                            // The right side of IN is a list expression whose items are rendered
                            // one by one and joined inside parentheses.
                            var inValue = $"({String.Join(",", operationExpression.SubExpressions[1].SubExpressions.Select(e => GenerateWhere(e, maps, parametersDict)))})";
                            return $"({left} {upperOptr} {inValue})";
                        }
                        else if (logicOptrs.Contains(upperOptr))
                        {
                            // IS becomes = and IS NOT becomes !=; every other listed operator is
                            // kept in upper case.
                            var finalOperator = exchangeDict.Any(m => m.Item1 == upperOptr) ? exchangeDict.First(m => m.Item1 == upperOptr).Item2 : upperOptr;
                            bool isLike = StringComparer.InvariantCultureIgnoreCase.Equals(finalOperator, "LIKE");
                            bool isNotLike = StringComparer.InvariantCultureIgnoreCase.Equals(finalOperator, "NOT LIKE");
                            var left = GenerateWhere(operationExpression.SubExpressions[0], maps, parametersDict);
                            var right = GenerateWhere(operationExpression.SubExpressions[1], maps, parametersDict, isLike || isNotLike);

                            if (isNotLike)
                            {
                                // NOT LIKE is written as NOT wrapped around a LIKE test.
                                return $"(NOT({left} Like {right}))";
                            }
                            return $"({left} {finalOperator} {right})";
                        }
                        break;
                    case OperationType.Unary:
                        return $"({upperOptr} {GenerateWhere(operationExpression.SubExpressions[0], maps, parametersDict)})";
                    default:
                        break;
                }
            }
            else if (where.Type == ExpressionType.Between)
            {
                string colName = GenerateWhere(where.SubExpressions[0], maps, parametersDict);
                string min = GenerateWhere(where.SubExpressions[1], maps, parametersDict);
                string max = GenerateWhere(where.SubExpressions[2], maps, parametersDict);
                // BETWEEN expands to two comparisons, repeating the column text, e.g. (Amount >=
                // 10 AND Amount <= 20).
                return $"({colName} >= {min} AND {colName} <= {max})";
            }
            else if (where.Type == ExpressionType.Column)
            {
                ColumnExpression colExp = where as ColumnExpression;
                return GetRealColumnName(maps, colExp);
            }
            else if (where.Type == ExpressionType.Literal)
            {
                LiteralValueExpression literalExp = where as LiteralValueExpression;
                if (literalExp.ValueType == LiteralValueType.String)
                {
                    // String literals are quoted and escaped; other literal values are emitted
                    // verbatim.
                    return $"'{EscapeValue(literalExp.Value, allowWildCard)}'";
                }
                else
                {
                    return literalExp.Value;
                }
            }
            else if (where.Type == ExpressionType.Param)
            {
                ParamExpression paramExpression = where as ParamExpression;
                string paramName = paramExpression.ParamName;
                // Parameter names are matched without their leading '@', in the same
                // case-insensitive way as the dictionary keys.
                if (parametersDict.TryGetValue(paramName.TrimStart('@'), out DbParameter parameter))
                {
                    Type type = parameter.Value.GetType();
                    if (DataTypeHelper.NumericTypes.Contains(type))
                    {
                        // Numbers use invariant culture, so a decimal always renders with '.'.
                        return Convert.ToString(parameter.Value, CultureInfo.InvariantCulture);
                    }
                    else if (DataTypeHelper.DateTimeTypes.Contains(type))
                    {
                        //salesforce requires datetime type end with "Z"
                        object dateValue = parameter.Value is DateTime dt && dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : parameter.Value is DateTimeOffset dto ? dto.UtcDateTime : parameter.Value;
                        // Local DateTime values and DateTimeOffset values are converted to UTC
                        // first, then written in the sortable yyyy-MM-ddTHH:mm:ss form with Z
                        // appended.
                        return string.Format("{0:s}", dateValue) + "Z";
                    }
                    else if (DataTypeHelper.StringTypes.Contains(type))
                    {
                        // String parameters are quoted, and their _ and % are escaped even inside
                        // LIKE, unlike string literals.
                        return $"'{EscapeValue(parameter.Value.ToString(), false)}'";
                    }
                    else if (typeof(bool) == type)
                    {
                        // Booleans render as lowercase true or false.
                        return parameter.Value.ToString().ToLower() ?? "";
                    }
                    else
                    {
                        // Any other value type is rejected, and the type name is attached to the
                        // exception.
                        throw new GcException(GcErrorCode.UnsupportedDataType).AddInfo("ValueTypeName", type.Name);
                    }
                }
                else
                {
                    // An unknown parameter renders as an empty string, leaving that operand blank
                    // in the clause.
                    return string.Empty;
                }
            }
            throw new GcException(GcErrorCode.InvalidSQL);
        }
        /// <summary>
        /// Backslashes are doubled first so the backslashes added by the later replacements are not
        /// doubled again. O'Brien_1 becomes O\'Brien\_1 outside LIKE; inside LIKE, _ and % are left
        /// alone so they keep working as wildcards.
        /// </summary>
        static string EscapeValue(string value, bool allowWildCard)
        {
            value = value.Replace(@"\", @"\\");
            value = value.Replace(@"'", @"\'");
            if (!allowWildCard)
            {
                value = value.Replace(@"_", @"\_");
                value = value.Replace(@"%", @"\%");
            }
            return value;
        }
    }
}
