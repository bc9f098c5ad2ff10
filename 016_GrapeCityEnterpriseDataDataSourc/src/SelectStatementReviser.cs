/*
 * Resolves every table and column reference in a SELECT statement against table scopes supplied by
 * a caller-provided lookup. It works on a clone, so the input statement is left as it was. Each
 * FROM item becomes a TableScope: a real table comes from the lookup (cached), and a subquery is
 * revised recursively into a scope of its output columns. Column references in join constraints,
 * WHERE, HAVING, GROUP BY and the select list are rewritten to the canonical schema, table and
 * column names of the one scope that matches. A `*` is expanded into explicit qualified columns.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser
{
    public class SelectStatementReviser
    {
        /// <summary>
        /// Cache for lookups without a schema, keyed by table name and compared ignoring case, so
        /// "Orders" and "orders" share one entry.
        /// </summary>
        private Dictionary<string, TableScope> _tableInfoCache1;
        /// <summary>
        /// Cache for schema-qualified lookups, keyed by the tuple with the default comparer, so its
        /// keys are compared case-sensitively.
        /// </summary>
        private Dictionary<(string Schema, string Table), TableScope> _tableInfoCache2;
        /// <summary>
        /// Called with (schema, table), or (null, table) when no schema is given. It must return a
        /// scope whose TableIdentifier holds the canonical names written back into the statement.
        /// </summary>
        private Func<string, string, TableScope> _funcGetTableInfo;
        public SelectStatementReviser(Func<string, string, TableScope> funcGetTableInfo)
        {
            _tableInfoCache1 = new Dictionary<string, TableScope>(StringComparer.InvariantCultureIgnoreCase);
            _tableInfoCache2 = new Dictionary<(string Schema, string Table), TableScope>();
            _funcGetTableInfo = funcGetTableInfo;
        }
        public SelectStatement Revise(SelectStatement selectStatement)
        {
            var resultStatement = selectStatement.Clone();
            // The outermost query gets the fixed output alias "_ResultTable". Its returned scope
            // is not used here; only the mutated clone is returned.
            ReviseSelectStatement(resultStatement, (string.Empty, "_ResultTable"));
            return resultStatement;
        }
        private static (string Schema, string Table) CreateRandomAlias()
        {
            // Each call yields an empty schema and a new GUID string, so no two compound members
            // share an output name.
            return (string.Empty, Guid.NewGuid().ToString());
        }
        private TableScope ReviseSelectStatement(SelectStatement statement, (string Schema, string Table) outputAlias)
        {
            List<TableScope> useScopes;
            if (statement.IsCompound)
            {
                foreach (var compoundStatement in statement.CompoundStatements)
                {
                    // Each compound member is resolved on its own. Its scope is discarded and
                    // never joins useScopes, so the outer select list cannot see its columns.
                    ReviseSelectStatement(compoundStatement.Statement, CreateRandomAlias());
                }
                var table = ReviseTableOrSubquery(statement.TableOrSubquery);
                useScopes = new List<TableScope>()
                {
                    table
                };
            }
            else if (statement.IsJoin)
            {
                var table = ReviseTableOrSubquery(statement.TableOrSubquery);
                var tables = new List<TableScope>() { table };
                foreach (var joinTable in statement.JoinTables)
                {
                    var joinTableScope = ReviseTableOrSubquery(joinTable.Table);
                    tables.Add(joinTableScope);
                    // The constraint sees only the tables joined so far. In FROM a JOIN b ON x
                    // JOIN c ON y, x resolves against [a, b] and y against [a, b, c].
                    ReviseExpression(joinTable.JoinContraints, tables);
                }
                useScopes = tables;
            }
            else
            {
                useScopes = new List<TableScope>()
                {
                    ReviseTableOrSubquery(statement.TableOrSubquery)
                };
            }
            // WHERE, HAVING and GROUP BY resolve only against the FROM scopes, so names defined as
            // select-list aliases are not found here.
            if (statement.Where != null)
            {
                ReviseExpression(statement.Where, useScopes);
            }
            if (statement.Groupby != null)
            {
                if (statement.Groupby.Having != null)
                {
                    ReviseExpression(statement.Groupby.Having, useScopes);
                }
                foreach (var column in statement.Groupby.Columns)
                {
                    ReviseExpression(column, useScopes);
                }
            }
            // Columns
            var currentScope = new TableScope()
            {
                TableIdentifier = outputAlias,
                ColumnIdentifiers = new List<string>()
            };
            var columns = new List<ColumnExpression>();
            foreach (var column in statement.Columns)
            {
                // A keyword `*`, bare or table-qualified, is replaced by the explicit columns it
                // stands for, not resolved as a single column.
                if (column.IsKeywordExpr() && column.ColumnName == "*")
                {
                    var (columnNameList, expressionList) = ExpandKeywordAsterisk(column, useScopes);
                    currentScope.ColumnIdentifiers.AddRange(columnNameList);
                    columns.AddRange(expressionList);
                }
                else
                {
                    ReviseExpression(column, useScopes);
                    // The output name is the alias if present, else the column name. These names
                    // are what an enclosing query can reference through this scope.
                    currentScope.ColumnIdentifiers.Add(!string.IsNullOrEmpty(column.Alias) ? column.Alias : column.ColumnName);
                    columns.Add(column);
                }
            }
            // The select list is replaced wholesale, because star items expand into several new
            // ColumnExpression entries.
            statement.Columns = columns;
            return currentScope;
        }
        private TableScope ReviseTableOrSubquery(TableOrSubquery tableOrSubquery)
        {
            // qualifiedTable is the view of this FROM item whose Database and Name are rewritten
            // below.
            QualifiedTableName qualifiedTable = tableOrSubquery;
            if (tableOrSubquery.SubQueryStatement == null)
            {
                // For a table reference, Database is passed as the schema. An empty value routes
                // to the schema-less cache.
                var table = FindTable(qualifiedTable.Database, qualifiedTable.Name);
                // Writes the canonical names from the lookup back into the statement, replacing
                // the spelling the query used.
                qualifiedTable.Database = table.TableIdentifier.Schema;
                qualifiedTable.Name = table.TableIdentifier.Table;
                return table;
            }
            else
            {
                // A subquery's scope is named by its alias, with the Database value as schema.
                // Outer references like alias.col resolve against the subquery's output columns.
                return ReviseSelectStatement(tableOrSubquery.SubQueryStatement, (qualifiedTable.Database, tableOrSubquery.Alias));
            }
        }
        private void ReviseExpression(IExpression exp, IList<TableScope> useScopes)
        {
            // Only leaf expressions are rewritten. An expression with children is just a
            // container, and recursion reaches its column leaves.
            if (exp.SubExpressions != null && exp.SubExpressions.Any())
            {
                foreach (var sub in exp.SubExpressions)
                {
                    ReviseExpression(sub, useScopes);
                }
            }
            else
            {
                if (exp is ColumnExpression columnExpression)
                {
                    var schema = columnExpression.Database;
                    var table = columnExpression.TableName;
                    var column = columnExpression.ColumnName;
                    // Throws unless exactly one scope matches. The leaf is then rewritten in place
                    // to the scope's schema, table and stored column spelling.
                    var (targetTable, targetColumn) = FindObject(useScopes, schema, table, column);
                    columnExpression.Database = targetTable.TableIdentifier.Item1;
                    columnExpression.TableName = targetTable.TableIdentifier.Item2;
                    columnExpression.ColumnName = targetColumn;
                }
            }
        }
        private (List<string> columnNames, List<ColumnExpression> expressions) ExpandKeywordAsterisk(ColumnExpression exp, IList<TableScope> useScopes)
        {
            var schema = exp.Database;
            var table = exp.TableName;
            List<TableScope> scopes = null;
            // Find the scopes to expand using schema and table name
            if (string.IsNullOrEmpty(schema))
            {
                if (string.IsNullOrEmpty(table))
                {
                    // A bare `*` takes every scope in FROM order. For a(id) JOIN b(name) it yields
                    // [id, name], qualified with a and b respectively.
                    scopes = useScopes.ToList();
                }
                else
                {
                    // Table matching for star expansion ignores case, like FindObject.
                    var scope = useScopes.Where(s => StringEqual(s.TableIdentifier.Table, table)).ToList();
                    // A table-qualified star must match exactly one scope by table name. Zero or
                    // several matches throw.
                    if (scope.Count > 1)
                    {
                        throw new Exception($"Can't expand column (Table={table},Column=*) because multiple schema/table match.");
                    }
                    else if (scope.Count == 0)
                    {
                        throw new Exception($"Can't expand column (Table={table},Column=*) because no schema/table match.");
                    }
                    else
                    {
                        scopes = new List<TableScope>()
                        {
                            scope.First()
                        };
                    }
                }
            }
            else
            {
                // With a schema, both schema and table must match, ignoring case.
                var scope = useScopes.Where(s => StringEqual(s.TableIdentifier.Schema, schema) && StringEqual(s.TableIdentifier.Table, table)).ToList();
                if (scope.Count > 1)
                {
                    throw new Exception($"Can't expand column (Table={table},Column=*) because multiple schema/table match.");
                }
                else if (scope.Count == 0)
                {
                    throw new Exception($"Can't expand column (Schema={schema},Table={table},Column=*) because no schema/table match.");
                }
                else
                {
                    scopes = new List<TableScope>
                    {
                        scope.First()
                    };
                }
            }
            // columnNames and expressions are parallel lists in the same order, one entry per
            // column of each chosen scope.
            var columnNames = scopes.SelectMany(scope => scope.ColumnIdentifiers).ToList();
            var expressions = scopes.SelectMany(scope => scope.ColumnIdentifiers.Select(col => new ColumnExpression()
            {
                Database = scope.TableIdentifier.Item1,
                TableName = scope.TableIdentifier.Item2,
                ColumnName = col,
            })).ToList();
            return (columnNames, expressions);
        }
        private TableScope FindTable(string schema, string table)
        {
            // Try to get table using schema and table name
            if (string.IsNullOrEmpty(schema))
            {
                // The schema-less path calls the lookup at most once per table name, ignoring
                // case. A null table name makes ContainsKey throw ArgumentNullException.
                if (_tableInfoCache1.ContainsKey(table) == false)
                {
                    // The lookup receives null, not the empty string, as the schema.
                    var result = _funcGetTableInfo(null, table);
                    _tableInfoCache1.Add(table, result);
                    return result;
                }
                else
                {
                    return _tableInfoCache1[table];
                }
            }
            else
            {
                if (_tableInfoCache2.ContainsKey((schema, table)) == false)
                {
                    var result = _funcGetTableInfo(schema, table);
                    // The result is stored under the identifier the lookup returned, not under the
                    // requested key. The indexer assignment overwrites rather than throwing if
                    // that key already exists. A request whose casing differs from the returned
                    // names misses the ContainsKey check and calls the lookup again.
                    _tableInfoCache2[(result.TableIdentifier.Schema, result.TableIdentifier.Table)] = result;
                    return result;
                }
                else
                {
                    return _tableInfoCache2[(schema, table)];
                }
            }
        }
        internal static (TableScope tableScope, string targetColumn) FindObject(IEnumerable<TableScope> useScopes, string schema, string table, string column)
        {
            // Find target
            Predicate<TableScope> schemaPredicate = s => true;
            Predicate<TableScope> tablePredicate = s => true;
            Predicate<TableScope> columnPredicate = s => true;
            // An empty or null part constrains nothing. Each given part narrows the scopes by a
            // case-insensitive match.
            if (!string.IsNullOrEmpty(schema))
            {
                schemaPredicate = s => StringEqual(s.TableIdentifier.Schema, schema);
            }
            if (!string.IsNullOrEmpty(table))
            {
                tablePredicate = s => StringEqual(s.TableIdentifier.Table, table);
            }
            if (!string.IsNullOrEmpty(column))
            {
                columnPredicate = s => s.ColumnIdentifiers.Any(name => StringEqual(name, column));
            }
            // Exactly one scope must match. With scopes orders(id, total) and customers(id, name),
            // column "id" with no table matches both and throws. Adding table "orders" leaves one
            // match.
            var candidateScopes = useScopes.Where(s => schemaPredicate(s) && tablePredicate(s) && columnPredicate(s)).ToList();
            if (candidateScopes.Count > 1)
            {
                throw new Exception($"Can't find object (Schema={schema},Table={table},Column={column}). (multiple matches)");
            }
            else if (candidateScopes.Count == 0)
            {
                throw new Exception($"Can't find object (Schema={schema},Table={table},Column={column}).");
            }
            else
            {
                var targetTable = candidateScopes.First();
                // Returns the column as spelled in the scope, so "ID" in the query is rewritten to
                // "id" if the scope stores it that way.
                var targetColumn = targetTable.ColumnIdentifiers.FirstOrDefault(c => StringEqual(c, column));
                return (targetTable, targetColumn);
            }
        }
        internal static bool StringEqual(string a, string b)
        {
            // Case-insensitive comparison under the invariant culture, shared by star expansion
            // and object lookup.
            return StringComparer.InvariantCultureIgnoreCase.Compare(a, b) == 0;
        }
    }
    /// <summary>
    /// Context of a <see cref="SelectStatementReviser"/> scope
    /// </summary>
    public class TableScope
    {
        /// <summary>
        /// An ValueTuple represents Schema and Table name, not real Table's
        /// </summary>
        public (string Schema, string Table) TableIdentifier;
        /// <summary>
        /// Columns available in current scope
        /// </summary>
        public List<string> ColumnIdentifiers;
    }
}
