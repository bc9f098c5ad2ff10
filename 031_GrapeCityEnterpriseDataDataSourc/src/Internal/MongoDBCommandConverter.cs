/*
 * Converts parsed SQL statements into MongoDB command documents (BsonDocument) for the select,
 * insert, update and delete statement types. A statement is dispatched by type: inserts, updates
 * and deletes become single write commands, and selects become "aggregate" commands whose pipeline
 * is assembled stage by stage ($lookup/$unwind for a join or sub-table, $addFields and $match for
 * filters, $group, $project, $sort, $limit, $skip). Column metadata comes from the table map,
 * whose Columns rows carry ColumnName, Path, IsSubTable and DataType. Parameter values come from
 * the parameter list. Filter building and expression evaluation share caller-owned addFields and
 * group documents: conditions that are not plain field filters are computed into GUID-named
 * temporary fields, and nested aggregates become GUID-named accumulators.
 */
using System;
using System.Collections.Generic;
using System.Data;
using StatementType = GrapeCity.Enterprise.Data.DataSource.Common.Expression.StatementType;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using MongoDB.Bson;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    /// <summary>
    /// Holds only read-only references set by the constructor; every conversion builds new
    /// documents, so one instance can convert several statements against the same tables and
    /// parameters.
    /// </summary>
    internal class MongoDBCommandConverter
    {
        /// <summary>
        /// Table metadata keyed by table name. GetTableInfo matches keys ignoring case, but the
        /// direct indexers elsewhere use the dictionary's own comparer. The first entry in
        /// enumeration order serves as the default table for unqualified wildcards and for the
        /// aggregation collection.
        /// </summary>
        private readonly IDictionary<string, MongoDBTableInfo> _tableInfoes;
        /// <summary>
        /// Bound parameter values. GetParameterValue and GetParameterStringValue match names
        /// ignoring case, while the DISTINCT group, projection and IN-list paths compare names with
        /// == and are therefore case-sensitive.
        /// </summary>
        private readonly IEnumerable<GCDbParameter> _parameters;
        /// <summary>
        /// When set, it is written as cursor.batchSize on aggregate commands. When null, an empty
        /// cursor document is sent, which leaves the batch size to the server.
        /// </summary>
        private readonly int? _batchSize;

        /// <summary>
        /// Stores the arguments without checking them, so an empty table map or a null parameter
        /// list only fails once a conversion path first touches it.
        /// </summary>
        public MongoDBCommandConverter(IDictionary<string, MongoDBTableInfo> tableInfoes, IEnumerable<GCDbParameter> parameters, int? batchSize = null)
        {
            _tableInfoes = tableInfoes;
            _parameters = parameters;
            _batchSize = batchSize;
        }

        /// <summary>
        /// This is an iterator, so nothing is converted until the caller enumerates the result, and
        /// conversion exceptions surface at that point. The first document is the command for the
        /// statement itself. For a compound select, one further select command follows for each
        /// compound part, in the order the parts are listed.
        /// </summary>
        public IEnumerable<BsonDocument> SQLToMongoDBCommand(ISQLStatement statement)
        {
            var result = SQLToMongoCommandDocument(statement);
            yield return result;

            // Only selects can be compound; other statement types yield exactly one document.
            var selectStmt = statement as SelectStatement;
            if (selectStmt != null && selectStmt.IsCompound == true)
            {
                foreach (CompoundSelectStatement compoundStmt in selectStmt.CompoundStatements)
                {
                    var doc = GenerateSelectCommandBsonDocument(compoundStmt.Statement);
                    yield return doc;
                }
                yield break;
            }
        }

        /// <summary>
        /// Parsing is not deferred: this method is not an iterator, so a parse error is thrown
        /// here. Conversion errors wait until the returned sequence is enumerated.
        /// </summary>
        public IEnumerable<BsonDocument> SQLToMongoDBCommand(string sql)
        {
            ISQLStatement statement = new GcSqlParser(null).Parse(sql);
            return this.SQLToMongoDBCommand(statement);
        }

        #region Generate mongodb command

        /// <summary>
        /// Both branches produce an "aggregate" command. DISTINCT gets a grouping pipeline that
        /// collapses duplicates; every other select goes through the general pipeline builder.
        /// </summary>
        private BsonDocument GenerateSelectCommandBsonDocument(SelectStatement statement)
        {
            if (!statement.IsDistinct)
                return GenerateAggregateCommandBsonDocument(statement);
            else
                return GenerateDistinctCommandBsonDocument(statement);
        }

        /// <summary>
        /// Produces a delete command with one delete spec. The filter is built with no aggregate
        /// table and no addFields document, so only conditions that map directly onto field filters
        /// can be expressed.
        /// </summary>
        private BsonDocument GenerateDeleteCommandBsonDocument(DeleteStatement statement)
        {
            var rootDoc = new BsonDocument();
            rootDoc["delete"] = statement.Table.Name;

            var deleteDoc = new BsonDocument();
            deleteDoc["q"] = GenerateFilterBsonDocument(statement.Where, null, null, null);
            // In the MongoDB delete command, a limit of 0 removes every document matching q rather
            // than only the first.
            deleteDoc["limit"] = 0;

            rootDoc["deletes"] = new BsonArray(new[] { deleteDoc });

            return rootDoc;
        }

        /// <summary>
        /// Each VALUES row becomes one document, with column i taking value i of that row. Example:
        /// INSERT INTO t (a, b) VALUES (1, 'x'), (2, 'y') gives documents {a:1, b:"x"} and {a:2,
        /// b:"y"} under "documents".
        /// </summary>
        private BsonDocument GenerateInsertCommandBsonDocument(InsertStatement statement)
        {
            var docs = new List<BsonDocument>();
            // Every row must hold at least Columns.Count values or the inner index runs past the
            // row.
            for (int rowIdx = 0; rowIdx < statement.Values.Count; ++rowIdx)
            {
                var doc = new BsonDocument();
                for (int colIdx = 0; colIdx < statement.Columns.Count; ++colIdx)
                {
                    // Each value must be a LiteralValueExpression. Any other expression makes the
                    // as-cast yield null, and the call on it throws a NullReferenceException.
                    doc[statement.Columns[colIdx]] = BsonValue.Create((statement.Values[rowIdx][colIdx] as LiteralValueExpression).GetLiteralValue(BsonNull.Value));
                }

                docs.Add(doc);
            }

            var rootDoc = new BsonDocument();
            rootDoc["insert"] = statement.Table.Name;
            rootDoc["documents"] = new BsonArray(docs);

            return rootDoc;
        }

        /// <summary>
        /// Builds one update spec. With multi set to true, every document matching q is changed.
        /// Assignments go under $set, so fields that are not assigned keep their values.
        /// </summary>
        private BsonDocument GenerateUpdateCommandBsonDocument(UpdateStatement statement)
        {
            var updateDoc = new BsonDocument{ {"u", new BsonDocument { { "$set", new BsonDocument() } } },
                                              { "multi", true }};

            // As with inserts, each assigned value must be a literal. A later assignment to the
            // same column name overwrites the earlier entry in $set.
            foreach (AssignExpression assignExpr in statement.Assignments)
            {
                updateDoc["u"]["$set"][assignExpr.Column.ColumnName] = BsonValue.Create((assignExpr.Value as LiteralValueExpression).GetLiteralValue(BsonNull.Value));
            }

            updateDoc["q"] = GenerateFilterBsonDocument(statement.Where, null, null, null);

            var rootDoc = new BsonDocument();
            rootDoc["update"] = statement.Table.Name;
            rootDoc["updates"] = new BsonArray(new[] { updateDoc });
            
            return rootDoc;
        }


        /// <summary>
        /// Statement types other than the four handled cases throw a GcException that records the
        /// type name.
        /// </summary>
        private BsonDocument SQLToMongoCommandDocument(ISQLStatement statement)
        {
            switch (statement.Type)
            {
                case StatementType.Select:
                    return GenerateSelectCommandBsonDocument(statement as SelectStatement);
                case StatementType.Delete:
                    return GenerateDeleteCommandBsonDocument(statement as DeleteStatement);
                case StatementType.Insert:
                    return GenerateInsertCommandBsonDocument(statement as InsertStatement);
                case StatementType.Update:
                    return GenerateUpdateCommandBsonDocument(statement as UpdateStatement);
                default:
                    throw new GcException(GcErrorCode.ExecutorUnKnownStatementType)
                        .AddInfo("StatementType", statement.Type.ToString());
            }
        }

        #region helper
        /// <summary>
        /// Resolves the table metadata that owns a column. A table-qualified column matches a map
        /// key ignoring case. An unqualified column is searched by the name it refers to, in each
        /// table's Columns in enumeration order. Example: with tables A and B both holding "price",
        /// an unqualified price resolves to whichever of the two enumerates first.
        /// </summary>
        private MongoDBTableInfo GetTableInfo(ColumnExpression colExpr)
        {
            if (!string.IsNullOrEmpty(colExpr.TableName))
            {
                // A qualifier that matches no key falls through to the exception at the end rather
                // than trying the unqualified search.
                var tableName = _tableInfoes.Keys.FirstOrDefault(k => colExpr.TableName.Equals(k, StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrEmpty(tableName))
                    return _tableInfoes[tableName];
            }
            else
            {
                var referedColName = this.GetReferedColumnName(colExpr);
                // A wildcard, or an expression that refers to no column (such as a constant),
                // falls back to the first table. An empty map makes First throw
                // InvalidOperationException.
                if ("*" == referedColName || string.IsNullOrEmpty(referedColName))
                {
                    return _tableInfoes.First().Value;
                }
                
                // Takes the first table whose Columns hold a row with that ColumnName, ignoring
                // case.
                foreach (var table in _tableInfoes)
                {
                    var existsRow = table.Value.Columns.Any(c => referedColName.Equals(c["ColumnName"].ToString(), StringComparison.OrdinalIgnoreCase));
                    if (existsRow)
                        return table.Value;
                }
            }

            // Reached when the named table is absent or when no table lists the referred column.
            throw new GcException(GcErrorCode.ExecutorColumnInfoNotFoundbtTableName)
                .AddInfo("TableName", colExpr.TableName)
                .AddInfo("ColumnName", colExpr.ColumnName);
        }
        #endregion

        /// <summary>
        /// Builds a find command, as opposed to an aggregate one: filter from WHERE, an optional
        /// projection, then sort, limit and skip. The filter gets no addFields document, so
        /// conditions that need computed fields cannot be expressed here.
        /// </summary>
        private BsonDocument GenerateFindCommandBsonDocument(SelectStatement statement)
        {
            var rootDoc = new BsonDocument();
            rootDoc["find"] = statement.TableOrSubquery.Name;

            var filterDoc = GenerateFilterBsonDocument(statement.Where, null, null, null);
            rootDoc["filter"] = filterDoc;

            // Left null when NeedProjection says the server's full documents suffice. The null
            // also tells HandleSelectedColumnExpression, called for ORDER BY columns below, to add
            // nothing.
            BsonDocument projectionDoc = this.NeedProjection(statement) ? new BsonDocument() : null;
            if (null != projectionDoc)
            {
                foreach (ColumnExpression col in statement.Columns)
                {
                    var tableInfo = this.GetTableInfo(col);
                    string referedColName = this.GetReferedColumnName(col);
                    // Wildcards add no projection entries in this builder.
                    if (referedColName != "*")
                    {
                        var columnInfo = tableInfo.Columns.FirstOrDefault(c => referedColName.Equals(c["ColumnName"].ToString(), StringComparison.OrdinalIgnoreCase));
                        var columnPath = columnInfo["Path"].ToString();
                        var columnName = columnInfo["ColumnName"].ToString();
                        var projectName = columnName;

                        // A column marked IsSubTable stands for a whole embedded array, so the
                        // array's path (commas turned into dots) is projected instead of one
                        // field.
                        if ((bool)columnInfo["IsSubTable"])
                        {
                            projectName = columnInfo["Path"].ToString().Replace(',', '.');
                        }
                        else
                        {
                            // Path uses commas between nesting levels. Columns with a path are
                            // flattened names, and the branch below rebuilds the dotted field path
                            // from them.
                            if (!string.IsNullOrEmpty(columnPath))
                            {
                                string expandedFiledName = columnPath.Replace(',', '_');
                                // Example: Path "addr,geo" gives expanded name "addr_geo".
                                // ColumnName "addr_geo_lat" starts with "addr_geo_", so the prefix
                                // is stripped and the projected name becomes "addr.geo.lat".
                                if (columnName.StartsWith(expandedFiledName+"_", StringComparison.OrdinalIgnoreCase))
                                {
                                    projectName = columnPath.Replace(',', '.') + "." + columnName.Substring(expandedFiledName.Length + 1);
                                }
                                else
                                {
                                    // When the column name does not carry the flattened prefix,
                                    // the path is joined with underscores. Example: Path
                                    // "addr,geo" with ColumnName "zip" gives "addr_geo.zip".
                                    projectName = columnPath.Replace(',', '_') + "." + columnName;
                                }
                            }
                        }

                        projectionDoc[projectName] = 1;
                    }
                }

                rootDoc["projection"] = projectionDoc;
            }

            // Each ORDER BY column is first registered in the projection (when there is one), then
            // sorted by its raw ColumnName. Only the exact string "ASC" gives 1; any other value,
            // including lowercase "asc", sorts descending.
            if (statement.Orderby != null && statement.Orderby.Count > 0)
            {
                rootDoc["sort"] = new BsonDocument();
                foreach (var orderbyCol in statement.Orderby)
                {
                    this.HandleSelectedColumnExpression(orderbyCol.Column, null, projectionDoc);
                    rootDoc["sort"][orderbyCol.Column.ColumnName] = orderbyCol.Order == "ASC" ? 1 : -1;
                }
            }

            if (statement.Limit.HasValue)
            {
                // Limit and skip are written as separate command fields. The find command applies
                // skip before limit, so no Limit+Offset adjustment is needed here, unlike in the
                // pipelines below.
                rootDoc["limit"] = statement.Limit.Value;
            }

            if (statement.Offset.HasValue)
            {
                rootDoc["skip"] = statement.Offset.Value;
            }

            return rootDoc;
        }

        /// <summary>
        /// For scan case, mongodb will return all of fields in find command, we need specify projection for this case.
        /// If not ALL of the expressions contained in statement contain ONLY aggregation functions or contain ONLY constants
        /// or contain ONLY columns in GroupBy clause (or NO Groupby clause), then we need generate projection command
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        private bool NeedProjection(SelectStatement statement)
        {
            // Decides from the select and ORDER BY columns. Examples: SELECT a, b gives true;
            // SELECT * gives false; SELECT COUNT(*) gives false; SELECT g, SUM(x) ... GROUP BY g
            // gives false, because g is a grouped column; SELECT a + 1 gives true at once.
            bool containAllColumn = false;
            bool referedFieldNotInGroupbyClause = false;
            var wildcardParentTables = new List<string>();
            // ORDER BY columns are checked too, so a sort on a non-grouped column alone can force
            // a projection.
            var columnExprs = statement.Orderby != null ? statement.Columns.Concat(statement.Orderby.Select(o => o.Column))
                                                        : statement.Columns.ToList();
            foreach (ColumnExpression col in columnExprs)
            {
                // A computed column that is an aggregate leaves the decision unchanged. Any other
                // computed column needs a projection to produce its value, so the method returns
                // at once.
                if (col.IsExpression)
                {
                    if (col.IsAggregationFunc())
                    {
                        continue;
                    }

                    return true;
                }

                // An unqualified * covers everything. A qualified T.* is only collected, because
                // it covers everything only when every table is named.
                if (col.ColumnName == "*")
                {
                    if (string.IsNullOrEmpty(col.TableName))
                    {
                        containAllColumn = true;
                    }
                    else
                    {
                        wildcardParentTables.Add(col.TableName);
                    }
                }
                else if (statement.Groupby == null || statement.Groupby.Columns == null || !statement.Groupby.Columns.Any(c => c.ColumnName.Equals(col.ColumnName, StringComparison.OrdinalIgnoreCase)))
                {
                    // The GROUP BY match is by ColumnName, ignoring case. With no GROUP BY at all,
                    // every plain column sets this flag.
                    referedFieldNotInGroupbyClause = true;
                }
            }

            // Example: with two tables in the map, SELECT a.*, B.* names two distinct tables
            // (ignoring case), which equals the map count, so the qualified wildcards count as all
            // columns.
            if (!containAllColumn && wildcardParentTables.Count > 0)
            {
                containAllColumn = this._tableInfoes.Count == wildcardParentTables.Distinct(StringComparer.OrdinalIgnoreCase).Count();
            }

            // A projection is needed only when the columns are not all selected and at least one
            // plain column lies outside GROUP BY. SELECT T.* alone, with no other plain column,
            // therefore gives false.
            return !containAllColumn && referedFieldNotInGroupbyClause;
        }

        /// <summary>
        /// Returns the column name on the given table's side of a join condition. Example: for ON
        /// o.cid = c.id and table c, it returns "id".
        /// </summary>
        private string GetJoinConstraintField(TableOrSubquery table, IExpression joinConstraint)
        {
            // Every sub-expression of the condition is cast to ColumnExpression, and TableName is
            // compared with table.Name exactly. First throws if no side names this table.
            var colExpr = joinConstraint.SubExpressions.First(e => ((ColumnExpression)e).TableName.Equals(table.Name)) as ColumnExpression;

            return colExpr.ColumnName;
        }

        /// <summary>
        /// Generate the document with the following format:
        ///     { "$group": { "_id": { "FieldA": "$FieldA", "FieldB": "$FieldB" } } }
        /// This document will be served as the query pipeline of MongoDB aggregation
        /// </summary>
        /// <param name="statement">SQL statement of distinct command</param>
        /// <returns>Query Pipeline document for MongoDB aggregation</returns>
        private BsonDocument GenerateDistinctGroupDocument(SelectStatement statement)
        {
            // Builds the _id key from the selected columns. Example: SELECT DISTINCT city, state
            // gives {_id: {city: "$city", state: "$state"}}. Computed columns are keyed by
            // ColumnName. Parameters are keyed by the parameter name, and their constant value
            // joins the key. A computed column of any other kind adds nothing.
            var groupDoc = new BsonDocument();
            foreach (var col in statement.Columns)
            {
                if (col.IsExpression)
                {
                    // Arithmetic and function columns are evaluated as aggregation expressions
                    // with no group document.
                    var oprtExpr = col.SubExpressions[0] as OperationExpression;
                    if (oprtExpr != null)
                    {
                        BsonValue oprtValue = this.GetOperationValue(oprtExpr, null, false);
                        groupDoc[col.ColumnName] = oprtValue;
                        continue;
                    }

                    var funcExpr = col.SubExpressions[0] as FunctionExpression;
                    if (funcExpr != null)
                    {
                        BsonValue funcValue = this.GetFunctionValue(funcExpr, null, false);
                        groupDoc[col.ColumnName] = funcValue;
                        continue;
                    }

                    // A parameter column requires the parameter to exist under the exact same
                    // name, otherwise a plain Exception is thrown. Its value is then fetched by
                    // the case-insensitive lookup.
                    var expr = col.SubExpressions[0];
                    var paramExpr = expr as ParamExpression;
                    if (paramExpr != null)
                    {
                        var param = _parameters.FirstOrDefault(p => p.ParameterName == paramExpr.ParamName);
                        if (param == null)
                        {
                            throw new Exception($"The parameter '{paramExpr.ParamName}' does not exist.");
                        }

                        groupDoc[paramExpr.ParamName] = GetParameterValue(paramExpr.ParamName);
                        continue;
                    }
                }
                else
                {
                    // A plain column groups on the top-level field of the same name; nested paths
                    // are not resolved here.
                    groupDoc[col.ColumnName] = "$" + col.ColumnName;
                    continue;
                }
            }

            var rootDoc = new BsonDocument()
            {
                { "$group", new BsonDocument { { "_id", groupDoc } } }
            };

            return rootDoc;
        }

        /// <summary>
        /// Generate the document with the following format:
        ///     { "$addFields": { "FieldA": "$_id.FieldA", "FieldB": "$_id.FieldB" } }
        /// This document will be staying at the last second of MongoDB aggregation pipeline to ensure that the final result 
        /// doc shall have the same name of fields as client queried, and their values will just be fetched from the MongoDB aggregation field '_id'
        /// </summary>
        /// <param name="columns">Columns which is a part of distinct sql command</param>
        /// <returns>A BsonDocument object which can indicate the results with the same field names as client queried</returns>
        private BsonDocument GenerateDistinctAddFieldsDoc(IEnumerable<ColumnExpression> columns)
        {
            // Example: SELECT DISTINCT city AS c gives {c: "$_id.city"}, copying the key part from
            // the group id to the output name.
            var fieldsDoc = new BsonDocument();
            foreach (var col in columns)
            {
                string colName = string.IsNullOrEmpty(col.Alias) ? col.ColumnName : col.Alias;
                fieldsDoc[colName] = "$_id." + col.ColumnName;
            }

            var rootDoc = new BsonDocument()
            {
                { "$addFields", fieldsDoc }
            };

            return rootDoc;
        }

        /// <summary>
        /// Generate the document with the following format:
        ///     { "$project": { "_id": 0, "FieldA": 1, "FieldB": 1 } }
        /// This document will be staying at the last step of MongoDB aggregation pipeline to project final result docs with 
        /// the specified fields from multiple sources and also remove the default '_id' field.
        /// </summary>
        /// <param name="columns">Columns which is a part of distinct sql command</param>
        /// <returns>A BsonDocument object to project final results with the specified fields</returns>
        private BsonDocument GenerateDistinctProjectDoc(IEnumerable<ColumnExpression> columns)
        {
            // _id is excluded, and each output name (alias, or column name when there is no alias)
            // is kept. Those are the names written by the $addFields stage just before it.
            var projectDoc = new BsonDocument() { { "_id", 0 } };
            foreach (var col in columns)
            {
                string colName = string.IsNullOrEmpty(col.Alias) ? col.ColumnName : col.Alias;
                projectDoc[colName] = 1;
            }

            var rootDoc = new BsonDocument()
            {
                { "$project", projectDoc }
            };

            return rootDoc;
        }

        /// <summary>
        /// Generate BsonDocument for distinct command.
        /// </summary>
        /// <param name="statement">SQL statement of distinct command</param>
        BsonDocument GenerateDistinctCommandBsonDocument(SelectStatement statement)
        {
            // The aggregation runs on a sub-table's parent collection when any table is a
            // sub-table; otherwise it runs on the first table's TableName.
            var tableInfo = _tableInfoes.Values.FirstOrDefault(t => t.IsSubTable == true);
            var aggregationTable = tableInfo != null ? tableInfo.ParentTableName : _tableInfoes.Values.First().TableName;

            var pipeline = new BsonArray();
            // The $addFields stage goes before $match because the match may test GUID-named
            // temporary fields that only exist once $addFields has computed them.
            if (statement.Where != null)
            {
                var addFieldsDoc = new BsonDocument();
                var matchDoc = GenerateFilterBsonDocument(statement.Where, aggregationTable, addFieldsDoc, null);
                // Nothing is added when the WHERE produced no temporary or join fields.
                if (addFieldsDoc.Any())
                {
                    pipeline.Add(new BsonDocument
                    {
                        { "$addFields", addFieldsDoc }
                    });
                }

                if (null != matchDoc)
                {
                    pipeline.Add(new BsonDocument
                    {
                        { "$match", matchDoc }
                    });
                }
            }

            // The stage order is fixed: $group collapses duplicate combinations into _id,
            // $addFields lifts the key parts back out under the output names, and $project drops
            // _id.
            var groupDoc = GenerateDistinctGroupDocument(statement);
            pipeline.Add(groupDoc);

            var addFieldsDocument = GenerateDistinctAddFieldsDoc(statement.Columns);
            pipeline.Add(addFieldsDocument);

            var projectDoc = GenerateDistinctProjectDoc(statement.Columns);
            pipeline.Add(projectDoc);

            // Sorting uses the output names (alias or column name), which only exist after the
            // $project stage, so the sort follows it.
            if (statement.Orderby != null && statement.Orderby.Count > 0)
            {
                var sortDoc = new BsonDocument();
                foreach (var col in statement.Orderby)
                {
                    var name = string.IsNullOrEmpty(col.Column.Alias) ? col.Column.ColumnName : col.Column.Alias;
                    sortDoc[name] = col.Order == "ASC" ? 1 : -1;
                }

                pipeline.Add(new BsonDocument
                {
                    { "$sort", sortDoc }
                });
            }

            // $limit is placed before $skip, so it must keep Limit + Offset rows. Example: LIMIT
            // 10 OFFSET 20 gives $limit 30 then $skip 20, which leaves rows 21 to 30. With no
            // offset, the limit is unchanged.
            if (statement.Limit.HasValue)
            {
                pipeline.Add(new BsonDocument
                {
                    { "$limit", statement.Limit.Value + statement.Offset.GetValueOrDefault() }
                });
            }

            if (statement.Offset.HasValue)
            {
                pipeline.Add(new BsonDocument
                {
                    { "$skip", statement.Offset.Value }
                });
            }

            // allowDiskUse lets memory-heavy stages such as $group and $sort spill to temporary
            // files on the server instead of failing at the in-memory limit.
            var command = new BsonDocument
            {
                { "aggregate",  aggregationTable },
                { "pipeline",   pipeline },
                { "cursor",     _batchSize.HasValue ? new BsonDocument { { "batchSize",  _batchSize.Value } } : new BsonDocument() },
                { "allowDiskUse", true }
            };

            return command;
        }

        /// <summary>
        /// Generate BsonDocument for aggregating
        /// </summary>
        /// <param name="statement">SQL statement of distinct command</param>
        BsonDocument GenerateAggregateCommandBsonDocument(SelectStatement statement)
        {
            // Builds the general select pipeline in this order: optional join ($lookup, $unwind,
            // $addFields) or sub-table $unwind, then WHERE ($addFields, $match), $group with
            // optional HAVING, $project, $sort, $limit, $skip. The group template and projection
            // document are shared with helper methods, which keep adding accumulators and fields
            // to them while later stages are built.
            var pipelineArray = new BsonArray();

            var projDoc = new BsonDocument();
            // Maps output field names to paths inside the joined document, so foreign fields are
            // lifted to the top level. needUnwind records that such fields exist, which forces a
            // projection later.
            BsonDocument needUnwindFields = new BsonDocument();
            var needUnwind = false;
            var tableInfo = _tableInfoes.Values.FirstOrDefault(t => t.IsSubTable == true);
            var aggregationTable = tableInfo != null ? tableInfo.ParentTableName : _tableInfoes.Values.First().TableName;
            var aggregationTableAlias = string.Empty;
            // Only the first join is translated, and only when no sub-table is involved.
            if (tableInfo == null && statement.JoinTables != null && statement.JoinTables.Any())
            {
                var joinTable = statement.JoinTables.First();
                var localTable = joinTable.JoinType == JoinType.Right || joinTable.JoinType == JoinType.Inner || joinTable.JoinType == JoinType.Left ? statement.TableOrSubquery : joinTable.Table;
                // Right, Inner and Left joins look up the joined table. Other join types look up
                // the main table.
                var foreignTable = joinTable.JoinType == JoinType.Right || joinTable.JoinType == JoinType.Inner || joinTable.JoinType == JoinType.Left ? joinTable.Table : statement.TableOrSubquery;
                // The aggregate runs on the local collection. The foreign table's alias (or its
                // name when there is no alias) becomes the array field that $lookup fills.
                aggregationTable = localTable.Name;
                aggregationTableAlias = string.IsNullOrEmpty(foreignTable.Alias) ? foreignTable.Name : foreignTable.Alias;
                // Example: FROM orders o JOIN customers c ON o.cid = c.id gives localField "cid",
                // from "customers", foreignField "id", as "c".
                pipelineArray.Add(new BsonDocument
                {
                    { "$lookup", new BsonDocument
                        {
                            { "localField", this.GetJoinConstraintField(localTable, joinTable.JoinContraints) },
                            { "from",       foreignTable.Name },
                            { "foreignField", this.GetJoinConstraintField(foreignTable, joinTable.JoinContraints) },
                            { "as",         aggregationTableAlias}
                        }
                    }
                });

                // $unwind splits the looked-up array into one document per match. For an inner
                // join, local documents without a match are dropped; for the other join types,
                // preserveNullAndEmptyArrays keeps them with the joined field missing.
                pipelineArray.Add(new BsonDocument
                {
                    { "$unwind", new BsonDocument
                        {
                            { "path", $"${aggregationTableAlias}" },
                            { "preserveNullAndEmptyArrays",  joinTable.JoinType != JoinType.Inner }
                        }
                    }
                });

                // Decides which foreign fields to lift and which fields to project. Local columns
                // that are aliased or left unqualified are projected later, by
                // HandleSelectedColumnExpression.
                foreach (ColumnExpression colExpr in statement.Columns)
                {
                    if (colExpr != null)
                    {
                        // An unqualified * projects every local column and lifts every foreign
                        // column.
                        if (colExpr.ColumnName == "*")
                        {
                            if (string.IsNullOrEmpty(colExpr.TableName))
                            {
                                var localTableInfo = _tableInfoes[localTable.Name];
                                foreach (DataRow col in localTableInfo.Columns)
                                {
                                    projDoc[col["ColumnName"].ToString()] = 1;
                                }

                                var foreignTableInfo = _tableInfoes[foreignTable.Name];
                                foreach (DataRow col in foreignTableInfo.Columns)
                                {
                                    var columnName = col["ColumnName"].ToString();
                                    var newName = columnName;
                                    if (localTableInfo.Columns.Any(c => columnName.Equals(c["ColumnName"].ToString(), StringComparison.OrdinalIgnoreCase)))
                                    {
                                        // A foreign column whose name also exists in the local
                                        // table is renamed "<foreign table>,<column>" so it does
                                        // not overwrite the local field. Example: both tables have
                                        // "id", so the foreign one becomes "customers,id" =
                                        // "$c.id".
                                        newName = foreignTable.Name + "," + columnName;
                                    }

                                    // BsonDocument.Add rejects a name that is already present,
                                    // unlike the indexer, so listing the same foreign field twice
                                    // in the select list makes this throw.
                                    needUnwindFields.Add(newName, $"${aggregationTableAlias}.{columnName}");
                                    projDoc[newName] = 1;
                                    needUnwind = true;
                                }
                            }
                            else if (colExpr.TableName.Equals(localTable.Name, StringComparison.OrdinalIgnoreCase))
                            {
                                var tableInfo1 = _tableInfoes[localTable.Name];
                                foreach (DataRow col in tableInfo1.Columns)
                                {
                                    projDoc[col["ColumnName"].ToString()] = 1;
                                }
                            }
                            else
                            {
                                // Any other qualified wildcard is treated as the foreign table's
                                // and lifts all of its columns, with the same renaming on name
                                // clashes.
                                var tableInfo2 = _tableInfoes[foreignTable.Name];
                                foreach (DataRow col in tableInfo2.Columns)
                                {
                                    var columnName = col["ColumnName"].ToString();
                                    var newName = columnName;
                                    if (_tableInfoes[localTable.Name].Columns.Any(c => columnName.Equals(c["ColumnName"].ToString(), StringComparison.OrdinalIgnoreCase)))
                                    {
                                        newName = foreignTable.Name + "," + columnName;
                                    }
                                    
                                    needUnwindFields.Add(newName, $"${aggregationTableAlias}.{columnName}");
                                    projDoc[newName] = 1;
                                    needUnwind = true;
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(colExpr.Alias))
                        {
                            // Aliased columns are lifted here only when they belong to the foreign
                            // table. The alias becomes the top-level field name, so no clash
                            // renaming is needed.
                            if (foreignTable.Name.Equals(colExpr.TableName, StringComparison.OrdinalIgnoreCase))
                            {
                                needUnwindFields.Add(colExpr.Alias, $"${aggregationTableAlias}.{colExpr.ColumnName}");
                                projDoc[colExpr.Alias] = 1;
                                needUnwind = true;
                            }
                        }
                        else if (!string.IsNullOrEmpty(colExpr.TableName))
                        {
                            if (foreignTable.Name.Equals(colExpr.TableName, StringComparison.OrdinalIgnoreCase))
                            {
                                var name = colExpr.ColumnName;
                                // A qualified foreign column gets the "<table>,<column>" name when
                                // the local table also has that column. This matches the name
                                // AddField gives it in filters.
                                if (_tableInfoes[localTable.Name].Columns.Any(c => colExpr.ColumnName.Equals(c["ColumnName"].ToString(), StringComparison.OrdinalIgnoreCase)))
                                {
                                    name = colExpr.TableName + "," + colExpr.ColumnName;
                                }
                                needUnwindFields.Add(name, $"${aggregationTableAlias}.{colExpr.ColumnName}");
                                projDoc[name] = 1;
                                needUnwind = true;
                            }
                        }
                        else
                        {
                            // An unqualified column is lifted only when the local table lacks it
                            // (compared ignoring case) and the foreign table has it. That second
                            // check compares case-sensitively.
                            var column = _tableInfoes[localTable.Name].Columns.FirstOrDefault(c => colExpr.ColumnName.Equals(c["ColumnName"].ToString(), StringComparison.OrdinalIgnoreCase));
                            if (column == null && _tableInfoes[foreignTable.Name].Columns.Any(c => colExpr.ColumnName.Equals(c["ColumnName"].ToString())))
                            {
                                needUnwindFields.Add(colExpr.ColumnName, $"${aggregationTableAlias}.{colExpr.ColumnName}");
                                projDoc[colExpr.ColumnName] = 1;
                                needUnwind = true;
                            }
                        }
                    }
                }

                // This $addFields stage follows $unwind, so "$alias.column" refers to the single
                // joined document rather than to an array.
                if (needUnwindFields.ElementCount > 0)
                {
                    pipelineArray.Add(new BsonDocument
                    {
                        { "$addFields", needUnwindFields }
                    });
                }
            }

            // A sub-table is an embedded array. $unwind turns each element into its own document
            // and records the element's position in "_index". Example: TablePath "orders,items"
            // unwinds "$orders.items".
            if (tableInfo != null)
            {
                var path = "$" + tableInfo.TablePath.Replace(',', '.');
                pipelineArray.Add(new BsonDocument
                {
                    {
                        "$unwind", new BsonDocument
                        {
                            { "path",   path },
                            { "includeArrayIndex", "_index" }
                        }
                    }
                });
            }

            // addFieldsWhere is offered only when NeedAddFields finds a condition that cannot be a
            // plain field filter. When it is null, the filter code must not reach a path that
            // writes temporary fields.
            var needAddFields = NeedAddFields(statement.Where, aggregationTable);
            var addFieldsWhere = !needAddFields ? null : new BsonDocument();
            // With no WHERE there is no filter and no $match stage. Temporary fields are added
            // before $match so the match can test them.
            var filterWhere = statement.Where != null ? GenerateFilterBsonDocument(statement.Where, aggregationTable, addFieldsWhere, null) : null;
            if (null != addFieldsWhere && addFieldsWhere.Any())
            {
                pipelineArray.Add(new BsonDocument
                    {
                        { "$addFields", addFieldsWhere }
                    });
            }

            if (null != filterWhere && filterWhere.Any())
            {
                pipelineArray.Add(new BsonDocument
                    {
                        { "$match", filterWhere }
                    });
            }

            // The template is null, and no $group stage is added, when there is neither GROUP BY
            // nor an aggregate in the select list.
            var groupTemplate = GenerateGroupByDocument(statement);
            if (null != groupTemplate && groupTemplate.Any())
            {
                pipelineArray.Add(new BsonDocument
                {
                    { "$group", groupTemplate }
                });

                // HAVING is matched after $group, with groupTemplate passed in so column
                // references become "_id.<name>" and any aggregate inside it is added to the group
                // as a GUID accumulator.
                if (statement.Groupby != null && statement.Groupby.Having != null)
                {
                    var addFieldBson = NeedAddFields(statement.Groupby.Having, aggregationTable) ? new BsonDocument() : null;
                    // The $group stage already added holds this same groupTemplate object, so
                    // accumulators added to it here, and later by HandleSelectedColumnExpression
                    // and GenerateOrderByDocument, still end up in that stage.
                    var markAfterGroup = GenerateFilterBsonDocument(statement.Groupby.Having, aggregationTable, addFieldBson, groupTemplate);
                    if (null != addFieldBson && addFieldBson.Any())
                    {
                        pipelineArray.Add(new BsonDocument
                            {
                                { "$addFields", addFieldBson }
                            });
                    }

                    pipelineArray.Add(new BsonDocument
                        {
                            { "$match", markAfterGroup }
                        });
                }
            }

            // Without lifted join fields, the projection is dropped whenever NeedProjection says
            // it is not needed. The loop below then only registers select-list aggregates in
            // groupTemplate.
            if (!needUnwind && !this.NeedProjection(statement))
            {
                projDoc = null;
            }

            // Each select column adds its projection entry and, for aggregates, its accumulator in
            // the group stage.
            foreach (ColumnExpression col in statement.Columns)
            {
                this.HandleSelectedColumnExpression(col, groupTemplate, projDoc);
            }

            // An empty projection is skipped, because $project with no fields is not a valid
            // stage.
            if (null != projDoc && projDoc.Any())
            {
                pipelineArray.Add(new BsonDocument
                {
                    { "$project", projDoc }
                });
            }

            // Sorting comes after $project and may add ORDER BY columns to the projection first.
            // After grouping, sort keys point into _id.
            var sortDoc = GenerateOrderByDocument(statement, groupTemplate, projDoc);
            if (null != sortDoc && sortDoc.Any())
            {
                pipelineArray.Add(new BsonDocument
                {
                    { "$sort", sortDoc }
                });
            }

            // Same Limit + Offset adjustment as in the DISTINCT pipeline, because $limit runs
            // before $skip.
            if (statement.Limit.HasValue)
            {
                pipelineArray.Add(new BsonDocument
                {
                    { "$limit", statement.Limit.Value + statement.Offset.GetValueOrDefault() }
                });
            }

            if (statement.Offset.HasValue)
            {
                pipelineArray.Add(new BsonDocument
                {
                    { "$skip", statement.Offset.Value }
                });
            }

            var command = new BsonDocument
            {
                { "aggregate",  aggregationTable },
                { "pipeline",   pipelineArray },
                { "cursor",     _batchSize.HasValue ? new BsonDocument { { "batchSize",  _batchSize.Value } } : new BsonDocument() },
                { "allowDiskUse", true }
            };

            return command;
        }

        /// <summary>
        /// Returns the body of the $group stage, or null when no grouping is needed.
        /// </summary>
        private BsonDocument GenerateGroupByDocument(SelectStatement statement)
        {
            BsonDocument template = null;

            // Example: GROUP BY city, where city has Path "addr", gives {_id: {city:
            // "$addr.city"}}. The key is the plain ColumnName and the value is the resolved path.
            if (statement.Groupby != null && statement.Groupby.Columns != null)
            {
                var groupFields = new BsonDocument();
                foreach (ColumnExpression col in statement.Groupby.Columns)
                {
                    var groupFieldName = GenerateColumnName(col);
                    // The field name comes from GenerateColumnName, so an aliased GROUP BY column
                    // groups on "$<alias>" instead of the source path.
                    groupFields[col.ColumnName] = "$" + groupFieldName;   // enclose column name in an element document
                }

                template = new BsonDocument{
                    { "_id", groupFields }
                };
            }
            else if (statement.Columns.Any(c => c.ContainsAggregationFunc()))
            {
                // Aggregates with no GROUP BY fold every document into one group whose _id is
                // null.
                template = new BsonDocument{
                    { "_id", BsonNull.Value }
                };
            }

            return template;
        }

        /// <summary>
        /// Builds the $sort body. Each column is registered first so that the projection or group
        /// holds the field being sorted.
        /// </summary>
        private BsonDocument GenerateOrderByDocument(SelectStatement statement, BsonDocument groupBy, BsonDocument proj)
        {
            BsonDocument template = null;

            if (statement.Orderby != null && statement.Orderby.Count > 0)
            {
                template = new BsonDocument();
                foreach (var orderByColumn in statement.Orderby)
                {
                    HandleSelectedColumnExpression(orderByColumn.Column, groupBy, proj);
                    // The sort key is the alias when there is one, otherwise the dotted source
                    // path.
                    string name = this.GenerateColumnName(orderByColumn.Column);
                    if (null != groupBy)
                    {
                        // After $group, grouped values live under _id, keyed by their last
                        // segment. Example: "addr.city" becomes "_id.city", and "city" also
                        // becomes "_id.city".
                        name = name.Contains('.') ? "_id" + name.Substring(name.LastIndexOf('.')) : "_id." + name;
                    }

                    template[name] = orderByColumn.Order == "ASC" ? 1 : -1;
                }
            }

            return template;
        }

        /// <summary>
        /// Tells callers whether a filter may need a temporary-field document. Null gives false.
        /// AND/OR-style operators recurse into their operands. Expression kinds other than
        /// operations give false.
        /// </summary>
        private bool NeedAddFields(IExpression expr, string aggregateTableName)
        {
            if (null == expr)
            {
                return false;
            }

            // A column counts as the aggregate table's when its qualifier matches (ignoring case).
            // If the qualifier differs or is empty, it still counts when the map has one table
            // listing it, or when the aggregate table itself lists it.
            Func<ColumnExpression, bool> isColumnOfAggregateTable = colExpr =>
            {
                if (!aggregateTableName.Equals(colExpr.TableName, StringComparison.OrdinalIgnoreCase))
                {
                    if (_tableInfoes.Count == 1 && _tableInfoes.First().Value.Columns.Any(c => c["ColumnName"].ToString().Equals(colExpr.ColumnName, StringComparison.OrdinalIgnoreCase)))
                    {
                        return true;
                    }

                    return _tableInfoes.ContainsKey(aggregateTableName) && _tableInfoes[aggregateTableName].Columns.Any(c => c["ColumnName"].ToString().Equals(colExpr.ColumnName, StringComparison.OrdinalIgnoreCase));
                }

                return true;
            };

            switch (expr.Type)
            {
                case ExpressionType.Operation:
                    var oprtExpr = expr as OperationExpression;
                    var upperOprtor = oprtExpr.Operator.ToUpper();
                    // A comparison of a column from the aggregate table with a literal or
                    // parameter can be a plain filter. Any other shape, such as column vs column
                    // or an expression vs literal, needs a computed field.
                    if (SqlConstants.ComparisonOperators.Contains(upperOprtor))
                    {
                        var subExpr1 = oprtExpr.SubExpressions[0];
                        var subExpr2 = oprtExpr.SubExpressions[1];
                        if (subExpr1 is ColumnExpression colExpr1 && (subExpr2 is LiteralValueExpression || subExpr2 is ParamExpression))
                        {
                            if (isColumnOfAggregateTable(colExpr1))
                                return false;
                        }

                        if (subExpr2 is ColumnExpression colExpr2 && (subExpr1 is LiteralValueExpression || subExpr1 is ParamExpression))
                        {
                            if (isColumnOfAggregateTable(colExpr2))
                                return false;
                        }

                        return true;
                    }

                    // For IS, IN and LIKE, column vs column needs a computed field, while a
                    // constant against an aggregate-table column, on either side, does not.
                    // Anything else returns true.
                    if ("IS" == upperOprtor || "IS NOT" == upperOprtor ||
                        "IN" == upperOprtor || "NOT IN" == upperOprtor ||
                        "LIKE" == upperOprtor || "NOT LIKE" == upperOprtor)
                    {
                        if (oprtExpr.SubExpressions[0] is ColumnExpression && oprtExpr.SubExpressions[1] is ColumnExpression)
                            return true;

                        if (oprtExpr.SubExpressions[0] is LiteralValueExpression || oprtExpr.SubExpressions[0] is ParamExpression)
                        {
                            ColumnExpression colExpr = oprtExpr.SubExpressions[1] as ColumnExpression;
                            if (colExpr != null)
                            {
                                if (isColumnOfAggregateTable(colExpr))
                                    return false;
                            }
                        }

                        ColumnExpression columnExpr = oprtExpr.SubExpressions[0] as ColumnExpression;
                        if (columnExpr != null && isColumnOfAggregateTable(columnExpr))
                            return false;

                        return true;
                    }

                    // Returns true if any operand of the logical operator needs a temporary field.
                    return oprtExpr.SubExpressions.Any(e => NeedAddFields(e, aggregateTableName));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only applies when an aggregate table and an addFields document are both given and the
        /// column is qualified with a different table. It copies the joined value to the top level
        /// under the same name the join lifting uses.
        /// </summary>
        private void AddField(ColumnExpression colExpr, string aggregateTable, BsonDocument addFields)
        {
            if (!string.IsNullOrEmpty(aggregateTable) && null != addFields && !string.IsNullOrEmpty(colExpr.TableName) && colExpr.TableName != aggregateTable)
            {
                string fieldName = colExpr.ColumnName;
                // Example: aggregating orders with customers c: c.name becomes field "name" =
                // "$c.name". If orders also has "name", the key is "customers,name" instead.
                if (_tableInfoes[aggregateTable].Columns.Any(c => c["ColumnName"].ToString().Equals(fieldName, StringComparison.OrdinalIgnoreCase)))
                {
                    fieldName = colExpr.TableName + "," + colExpr.ColumnName;
                }

                BsonElement addFieldBson;
                // An existing entry is left unchanged, so a column tested several times is lifted
                // once.
                if (!addFields.TryGetElement(fieldName, out addFieldBson))
                {
                    var tempColumnName = string.IsNullOrEmpty(colExpr.TableAlias) ? colExpr.TableName : colExpr.TableAlias;
                    addFields[fieldName] = "$" + tempColumnName + "." + colExpr.ColumnName;
                }
            }
        }

        /// <summary>
        /// In MongoDB, no table(collection) prefix can be used if the field comes from mutiple tables(collections)
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        private string GenerateColumnName(ColumnExpression col)
        {
            // Returns the field name used to address a column: its alias if set, otherwise the
            // column's dotted path from metadata. Example: Path "addr,geo" and column "lat" give
            // "addr.geo.lat".
            if (!string.IsNullOrEmpty(col.Alias))
                return col.Alias;

            // The table comes from GetTableInfo. A table without a matching ColumnName row throws
            // the same not-found GcException, recording empty strings for null names.
            var row = GetTableInfo(col).Columns.FirstOrDefault(c => c["ColumnName"].ToString().Equals(col.ColumnName, StringComparison.OrdinalIgnoreCase));
            if (row == null)
            {
                throw new GcException(GcErrorCode.ExecutorColumnInfoNotFoundbtTableName)
                    .AddInfo("TableName", col.TableName ?? string.Empty)
                    .AddInfo("ColumnName", col.ColumnName ?? string.Empty);
            }

            var path = row["Path"].ToString();
            if (!string.IsNullOrEmpty(path))
            {
                return path.Replace(',', '.') + "." + col.ColumnName;
            }

            return col.ColumnName;
        }

        /// <summary>
        /// Returns the first column name found depth-first, or null. Example: SUM(price * qty)
        /// gives "price". A keyword such as the * in COUNT(*) gives "*".
        /// </summary>
        private string GetReferedColumnName(IExpression expr)
        {
            switch (expr.Type)
            {
                case ExpressionType.Column:
                    var colExpr = expr as ColumnExpression;
                    if (colExpr.IsExpression == true)
                    {
                        return colExpr.SubExpressions.Select(e => GetReferedColumnName(e)).Where(n => !string.IsNullOrEmpty(n)).FirstOrDefault();
                    }
                    else
                    {
                        return colExpr.ColumnName;
                    }
                case ExpressionType.Keyword:
                    return "*";
                case ExpressionType.Operation:
                    return expr.SubExpressions.Select(e => GetReferedColumnName(e)).Where(n => !string.IsNullOrEmpty(n)).FirstOrDefault();
                case ExpressionType.Function:
                    return expr.SubExpressions.Select(e => GetReferedColumnName(e)).Where(n => !string.IsNullOrEmpty(n)).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// An aggregate nested inside a larger expression is stored in groupby under a fresh GUID
        /// name, and a "$&lt;guid&gt;" field reference is returned in its place. Example: SUM(x) +
        /// 1 adds {&lt;guid&gt;: sum of "$x"} to the group and uses "$&lt;guid&gt;" as the left
        /// operand. groupby must be non-null on this path.
        /// </summary>
        private BsonValue GetSubExpressionValue(IExpression subExpr, BsonDocument groupby, bool inAggregationFunc)
        {
            if (subExpr.IsAggregationFunc())
            {
                BsonValue value = GetAggregationValue(subExpr as FunctionExpression, groupby);
                var tempAlias = Guid.NewGuid().ToString();
                groupby[tempAlias] = value;

                return $"${tempAlias}";
            }

            return GetExpressionValue(subExpr, groupby, inAggregationFunc);
        }

        /// <summary>
        /// Builds {op: [left, right]} using the operator's registered name. The Operator text is
        /// used as given, not upper-cased.
        /// </summary>
        private BsonValue GetOperationValue(OperationExpression oprtExpr, BsonDocument groupby, bool inAggregationFunc)
        {
            // Unary minus is written as 0 minus the operand. Example: -x becomes op(0, "$x").
            var minusInNegativeMode = oprtExpr.OperationType == OperationType.Unary;

            BsonValue left = this.GetSubExpressionValue(oprtExpr.SubExpressions[0], groupby, inAggregationFunc);
            BsonArray array = new BsonArray();
            BsonValue leftOperant = minusInNegativeMode ? 0 : left;
            BsonValue rightOperant = minusInNegativeMode ? left : this.GetSubExpressionValue(oprtExpr.SubExpressions[1], groupby, inAggregationFunc);

            array.Add(leftOperant).Add(rightOperant);

            return new BsonDocument(MongoDBConstants.SupportedMathematicOperations[oprtExpr.Operator].opName, array);
        }

        /// <summary>
        /// Looks up the function by upper-invariant name. Multi-parameter functions get an array of
        /// every argument; the others get only the first argument's value, not wrapped in an array.
        /// </summary>
        private BsonValue GetFunctionValue(FunctionExpression funcExpr, BsonDocument groupby, bool inAggregationFunc)
        {
            var def = MongoDBConstants.SupportedFunctions[funcExpr.FunctionName.ToUpperInvariant()];
            BsonValue parameters = def.isMultiParams ? new BsonArray(funcExpr.SubExpressions.Select(e => this.GetSubExpressionValue(e, groupby, inAggregationFunc)))
                                                     : this.GetSubExpressionValue(funcExpr.SubExpressions[0], groupby, inAggregationFunc);

            var bson = new BsonDocument();
            var opName = def.opName;
            bson[opName] = parameters;
            return bson;
        }

        /// <summary>
        /// $literal stops the projection from reading a string that starts with "$" as a field
        /// path, or a 0 or 1 as an exclude or include flag.
        /// </summary>
        private BsonValue GetLiteralValue(LiteralValueExpression literalExpr)
        {
            BsonDocument kv = new BsonDocument { { "$literal", BsonValue.Create(literalExpr.GetLiteralValue(null)) } };
            return kv;
        }

        /// <summary>
        /// Returns a $group accumulator. Arguments are evaluated with inAggregationFunc true, so
        /// columns point at source fields rather than at "_id." group keys.
        /// </summary>
        private BsonValue GetAggregationValue(FunctionExpression funcExpr, BsonDocument groupby)
        {
            var funcName = funcExpr.FunctionName.ToUpperInvariant();
            switch (funcName)
            {
                case "COUNT":
                    // COUNT(*) counts every document in the group by adding 1 for each.
                    if (funcExpr.SubExpressions[0] is KeywordExpression)
                    {
                        var kv1 = new BsonDocument { { "$sum", 1 } };
                        return kv1;
                    }

                    // COUNT(expr) adds 1 when the value is present and 0 when it is null or
                    // missing, using $cond over $ifNull(value, false).
                    BsonValue param = GetSubExpressionValue(funcExpr.SubExpressions[0], groupby, true);
                    var arrays = new BsonArray();
                    // A bare string that does not start with "$" is taken as a field name.
                    // Example: "price" becomes "$price", while "$price" and documents are left
                    // unchanged.
                    arrays.Add(param.BsonType == BsonType.String && !param.AsString.StartsWith("$") ? (BsonValue)$"${param}" : param);
                    arrays.Add(false);

                    var conditionArray = new BsonArray();
                    conditionArray.Add(new BsonDocument { { "$ifNull", arrays } });
                    conditionArray.AddRange(new[] { 1, 0 });

                    var kv2 = new BsonDocument { { "$sum", new BsonDocument { { "$cond", conditionArray } } } };
                    return kv2;

                case "SUM":
                case "MAX":
                case "MIN":
                case "AVG":
                    // SUM, MAX, MIN and AVG become {<registered op>: value}, with the same
                    // field-name prefixing as COUNT.
                    BsonValue value = GetSubExpressionValue(funcExpr.SubExpressions[0], groupby, true);
                    if (value.BsonType == BsonType.String && !value.AsString.StartsWith("$"))
                    {
                        value = $"${value}";
                    }

                    var kv = new BsonDocument { { MongoDBConstants.SupportedAggregationFunctions[funcName].opName, value } };
                    
                    return kv;
                default:
                    throw new GcException(GcErrorCode.ExecutorUnKnownAggregationFunctionName)
                        .AddInfo("FunctionName", funcName);
            }
        }

        /// <summary>
        /// Case-insensitive lookup. A missing parameter, or a value that is null, BsonNull or
        /// DBNull, gives BsonNull rather than an error.
        /// </summary>
        private BsonValue GetParameterValue(string paramName)
        {
            var value = _parameters.FirstOrDefault(p => p.ParameterName.Equals(paramName, StringComparison.OrdinalIgnoreCase))?.Value;
            if (value == null ||
                value is BsonNull ||
                value is DBNull)
            {
                return BsonNull.Value;
            }

            return BsonValue.Create(value);
        }

        /// <summary>
        /// Returns the text form used by LIKE and constant IN checks. A missing or null parameter
        /// gives an empty string; as a LIKE pattern, that becomes an empty regex.
        /// </summary>
        private string GetParameterStringValue(string paramName)
        {
            var value = _parameters.FirstOrDefault(p => p.ParameterName.Equals(paramName, StringComparison.OrdinalIgnoreCase))?.Value;
            if (value == null ||
                value is BsonNull ||
                value is DBNull)
            {
                return string.Empty;
            }

            return BsonValue.Create(value).ToString();
        }

        /// <summary>
        /// Turns an expression into an aggregation-expression value. Literals come back as plain
        /// values, not $literal. Parameters give their bound value. Keywords throw. Unknown kinds
        /// give BsonNull.
        /// </summary>
        private BsonValue GetExpressionValue(IExpression expr, BsonDocument groupby, bool inAggregationFunc)
        {
            switch (expr.Type)
            {
                case ExpressionType.Column:
                    var colExpr = expr as ColumnExpression;
                    if (colExpr.IsExpression)
                    {
                        // A computed column is evaluated through its first sub-expression only.
                        return GetSubExpressionValue(colExpr.SubExpressions[0], groupby, inAggregationFunc);
                    }
                    else if (!inAggregationFunc && null != groupby)
                    {
                        // After grouping, outside an aggregate, a column is read from the group
                        // key. Example: city becomes "$_id.city".
                        return "$_id." + colExpr.ColumnName;
                    }
                    else
                    {
                        // Example: a sub-table with TablePath "orders,items" and column "sku"
                        // gives "$orders.items.sku"; a plain table gives "$sku".
                        var tableInfo = GetTableInfo(colExpr);
                        // Sub-table columns are read through the table path, its comma separators
                        // turned into dots.
                        BsonValue varValue = tableInfo.IsSubTable ? "$" + tableInfo.TablePath.Replace(',', '.') + "." + colExpr.ColumnName : "$" + colExpr.ColumnName;
                        return varValue;
                    }

                case ExpressionType.Function:
                    {
                        var funcExpr = expr as FunctionExpression;
                        var funcName = funcExpr.FunctionName.ToUpperInvariant();
                        // Functions must be registered. An aggregate nested in an expression
                        // becomes a GUID-named group accumulator, the same as in
                        // GetSubExpressionValue.
                        if (MongoDBConstants.SupportedFunctions.Keys.Contains(funcName))
                        {
                            if (MongoDBConstants.SupportedAggregationFunctions.Keys.Contains(funcName))
                            {
                                BsonValue value = GetAggregationValue(funcExpr, groupby);
                                var tempAlias = Guid.NewGuid().ToString();
                                groupby[tempAlias] = value;

                                return "$" + tempAlias;
                            }

                            return GetFunctionValue(funcExpr, groupby, inAggregationFunc);
                        }

                        throw new GcException(GcErrorCode.ExecutorUnKnownFunctionName)
                            .AddInfo("FunctionName", funcName);
                    }
                case ExpressionType.Operation:
                    {
                        var oprtExpr = expr as OperationExpression;
                        if (MongoDBConstants.SupportedMathematicOperations.Keys.Contains(oprtExpr.Operator))
                        {
                            return GetOperationValue(oprtExpr, groupby, inAggregationFunc);
                        }

                        throw new GcException(GcErrorCode.ExecutorUnKnownOperator)
                            .AddInfo("Operator", oprtExpr.Operator);
                    }
                case ExpressionType.Keyword:
                    {
                        // Keywords such as * cannot be evaluated outside COUNT(*), so they throw
                        // with the keyword recorded.
                        throw new GcException(GcErrorCode.ExecutorUnSupportKeyword)
                            .AddInfo("Keyword", (expr as KeywordExpression)?.Keyword);
                    }
                case ExpressionType.Value:
                    {
                        // A literal becomes a plain BsonValue here, not a $literal document.
                        return BsonValue.Create(((LiteralValueExpression)expr).GetLiteralValue(BsonNull.Value));
                    }
                case ExpressionType.Param:
                    {
                        var paramExpr = expr as ParamExpression;
                        return GetParameterValue(paramExpr.ParamName);
                    }
                default:
                    return BsonNull.Value;
            }
        }

        /// <summary>
        /// Registers one select or ORDER BY column. When a projection exists, it adds the column's
        /// $project entry and, for aggregates, its group accumulator. Without a projection, only
        /// the accumulator is added. Existing projection entries are not overwritten.
        /// </summary>
        private void HandleSelectedColumnExpression(ColumnExpression columnExpression, BsonDocument groupBy, BsonDocument proj)
        {
            var alias = string.IsNullOrEmpty(columnExpression.Alias) ? columnExpression.ColumnName : columnExpression.Alias;
            if (null != proj)
            {
                // For *: a qualified sub-table projects its array path plus "_index". A qualified
                // ordinary table adds nothing. An unqualified * projects every table's fields.
                if (columnExpression.IsKeywordExpr())
                {
                    if (!string.IsNullOrEmpty(columnExpression.TableName))
                    {
                        // The indexer takes the qualifier as written, so a key that differs in
                        // case throws KeyNotFoundException.
                        MongoDBTableInfo tempTableInfo = _tableInfoes[columnExpression.TableName];
                        if (tempTableInfo.IsSubTable)
                        {
                            proj[tempTableInfo.TablePath.Replace(',', '.')] = 1;
                            proj["_index"] = 1;
                            return;
                        }
                    }
                    else
                    {
                        // Each sub-table projects its whole array path and "_index". For each
                        // other table, every metadata row is turned into a projected path.
                        foreach (var tempTableInfo in _tableInfoes.Values)
                        {
                            if (tempTableInfo.IsSubTable)
                            {
                                proj[tempTableInfo.TablePath.Replace(',', '.')] = 1;
                                proj["_index"] = 1;
                            }
                            else
                            {
                                foreach (DataRow row in tempTableInfo.Columns)
                                {
                                    // A column marked IsSubTable projects its array path, and also
                                    // path.column (or the bare column when it has no path).
                                    if ((bool)row["IsSubTable"])
                                    {
                                        var path = row["Path"].ToString();
                                        proj[path.Replace(',', '.')] = 1;
                                        if (!string.IsNullOrEmpty(path))
                                        {
                                            proj[path.Replace(',', '.') + "." + row["ColumnName"].ToString()] = 1;
                                        }
                                        else
                                            proj[row["ColumnName"].ToString()] = 1;
                                    }
                                    else
                                    {
                                        var path = row["Path"].ToString();
                                        if (!string.IsNullOrEmpty(path))
                                        {
                                            // The flattened column name starts with the comma path
                                            // plus one separator. Example: Path "addr,geo" (8
                                            // characters) and ColumnName "addr_geo_lat" give
                                            // Substring(9) = "lat", projected as "addr.geo.lat".
                                            var name = row["ColumnName"].ToString().Substring(path.Length + 1);
                                            proj[path.Replace(',', '.') + "." + name] = 1;
                                        }
                                        else
                                            proj[row["ColumnName"].ToString()] = 1;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (columnExpression.IsAggregationFunc())
                {
                    if (!groupBy.Contains(alias)) // This check could skip some name conflict checks
                    {
                        // The accumulator is stored in the group under the output name, so the
                        // projection can include it with 1.
                        groupBy[alias] = GetAggregationValue(columnExpression.SubExpressions[0] as FunctionExpression, groupBy);
                    }

                    proj[alias] = 1;
                }
                else if (columnExpression.IsLiteralExpression())
                {
                    // Constant columns are projected as $literal values under their output name.
                    proj[alias] = GetLiteralValue(columnExpression.SubExpressions[0] as LiteralValueExpression);
                }
                else if (columnExpression.IsExpression)
                {
                    // Arithmetic or function columns are computed into the projection under their
                    // output name, with groupBy available for nested aggregates.
                    var oprtExpr = columnExpression.SubExpressions[0] as OperationExpression;
                    BsonElement element;
                    if (null != oprtExpr && !proj.TryGetElement(alias, out element))
                    {
                        proj[alias] = GetOperationValue(oprtExpr, groupBy, false);
                        return;
                    }

                    var funcExpr = columnExpression.SubExpressions[0] as FunctionExpression;
                    if (null != funcExpr && !proj.TryGetElement(alias, out element))
                    {
                        proj[alias] = GetFunctionValue(funcExpr, groupBy, false);
                        return;
                    }
                    
                    var expr = columnExpression.SubExpressions[0];
                    if (expr is ParamExpression paramExpr)
                    {
                        var param = _parameters.FirstOrDefault(p => p.ParameterName == paramExpr.ParamName);
                        if (param != null)
                        {
                            // A parameter column is projected under its parameter name when it has
                            // no alias, and only when a parameter with that exact name exists.
                            alias = string.IsNullOrEmpty(columnExpression.Alias) ? paramExpr.ParamName : columnExpression.Alias;
                            if (!proj.TryGetElement(alias, out element))
                            {
                                proj[alias] = 1;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // For a plain column, the metadata spelling of the name replaces the default
                    // alias, and the source path is rebuilt from the table or column path.
                    MongoDBTableInfo tblInfo = this.GetTableInfo(columnExpression);
                    var row = tblInfo.Columns.FirstOrDefault(c => columnExpression.ColumnName.Equals(c["ColumnName"].ToString(), StringComparison.OrdinalIgnoreCase));
                    alias = row["ColumnName"].ToString();
                    var name = alias;
                    // Three cases: a sub-table column is read under the table path; a column
                    // marked IsSubTable is its own array path; otherwise a flattened name with a
                    // path is split as in the wildcard case. Example: Path "addr" and "addr_city"
                    // give "addr.city".
                    if (tblInfo.IsSubTable)
                    {
                        name = tblInfo.TablePath.Replace(',', '.') + "." + alias;
                    }
                    else if ((bool)row["IsSubTable"])
                    {
                        name = row["Path"].ToString().Replace(',', '.') ?? "";
                    }
                    else
                    {
                        var path = row["Path"]?.ToString();
                        if (!string.IsNullOrEmpty(path))
                        {
                            name = path.Replace(',', '.') + "." + alias.Substring(path.Length + 1);
                        }
                    }

                    BsonElement element;
                    // An aliased column is renamed by projecting alias: "$<path>". Example: SELECT
                    // addr_city AS c gives c: "$addr.city". An unaliased column keeps its path
                    // with 1.
                    if (!string.IsNullOrEmpty(columnExpression.Alias))
                    {
                        if (!proj.TryGetElement(columnExpression.Alias, out element))
                        {
                            proj[columnExpression.Alias] = "$" + name;
                            return;
                        }
                    }
                    else if (!proj.TryGetElement(name, out element))
                    {
                        proj[name] = 1;
                        return;
                    }
                }
            }
            else if (columnExpression.IsAggregationFunc())
            {
                // Without a projection, only the accumulator is registered, and only when a group
                // document exists.
                if (null != groupBy && !groupBy.Contains(alias))
                {
                    groupBy[alias] = GetAggregationValue(columnExpression.SubExpressions[0] as FunctionExpression, groupBy);
                }
            }
        }

        #endregion

        #region Filter Condition

        /// <summary>
        /// Translates a WHERE or HAVING expression into a $match-style filter. addFields collects
        /// lifted join fields and GUID-named computed conditions; the caller must add it as a stage
        /// before the filter. groupBy, when given, points column references at "_id." and receives
        /// nested aggregates.
        /// </summary>
        private BsonDocument GenerateFilterBsonDocument(IExpression where, string aggregateTable, BsonDocument addFields, BsonDocument groupBy)
        {
            var filter = new BsonDocument();
            if (null == where)
                return filter; // Return empty document, MongoDB will return all of document


            // Only operations and BETWEEN are translated. Any other expression, such as a bare
            // column, leaves the filter empty, which matches every document.
            if (where.Type == ExpressionType.Operation)
            {
                var oprtExpr = where as OperationExpression;
                var upperOprtor = oprtExpr.Operator.ToUpper();

                // Unary operations are not translated and return an empty filter.
                if (oprtExpr.OperationType == OperationType.Binary)
                {
                    // AND/OR-style operators recurse into each operand, sharing the same addFields
                    // and groupBy. Example: a = 1 AND b > 2 gives {<op>: [{a: ...}, {$and:
                    // [...]}]}.
                    if (MongoDBConstants.SupportedLogicalOperators.Keys.Contains(upperOprtor))
                    {
                        string oprtExprStr = MongoDBConstants.SupportedLogicalOperators[upperOprtor];
                        filter[oprtExprStr] = new BsonArray(oprtExpr.SubExpressions.Select(
                            e => GenerateFilterBsonDocument(e, aggregateTable, addFields, groupBy)));
                    }
                    else if (MongoDBConstants.SupportedComparisonOperators.Keys.Contains(upperOprtor))
                    {
                        // Column against literal, parameter or function becomes a field filter.
                        // colPosition passes 0 when the column is on the left and 1 when it is on
                        // the right, to choose the operator entry for that side.
                        var leftExpr = oprtExpr.SubExpressions[0];
                        var rightExpr = oprtExpr.SubExpressions[1];

                        if (leftExpr is ColumnExpression colExpr1 && rightExpr is LiteralValueExpression literal1)
                        {
                            AddField(colExpr1, aggregateTable, addFields);
                            var filterDoc = GenerateColumnAndLiteralValueCompareDocument(colExpr1, literal1, upperOprtor, 0);
                            FillColumnCompareDocument(filter, colExpr1, filterDoc, upperOprtor, groupBy);
                        }
                        else if (rightExpr is ColumnExpression colExpr2 && leftExpr is LiteralValueExpression literal2)
                        {
                            AddField(colExpr2, aggregateTable, addFields);
                            var filterDoc = GenerateColumnAndLiteralValueCompareDocument(colExpr2, literal2, upperOprtor, 1);
                            FillColumnCompareDocument(filter, colExpr2, filterDoc, upperOprtor, groupBy);
                        }

                        else if (leftExpr is ColumnExpression colExpr3 && rightExpr is ParamExpression param1)
                        {
                            AddField(colExpr3, aggregateTable, addFields);
                            var filterDoc = GenerateColumnAndParamCompareDocument(param1, upperOprtor, 0);
                            FillColumnCompareDocument(filter, colExpr3, filterDoc, upperOprtor, groupBy);
                        }
                        else if (rightExpr is ColumnExpression colExpr4 && leftExpr is ParamExpression param2)
                        {
                            AddField(colExpr4, aggregateTable, addFields);
                            var filterDoc = GenerateColumnAndParamCompareDocument(param2, upperOprtor, 1);
                            FillColumnCompareDocument(filter, colExpr4, filterDoc, upperOprtor, groupBy);
                        }
                        else if (leftExpr is ColumnExpression colExpr5 && rightExpr is FunctionExpression func1)
                        {
                            AddField(colExpr5, aggregateTable, addFields);
                            var filterDoc = GenerateColumnAndFunctionCompareDocument(func1, upperOprtor, 0);
                            FillColumnCompareDocument(filter, colExpr5, filterDoc, upperOprtor, groupBy);
                        }
                        else if (rightExpr is ColumnExpression colExpr6 && leftExpr is FunctionExpression func2)
                        {
                            AddField(colExpr6, aggregateTable, addFields);
                            var filterDoc = GenerateColumnAndFunctionCompareDocument(func2, upperOprtor, 1);
                            FillColumnCompareDocument(filter, colExpr6, filterDoc, upperOprtor, groupBy);
                        }
                        else
                        {
                            // Every other comparison shape is evaluated as an expression into a
                            // GUID-named field, and the filter matches documents where that field
                            // is true. This path requires a non-null addFields.
                            var temporaryColName = Guid.NewGuid().ToString();
                            addFields[temporaryColName] = GenerateExpressionCompareDocument(leftExpr, rightExpr, upperOprtor, groupBy, false);
                            filter[temporaryColName] = true;
                        }
                    }
                    else if ("LIKE" == upperOprtor || "NOT LIKE" == upperOprtor)
                    {
                        // LIKE with the column on the right, e.g. 'abc' LIKE name, is treated as
                        // plain equality (or inequality for NOT LIKE) with the text, not as a
                        // pattern.
                        bool isLike = "LIKE" == upperOprtor;
                        string operatorForLeftExpr = isLike ? "=" : "!=";
                        var leftExpr = oprtExpr.SubExpressions[0];
                        var rightExpr = oprtExpr.SubExpressions[1];
                        var colExpr = rightExpr as ColumnExpression;
                        if (null != colExpr)
                        {
                            AddField(colExpr, aggregateTable, addFields);
                            if (leftExpr is LiteralValueExpression literal)
                            {
                                BsonDocument filterDoc = GenerateColumnAndLiteralValueCompareDocument(colExpr, literal, operatorForLeftExpr, 0);
                                FillColumnCompareDocument(filter, colExpr, filterDoc, "=", groupBy);
                            }
                            else if (leftExpr is ParamExpression param)
                            {
                                BsonDocument filterDoc = GenerateColumnAndParamCompareDocument(param, operatorForLeftExpr, 1);
                                FillColumnCompareDocument(filter, colExpr, filterDoc, "=", groupBy);
                            }
                            else
                            {
                                var temporaryColName = Guid.NewGuid().ToString();
                                addFields[temporaryColName] = GenerateExpressionCompareDocument(leftExpr, rightExpr, operatorForLeftExpr, groupBy, false);
                                filter[temporaryColName] = true;
                            }

                            return filter;
                        }

                        // With the column on the left, the literal or parameter becomes a regex.
                        // Any other right side leaves this filter empty.
                        var colExpr2 = leftExpr as ColumnExpression;
                        if (null != colExpr2)
                        {
                            AddField(colExpr2, aggregateTable, addFields);
                            string colName = GetColumnNameFromOperationExpr(oprtExpr, 0);

                            if (oprtExpr.SubExpressions[1] is LiteralValueExpression literalExpr)
                            {
                                filter[colName] = isLike ? GenerateLikeDocument(literalExpr) : GenerateNotLikeDocument(literalExpr);
                            }
                            else if (oprtExpr.SubExpressions[1] is ParamExpression paramExpr)
                            {
                                filter[colName] = isLike ? GenerateLikeDocument(paramExpr) : GenerateNotLikeDocument(paramExpr);
                            }
                        }
                        else
                        {
                            // With no column on either side, the match is decided during
                            // conversion, and a fixed true or false expression is stored in a
                            // temporary field.
                            var temporaryColName = Guid.NewGuid().ToString();
                            addFields[temporaryColName] = isLike ? GenerateExpressionLikeKeyWordsDocument(leftExpr, rightExpr) : GenerateExpressionNotLikeKeyWordsDocument(leftExpr, rightExpr);
                            filter[temporaryColName] = true;
                        }
                    }
                    else if ("IS" == upperOprtor || "IS NOT" == upperOprtor)
                    {
                        // IS NULL and IS NOT NULL become $eq null and $ne null on the field. In
                        // MongoDB, $eq null also matches documents where the field is missing.
                        bool isNull = "IS" == upperOprtor;
                        string leftOprtor = isNull ? "=" : "!=";

                        if (oprtExpr.SubExpressions[0] is ColumnExpression)
                        {
                            AddField(oprtExpr.SubExpressions[0] as ColumnExpression, aggregateTable, addFields);
                            string colName = GetColumnNameFromOperationExpr(oprtExpr, 0);
                            filter[colName] = isNull ? GenerateIsNullDocument() : GenerateIsNotNullDocument();
                        }
                        else
                        {
                            // A non-column left side is compared with the right side as an
                            // expression, in a temporary field.
                            var temporaryColName = Guid.NewGuid().ToString();
                            addFields[temporaryColName] = GenerateExpressionCompareDocument(oprtExpr.SubExpressions[0], oprtExpr.SubExpressions[1], leftOprtor, groupBy, false);
                            filter[temporaryColName] = true;
                        }
                    }
                    else if ("IN" == upperOprtor || "NOT IN" == upperOprtor)
                    {
                        // IN and NOT IN on a column become $in and $nin over the converted list.
                        // Other left sides are decided during conversion, as with LIKE.
                        bool isIN = "IN" == upperOprtor;

                        if (oprtExpr.SubExpressions[0] is ColumnExpression)
                        {
                            AddField(oprtExpr.SubExpressions[0] as ColumnExpression, aggregateTable, addFields);
                            string colName = GetColumnNameFromOperationExpr(oprtExpr, 0);
                            filter[colName] = isIN ? GenerateInDocument(oprtExpr.SubExpressions[1] as ListExpression) : GenerateNotInDocument(oprtExpr.SubExpressions[1] as ListExpression);
                        }
                        else
                        {
                            var leftExpr = oprtExpr.SubExpressions[0];
                            var rightExpr = oprtExpr.SubExpressions[1];
                            var temporaryColName = Guid.NewGuid().ToString();
                            addFields[temporaryColName] = isIN ? GenerateExpressionInKeyWordsDocument(leftExpr, rightExpr) : GenerateExpressionNotInKeyWordsDocument(leftExpr, rightExpr);
                            filter[temporaryColName] = true;
                        }
                    }
                }
            }
            else if (where.Type == ExpressionType.Between)
            {
                // BETWEEN replaces the filter with its own $and document.
                var betweenExpr = where as BetweenExpression;
                filter = this.GenerateBetweenBsonDocument(betweenExpr, groupBy);
            }

            return filter;
        }

        /// <summary>
        /// Builds the comparison for one BETWEEN bound. The column is always treated as the left
        /// operand. Other bound kinds throw NotSupportedException.
        /// </summary>
        private BsonDocument GenerateBetweenValueBsonDocument(ColumnExpression colExpr, IExpression expr, string oprtor)
        {
            var literalExpr = expr as LiteralValueExpression;
            if (null != literalExpr)
            {
                return GenerateColumnAndLiteralValueCompareDocument(colExpr, literalExpr, oprtor, 0);
            }

            var paramExpr = expr as ParamExpression;
            if (null != paramExpr)
            {
                return GenerateColumnAndParamCompareDocument(paramExpr, oprtor, 0);
            }

            var funcExpr = expr as FunctionExpression;
            if (null != funcExpr)
            {
                return GenerateColumnAndFunctionCompareDocument(funcExpr, oprtor, 0);
            }

            throw new NotSupportedException(string.Format("Not supported expression type '{0}' detected in between clause.", expr.Type));
        }

        /// <summary>
        /// Example: x BETWEEN 1 AND 5 gives {$and: [{$and: [{x: {$ne: null}}, {x: &gt;= 1}]},
        /// {$and: [{x: {$ne: null}}, {x: &lt;= 5}]}]}. A first operand that is not a column gives
        /// an empty document.
        /// </summary>
        private BsonDocument GenerateBetweenBsonDocument(BetweenExpression between, BsonDocument groupBy)
        {
            var doc = new BsonDocument();
            if (null != between && null != between.SubExpressions)
            {
                if (between.SubExpressions[0] is ColumnExpression colExpr)
                {
                    var doc1 = new BsonDocument();
                    var greaterEqualDoc = GenerateBetweenValueBsonDocument(colExpr, between.SubExpressions[1], ">=");
                    FillColumnCompareDocument(doc1, colExpr, greaterEqualDoc, ">=", groupBy);

                    var doc2 = new BsonDocument();
                    var lessEqualDoc = GenerateBetweenValueBsonDocument(colExpr, between.SubExpressions[2], "<=");
                    FillColumnCompareDocument(doc2, colExpr, lessEqualDoc, "<=", groupBy);

                    // Two separate documents are needed because FillColumnCompareDocument writes
                    // its guard under the single key "$and".
                    doc["$and"] = new BsonArray(new[] { doc1, doc2 });
                }
            }

            return doc;
        }

        /// <summary>
        /// Builds {op: value} for a column compared with a literal, using the column's metadata
        /// type to decide how to encode the value.
        /// </summary>
        private BsonDocument GenerateColumnAndLiteralValueCompareDocument(ColumnExpression colExpr, LiteralValueExpression literalExpr, string oprtor, int colPosition)
        {
            string mongoOprtor = MongoDBConstants.SupportedComparisonOperators[oprtor][colPosition];
            object ob = literalExpr.GetLiteralValue(BsonNull.Value);
            var tblName = string.IsNullOrEmpty(colExpr.TableName) ? colExpr.Alias : colExpr.TableName;
            // An unqualified column uses the first ColumnName match across all tables; a qualified
            // one is looked up in the table keyed by its TableName.
            var ct = string.IsNullOrEmpty(colExpr.TableName) ?
                        _tableInfoes.SelectMany(t => t.Value.Columns).FirstOrDefault(c => string.Equals((string)c["ColumnName"], colExpr.ColumnName, StringComparison.OrdinalIgnoreCase))
                        : _tableInfoes[tblName].Columns.FirstOrDefault(c => string.Equals((string)c["ColumnName"], colExpr.ColumnName, StringComparison.OrdinalIgnoreCase));
            // For a DateTime column, a literal that parses as a date is sent as a BSON date, so it
            // compares with stored dates rather than as a string. Unparsable text falls through
            // and is sent as given.
            if ((Type)ct["DataType"] == typeof(DateTime) && DateTime.TryParse((string)ob, out DateTime parsedDateTime))
            {
                BsonDocument dataBson = new BsonDocument();
                dataBson[mongoOprtor] = BsonDateTime.Create(parsedDateTime);

                return dataBson;
            }

            BsonDocument bson = new BsonDocument();
            bson[mongoOprtor] = BsonValue.Create(ob);

            return bson;
        }

        /// <summary>
        /// A parameter value is used as given: no DateTime conversion, and null becomes BsonNull.
        /// </summary>
        private BsonDocument GenerateColumnAndParamCompareDocument(ParamExpression paramExpr, string oprtor, int colPosition)
        {
            string mongoOprtor = MongoDBConstants.SupportedComparisonOperators[oprtor][colPosition];

            BsonValue ob = GetParameterValue(paramExpr.ParamName);

            BsonDocument bson = new BsonDocument();
            bson[mongoOprtor] = ob;

            return bson;
        }

        /// <summary>
        /// The function is evaluated as an aggregation-expression document with no group, so nested
        /// aggregates are not allowed here.
        /// </summary>
        private BsonDocument GenerateColumnAndFunctionCompareDocument(FunctionExpression funcExpr, string oprtor, int colPosition)
        {
            string mongoOprtor = MongoDBConstants.SupportedComparisonOperators[oprtor][colPosition];

            BsonValue ob = GetFunctionValue(funcExpr, null, false);

            BsonDocument bson = new BsonDocument();
            bson[mongoOprtor] = ob;

            return bson;
        }

        /// <summary>
        /// Writes the comparison for a column into dstDocument. After grouping, the name gets the
        /// "_id." prefix. Example: HAVING city = 'x' gives {"_id.city": ...}.
        /// </summary>
        private void FillColumnCompareDocument(BsonDocument dstDocument, ColumnExpression colExpr, BsonDocument cmpDocument, string upperOptr, BsonDocument groupBy)
        {
            string colName = GenerateColumnName(colExpr);
            if (null != groupBy)
            {
                colName = "_id." + colName;
            }

            // Equality and inequality go straight under the field name.
            if (upperOptr == "=" || upperOptr == "==" || upperOptr == "!=" || upperOptr == "<>")
            {
                dstDocument[colName] = cmpDocument;
            }
            else
            {
                // Other operators are wrapped as {$and: [{field: {$ne: null}}, {field: cmp}]}, so
                // null and missing values are excluded explicitly. This replaces any "$and"
                // already in dstDocument, which is why callers pass a fresh document.
                var subDoc = new BsonArray();
                subDoc.Add(new BsonDocument { { colName,    new BsonDocument { { "$ne", BsonNull.Value } } } });
                subDoc.Add(new BsonDocument { { colName, cmpDocument } });
                dstDocument["$and"] = subDoc;
            }
        }

        /// <summary>
        /// Collects every column referenced in an expression, depth-first. Constants, parameters
        /// and keywords give none.
        /// </summary>
        private List<ColumnExpression> GetReferedColumnExprs(IExpression expr)
        {
            switch (expr.Type)
            {
                case ExpressionType.Column:

                    var colExpr = expr as ColumnExpression;
                    if (colExpr.IsExpression == true)
                    {
                        return colExpr.SubExpressions.SelectMany(e => GetReferedColumnExprs(e)).ToList();
                    }
                    else
                    {
                        return new List<ColumnExpression> { colExpr };
                    }

                case ExpressionType.Operation:
                case ExpressionType.Function:
                    return expr.SubExpressions.SelectMany(e => GetReferedColumnExprs(e)).ToList();
            }

            return new List<ColumnExpression>();
        }

        /// <summary>
        /// Builds an aggregation expression that is true only when every referenced field is
        /// non-null and the comparison holds. Example: a + b &gt; 10 gives {$and: [{$ifNull: ["$a",
        /// false]}, {$ifNull: ["$b", false]}, {op: [..., 10]}]}.
        /// </summary>
        private BsonDocument GenerateExpressionCompareDocument(IExpression leftExpr, IExpression rightExpr, string oprtor, BsonDocument groupBy, bool inAggregation)
        {
            // Index 0 of the operator entry is always used, since the operands keep their SQL
            // order here.
            string mongoOprtor = MongoDBConstants.SupportedComparisonOperators[oprtor][0];
            BsonValue leftValue = GetExpressionValue(leftExpr, groupBy, inAggregation);
            BsonValue rightValue = GetExpressionValue(rightExpr, groupBy, inAggregation);

            var expression = new BsonDocument
            {
                { mongoOprtor, new BsonArray().Add(leftValue).Add(rightValue) }
            };

            // Names come from GenerateColumnName, so aliases and dotted paths are used, and
            // duplicates are removed ignoring case.
            var referedColNames = GetReferedColumnExprs(leftExpr).Concat(GetReferedColumnExprs(rightExpr)).Select(c => GenerateColumnName(c)).Distinct(StringComparer.OrdinalIgnoreCase); ;
            if (referedColNames.Any())
            {
                // $ifNull with false turns a null or missing field into false, which makes the
                // whole $and false.
                var outerArray = new BsonArray(referedColNames.Select(c => new BsonDocument("$ifNull", new BsonArray().Add("$" + c).Add(false))));

                return new BsonDocument("$and", outerArray.Add(expression));
            }
            else
            {
                return expression;
            }
        }

        /// <summary>
        /// The operand at index must be a column, since its name is resolved through
        /// GenerateColumnName.
        /// </summary>
        private string GetColumnNameFromOperationExpr(OperationExpression oprtExpr, int index)
        {
            ColumnExpression colExpr = oprtExpr.SubExpressions[index] as ColumnExpression;
            return GenerateColumnName(colExpr);
        }

        /// <summary>
        /// Only a leading or trailing % is turned into a regex anchor; the remaining text is used
        /// as the pattern as it stands.
        /// </summary>
        private BsonDocument BuildLikeDocument(string text)
        {
            string kv = "$regex";
            string vv = string.Empty;
            // Example: '%abc' gives "abc$" (ends with), and 'abc%' gives "^abc" (starts with).
            if (text.StartsWith("%") && !text.EndsWith("%")) //Suffix matching
            {
                vv = text.TrimStart('%') + "$";
            }
            else if (!text.StartsWith("%") && text.EndsWith("%")) //prefix matching
            {
                vv = "^" + text.TrimEnd('%');
            }
            else //inner matching
            {
                // Patterns with % on both ends, or on neither, give an unanchored match: '%abc%'
                // and 'abc' both give "abc".
                vv = text.TrimStart('%').TrimEnd('%');
            }

            return new BsonDocument(kv, vv);
        }

        /// <summary>
        /// Uses the literal's raw text as the pattern.
        /// </summary>
        private BsonDocument GenerateLikeDocument(LiteralValueExpression literal)
        {
            string text = literal.Value;
            return BuildLikeDocument(text);
        }

        /// <summary>
        /// A missing or null parameter gives an empty pattern, which matches any string.
        /// </summary>
        private BsonDocument GenerateLikeDocument(ParamExpression paramExpr)
        {
            string text = this.GetParameterStringValue(paramExpr.ParamName);
            return BuildLikeDocument(text);
        }

        /// <summary>
        /// NOT LIKE wraps the regex operator in $not.
        /// </summary>
        private BsonDocument GenerateNotLikeDocument(LiteralValueExpression literal)
        {
            BsonDocument inDoc = GenerateLikeDocument(literal);
            return new BsonDocument("$not", inDoc);
        }

        private BsonDocument GenerateNotLikeDocument(ParamExpression paramExpr)
        {
            BsonDocument inDoc = GenerateLikeDocument(paramExpr);
            return new BsonDocument("$not", inDoc);
        }

        /// <summary>
        /// A null-equality operator document for IS NULL; IS NOT NULL uses the matching $ne form
        /// below.
        /// </summary>
        private BsonDocument GenerateIsNullDocument()
        {
            return new BsonDocument("$eq", BsonNull.Value);
        }

        private BsonDocument GenerateIsNotNullDocument()
        {
            return new BsonDocument("$ne", BsonNull.Value);
        }

        /// <summary>
        /// Converts an IN list into BSON values. Literals are converted by type; parameters by
        /// DbType. Any other element kind throws a GcException.
        /// </summary>
        private BsonArray GenerateArrayFromListExpression(ListExpression lstExpr)
        {
            BsonArray arr = new BsonArray();
            foreach (IExpression expr in lstExpr.SubExpressions)
            {
                if (expr is LiteralValueExpression literalExpr)
                {
                    switch (literalExpr.ValueType)
                    {
                        // BLOB literals cannot appear in an IN list and throw
                        // InvalidOperationException.
                        case LiteralValueType.Blob:
                            throw new InvalidOperationException("Do not support BLOB data in IN clause.");
                        case LiteralValueType.Boolean:
                            arr.Add(bool.Parse(literalExpr.Value));
                            break;
                        case LiteralValueType.Null:
                            arr.Add(BsonNull.Value);
                            break;
                        // Numbers take the narrowest type that parses, tried in the order Int32,
                        // Int64, Double, Decimal. Example: "5" gives Int32, "3000000000" gives
                        // Int64, "1.5" gives Double.
                        case LiteralValueType.Number:
                            if (Int32.TryParse(literalExpr.Value, out int x))
                            {
                                arr.Add(x);
                                break;
                            }

                            if (Int64.TryParse(literalExpr.Value, out long y))
                            {
                                arr.Add(y);
                                break;
                            }

                            if (Double.TryParse(literalExpr.Value, out double z))
                            {
                                arr.Add(z);
                                break;
                            }

                            if (Decimal.TryParse(literalExpr.Value, out decimal d))
                            {
                                arr.Add(d);
                                break;
                            }

                            throw new GcException(GcErrorCode.ExecutorNumberStringNotValid)
                                .AddInfo("NumberString", literalExpr.Value);
                        case LiteralValueType.String:
                            arr.Add(literalExpr.Value);
                            break;
                    }
                }
                else if (expr is ParamExpression paramExpr)
                {
                    // Every parameter whose name equals exactly adds a value, so a duplicated name
                    // adds more than one.
                    foreach (var param in _parameters)
                    {
                        if (null != param && param.ParameterName == paramExpr.ParamName)
                        {
                            // Values are converted through their text form according to DbType.
                            // DateTime goes through BsonDateTime.Create, and Object, String and
                            // any other type become strings.
                            switch (param.DbType)
                            {
                                case DbType.Boolean:
                                    arr.Add(bool.Parse(param.Value.ToString()));
                                    break;
                                case DbType.Int32:
                                    arr.Add(int.Parse(param.Value.ToString()));
                                    break;
                                case DbType.Int64:
                                    arr.Add(long.Parse(param.Value.ToString()));
                                    break;
                                case DbType.Double:
                                    arr.Add(double.Parse(param.Value.ToString()));
                                    break;
                                case DbType.Decimal:
                                    arr.Add(decimal.Parse(param.Value.ToString()));
                                    break;
                                case DbType.DateTime:
                                    arr.Add(BsonDateTime.Create(param.Value));
                                    break;
                                case DbType.Object:
                                case DbType.String:
                                    arr.Add(param.Value.ToString());
                                    break;
                                default:
                                    arr.Add(param.Value.ToString());
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Only literals and parameters may appear in the list.
                    throw new GcException(GcErrorCode.ConversionOptionInValueError);
                }
            }

            return arr;
        }

        /// <summary>
        /// Example: col IN (1, 'a') gives {$in: [1, "a"]}.
        /// </summary>
        private BsonDocument GenerateInDocument(ListExpression lstExpr)
        {
            return new BsonDocument("$in", GenerateArrayFromListExpression(lstExpr));
        }

        private BsonDocument GenerateNotInDocument(ListExpression lstExpr)
        {
            return new BsonDocument("$nin", GenerateArrayFromListExpression(lstExpr));
        }

        /// <summary>
        /// Decides a LIKE between constants during conversion and returns a fixed-outcome
        /// expression. Operands that are neither parameters nor literals count as empty text.
        /// </summary>
        private BsonDocument GenerateExpressionLikeKeyWordsDocument(IExpression leftExpr, IExpression rightExpr)
        {
            string leftExprText = string.Empty;
            string rightExprText = string.Empty;

            // Both sides are reduced to strings first; parameters go through
            // GetParameterStringValue.
            if (leftExpr is ParamExpression leftParamExpr)
            {
                leftExprText = this.GetParameterStringValue(leftParamExpr.ParamName);
            }
            else if (leftExpr is LiteralValueExpression leftLiteral)
            {
                leftExprText = leftLiteral.Value;
            }

            if (rightExpr is ParamExpression rightParamExpr)
            {
                rightExprText = this.GetParameterStringValue(rightParamExpr.ParamName);
            }
            else if (rightExpr is LiteralValueExpression rightLiteral)
            {
                rightExprText = rightLiteral.Value;
            }

            // The string checks use .NET's default culture-sensitive StartsWith, EndsWith and
            // IndexOf overloads. Example: 'hello' LIKE 'he%' tests StartsWith("he"), which is
            // true, so the "=" document is returned.
            if (rightExprText.StartsWith("%") && !rightExprText.EndsWith("%")) //Suffix matching
            {
                if (leftExprText.EndsWith(rightExprText.TrimStart('%')))
                {
                    return this.GetBsonDocumentKeyWordsEqual();
                }

                return this.GetBsonDocumentKeyWordsNotEqual();
            }

            if (!rightExprText.StartsWith("%") && rightExprText.EndsWith("%")) //prefix matching
            {
                if (leftExprText.StartsWith(rightExprText.TrimEnd('%')))
                {
                    return this.GetBsonDocumentKeyWordsEqual();
                }

                return this.GetBsonDocumentKeyWordsNotEqual();
            }

            // Patterns with % on both ends, or on neither, test containment after trimming the %
            // signs.
            if (leftExprText.IndexOf(rightExprText.TrimEnd('%').TrimStart('%')) >= 0)
            {
                return this.GetBsonDocumentKeyWordsEqual();
            }

            return this.GetBsonDocumentKeyWordsNotEqual();
        }

        /// <summary>
        /// Mirrors the LIKE version with the outcomes swapped: a pattern match returns the "!="
        /// document.
        /// </summary>
        private BsonDocument GenerateExpressionNotLikeKeyWordsDocument(IExpression leftExpr, IExpression rightExpr)
        {
            string leftExprText = string.Empty;
            string rightExprText = string.Empty;

            if (leftExpr is ParamExpression leftParamExpr)
            {
                leftExprText = this.GetParameterStringValue(leftParamExpr.ParamName);
            }
            else if (leftExpr is LiteralValueExpression leftLiteral)
            {
                leftExprText = leftLiteral.Value;
            }

            if (rightExpr is ParamExpression rightParamExpr)
            {
                rightExprText = this.GetParameterStringValue(rightParamExpr.ParamName);
            }
            else if (rightExpr is LiteralValueExpression rightLiteral)
            {
                rightExprText = rightLiteral.Value;
            }

            if (rightExprText.StartsWith("%") && !rightExprText.EndsWith("%")) //Suffix matching
            {
                if (leftExprText.EndsWith(rightExprText.TrimStart('%')))
                {
                    return GetBsonDocumentKeyWordsNotEqual();
                }

                return GetBsonDocumentKeyWordsEqual();
            }

            if (!rightExprText.StartsWith("%") && rightExprText.EndsWith("%")) //prefix matching
            {
                if (leftExprText.StartsWith(rightExprText.TrimEnd('%')))
                {
                    return GetBsonDocumentKeyWordsNotEqual();
                }

                return GetBsonDocumentKeyWordsEqual();
            }

            if (leftExprText.IndexOf(rightExprText.TrimEnd('%').TrimStart('%')) >= 0)
            {
                return GetBsonDocumentKeyWordsNotEqual();
            }

            return GetBsonDocumentKeyWordsEqual();
        }

        /// <summary>
        /// Decides a constant IN during conversion by comparing the left text with each list
        /// value's ToString, using ordinal equality. Example: 5 IN (1, 5) gives "5" equal to "5",
        /// so the "=" document is returned.
        /// </summary>
        private BsonDocument GenerateExpressionInKeyWordsDocument(IExpression subExpr1, IExpression subListExpr2)
        {
            string expr1Text = string.Empty;
            if (subExpr1 is LiteralValueExpression expr1)
            {
                expr1Text = expr1.Value;
            }
            else if (subExpr1 is ParamExpression paramExpr)
            {
                expr1Text = this.GetParameterStringValue(paramExpr.ParamName);
            }

            var bsonValueArr = GenerateArrayFromListExpression(subListExpr2 as ListExpression);
            bool haveEqual = false;
            // The loop checks every value, even after a match is found.
            foreach (BsonValue val in bsonValueArr)
            {
                if (val.ToString().Equals(expr1Text))
                {
                    haveEqual = true;
                }
            }

            if (!haveEqual)
                return GetBsonDocumentKeyWordsNotEqual();

            return GetBsonDocumentKeyWordsEqual();
        }

        /// <summary>
        /// Same comparison as the IN version, with the outcomes swapped.
        /// </summary>
        private BsonDocument GenerateExpressionNotInKeyWordsDocument(IExpression subExpr1, IExpression subListExpr2)
        {
            string expr1Text = string.Empty;
            if (subExpr1 is LiteralValueExpression expr1)
            {
                expr1Text = expr1.Value;
            }
            else if (subExpr1 is ParamExpression paramExpr)
            {
                expr1Text = this.GetParameterStringValue(paramExpr.ParamName);
            }

            var bsonValueArr = GenerateArrayFromListExpression(subListExpr2 as ListExpression);
            bool haveEqual = false;
            foreach (BsonValue val in bsonValueArr)
            {
                if (val.ToString().Equals(expr1Text))
                {
                    haveEqual = true;
                }
            }

            if (haveEqual)
                return GetBsonDocumentKeyWordsNotEqual();

            return GetBsonDocumentKeyWordsEqual();
        }

        /// <summary>
        /// Applies the operator registered for "=" to two nulls. The caller stores this in a
        /// temporary field and matches that field against true, so the outcome is the same for
        /// every document.
        /// </summary>
        private BsonDocument GetBsonDocumentKeyWordsEqual()
        {
            string equ = MongoDBConstants.SupportedComparisonOperators["="][0];
            BsonDocument returnDoc = new BsonDocument();
            returnDoc[equ] = new BsonArray().Add(BsonNull.Value).Add(BsonNull.Value);

            return returnDoc;
        }

        /// <summary>
        /// Same construction with the operator registered for "!=", giving the opposite fixed
        /// outcome.
        /// </summary>
        private BsonDocument GetBsonDocumentKeyWordsNotEqual()
        {
            string neq = MongoDBConstants.SupportedComparisonOperators["!="][0];
            BsonDocument returnDoc = new BsonDocument();
            returnDoc[neq] = new BsonArray().Add(BsonNull.Value).Add(BsonNull.Value);

            return returnDoc;
        }

        #endregion
    }
}
