/*
 * Runs parsed SQL statements against a MongoDB database. For a select, the statement becomes a
 * MongoDB command. The command's cursor is paged with getMore. Each returned document is flattened
 * into a row. Column models built from the statement and table metadata decide which flattened
 * field lands in each slot of an object array. The whole chain is lazy iterators, so nothing is
 * sent to the server until the rows are enumerated. Update, insert and delete run one converted
 * command and return its "n" count. ExecuteQueryBsonCommand instead runs a raw command eagerly and
 * infers its columns from the first returned row.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.MongoDB.Impl;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Data;
using StatementType = GrapeCity.Enterprise.Data.DataSource.Common.Expression.StatementType;
using System.Linq;
using System.Text;
using System.Threading;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    /// <summary>
    /// Execute sql statement for MongoDB data
    /// </summary>
    internal class MongoDBSqlExecutor
    {
        /// <summary>
        /// Supplies the client used to start sessions, the database commands run on, and the batch
        /// size handed to the command converter.
        /// </summary>
        private readonly MongoDBConnectionImpl _connection;
        /// <summary>
        /// Parameter values are read in two places: to turn constant select items into columns, and
        /// when inferring column types and converting commands.
        /// </summary>
        private readonly IEnumerable<GCDbParameter> _parameters;

        public MongoDBSqlExecutor(MongoDBConnectionImpl connection, IEnumerable<GCDbParameter> parameters)
        {
            _connection = connection;
            _parameters = parameters;
        }

        /// <summary>
        /// Dispatches on the statement's Type and casts to the matching statement class. A null
        /// statement raises ArgumentException. Any type other than select, update, insert or delete
        /// raises a parameter format error that records the type name.
        /// </summary>
        public object Execute(ISQLStatement statement)
        {
            if (statement == null)
            {
                throw new ArgumentException("SQL statement can not be empty.");
            }

            switch (statement.Type)
            {
                case StatementType.Select:
                    return ExecuteSelect(statement as SelectStatement);
                case StatementType.Update:
                    return ExecuteUpdate(statement as UpdateStatement);
                case StatementType.Insert:
                    return ExecuteInsert(statement as InsertStatement);
                case StatementType.Delete:
                    return ExecuteDelete(statement as DeleteStatement);
                default:
                    throw new GcException(GcErrorCode.ParameterFormatError).AddInfo("StatementType", statement.Type.ToString());
            }
        }

        /// <summary>
        /// Builds one empty DataTable per table info, keyed by the dictionary key. Each column
        /// takes its name from the "ColumnName" metadata field and its type from "DataType". A
        /// DBNull type becomes string. Tables are yielded lazily, one per enumeration step.
        /// </summary>
        private IEnumerable<DataTable> GetDataTables(IDictionary<string, MongoDBTableInfo> tableInfoes)
        {
            foreach (var tableInfo in tableInfoes)
            {
                var datatable = new DataTable(tableInfo.Key);
                var cols = from c in tableInfo.Value.Columns
                           let name = c["ColumnName"].ToString()
                           let type = c["DataType"]
                           select new DataColumn(name, type is DBNull ? typeof(string) : (Type)type);
                datatable.Columns.AddRange(cols.ToArray());

                yield return datatable;
            }
        }

        /// <summary>
        /// Merges the columns of all given tables into one collection on a throwaway table, used
        /// only for type inference. Each column's name is its caption when set, otherwise its
        /// column name. When that name already exists, the new column is renamed to "table,column"
        /// but keeps the plain name as its caption. For example, tables a and b both holding "name"
        /// give "name" and "b,name".
        /// </summary>
        private DataColumnCollection GetTableColumns(IEnumerable<DataTable> dataTables)
        {
            var table = new DataTable(Guid.NewGuid().ToString()); // just use a temporary table, don't want to modify the original one
            foreach (var dataTable in dataTables)
            {
                for (int i = 0; i < dataTable.Columns.Count; ++i)
                {
                    var col = dataTable.Columns[i];
                    string colName = string.IsNullOrEmpty(col.Caption) ? col.ColumnName : col.Caption; // prefer caption if not empty
                    var tempCol = new DataColumn(
                        colName,
                        col.DataType,
                        col.Expression,
                        col.ColumnMapping);

                    // if there is already a column with the same name, add a table prefix in front
                    if (table.Columns.Contains(colName))
                    {
                        tempCol.ColumnName = dataTable.TableName + "," + col.ColumnName;
                    }

                    tempCol.Caption = colName;
                    table.Columns.Add(tempCol);
                }
            }

            return table.Columns;
        }

        /// <summary>
        /// Builds a getMore command for an open cursor as JSON. The namespace is cut after the
        /// first dot, so "db.orders" becomes "orders". A batchSize is added only when one was
        /// given.
        /// </summary>
        private JsonCommand<BsonDocument> GenerateGetMoreCommand(long id, string collectionName, int? batchSize = null)
        {
            BsonDocument command = new BsonDocument
            {
                {"getMore", id },
                // collection name has structure: databasename.collectionname, we just need the latter
                {"collection", collectionName.Contains('.') ? collectionName.Substring(collectionName.IndexOf('.') + 1) : collectionName },
            };

            if (batchSize != null)
            {
                command.Add("batchSize", batchSize.Value);
            }

            return new JsonCommand<BsonDocument>(command.ToJson());
        }

        /// <summary>
        /// Turns a batch number into an ordinal used only in log text: 1 gives "1st", 2 gives
        /// "2nd", 3 gives "3rd", and every other value gets "th", such as 4 giving "4th".
        /// </summary>
        private string GetIdx(int idx)
        {
            switch (idx)
            {
                case 1: return "1st";
                case 2: return "2nd";
                case 3: return "3rd";
                default: return $"{idx}th";
            }
        }

        /// <summary>
        /// Runs a cursor-returning command and yields each batch of documents as it arrives: first
        /// the firstBatch, then one nextBatch per getMore. Log text piles up in a StringBuilder. It
        /// is written only when the cursor is exhausted or a getMore finally fails. Because this is
        /// an iterator, the session is disposed when enumeration ends or the enumerator is
        /// disposed.
        /// </summary>
        private IEnumerable<BsonArray> RunMongoDBCommand(BsonDocument bsonCommand)
        {
            int? batchSize = null;
            // If the original command asked for a cursor batchSize, the same size is reused for
            // every getMore, so later batches match the first.
            if (bsonCommand.GetValue("cursor", BsonNull.Value) is BsonDocument cursor)
            {
                if (cursor.Contains("batchSize"))
                {
                    batchSize = cursor["batchSize"].AsInt32;
                }
            }

            // create a session, because our DataReader needs to use same connection
            // MongoDB cursor requires same connection to be used correctly
            using IClientSessionHandle session = _connection._client.StartSession();

            var sb = new StringBuilder();
            sb.Append(MongoDBLogger.InformationText($"Start executing command '{bsonCommand.ToString()}'"));

            var batchIdx = 1;

            // The first command and every getMore run on the same session, because the cursor they
            // page through must be reached on that same connection.
            BsonDocument document = _connection._database.RunCommand<BsonDocument>(session, new JsonCommand<BsonDocument>(bsonCommand.ToJson()));
            var firstBatch = document["cursor"]["firstBatch"].AsBsonArray;
            var rowCount = firstBatch.Count;
            sb.Append(MongoDBLogger.DebugText($"Get the {GetIdx(batchIdx++)} batch of data return {rowCount} records."));

            yield return firstBatch;

            // A cursor id of 0 means the server has no more data, so the loop ends. The id and
            // namespace are refreshed from each reply.
            var cursorId = document["cursor"]["id"].AsInt64;
            var cursorNameSpace = document["cursor"]["ns"].AsString;
            while (cursorId > 0)
            {
                var retryCount = 0;
                // The same getMore command object is resent on every retry of this batch.
                var command = GenerateGetMoreCommand(cursorId, cursorNameSpace, batchSize);
                while (true)
                {
                    try
                    {
                        document = _connection._database.RunCommand<BsonDocument>(session, command);
                        break;
                    }
                    catch (MongoCommandException mongoEx)
                    {
                        // MongoDB issue, maybe because of CloseCursor command or something else
                        // retry in this scenario
                        if (mongoEx.Code == 43)
                        {
                            if (retryCount++ < 180)
                            {
                                sb.Append(MongoDBLogger.WarningText($"Execute 'getMore' command failed, retry the command {retryCount} time(s)."));
                                Thread.Sleep(1000);
                                continue;
                            }
                        }

                        sb.Append(MongoDBLogger.ErrorText("Execute 'getMore' command '" + command.Json + "' failed, error message: " + mongoEx.Message, mongoEx));
                        MongoDBLogger.Log(sb.ToString());
                        throw;
                    }
                }

                var nextArr = document["cursor"]["nextBatch"].AsBsonArray;
                sb.Append(MongoDBLogger.DebugText($"Get the {GetIdx(batchIdx++)} batch of data return {nextArr.Count} records."));
                yield return nextArr;

                cursorId = document["cursor"]["id"].AsInt64;
                cursorNameSpace = document["cursor"]["ns"].AsString;

                rowCount += nextArr.Count;
            }

            sb.Append(MongoDBLogger.InformationText($"Execute command finished, a total of {rowCount} records are returned."));
            MongoDBLogger.Log(sb.ToString());
        }

        /// <summary>
        /// Wraps each cursor batch in a lazy projection. The projection flattens every document
        /// into a DataRow of named BSON values through a shared traverser, so the nesting follows
        /// the batches returned by the server.
        /// </summary>
        private IEnumerable<IEnumerable<DataRow<BsonValue>>> ExecuteSelectCore(BsonDocument bsonCommand)
        {
            var traverser = new BsonValueTraverser();
            Func<BsonValue, DataRow<BsonValue>> flattenBsonValueFunc = v =>
                DataFlattener<BsonValue>.Flatten(v, traverser);

            var allDocs = RunMongoDBCommand(bsonCommand);
            foreach (var arr in allDocs)
            {
                var rows = from bson in arr
                           select flattenBsonValueFunc(bson);
                yield return rows;
            }
        }

        /// <summary>
        /// Produces the output column expressions for a select, expanding "*" and resolving name
        /// clashes between joined tables.
        /// </summary>
        private IEnumerable<ColumnExpression> GetSelectedColumnExprs(SelectStatement statement, IDictionary<string, MongoDBTableInfo> allTableInfoes)
        {
            // for MongoDB, there are main tables and sub tables
            // sub-table is for array field, ex: _airport.visit
            // main table don't have dot in the table name
            // we only allow op between main table or main-sub table (sub-sub op is NOT allowed)
            // when present doing op, we need to aggregate the table by setting $unwind for sub table
            // as a result, we'd better avoid using op between main-main or sub-sub (which needs more $unwind)
            // aggregateTable here is the table name used to aggregate
            var subTable = allTableInfoes.Values.FirstOrDefault(t => t.IsSubTable);
            // Chooses the table whose columns keep unprefixed names. That is the parent of the
            // first sub table if any exists, otherwise the first table. With a join and no sub
            // table, a left or full outer join picks the FROM table and any other join picks the
            // joined table.
            string aggregateTable = subTable != null ? subTable.ParentTableName : allTableInfoes.Values.First().TableName;
            if (subTable == null && statement.JoinTables != null && statement.JoinTables.Any())
            {
                var join = statement.JoinTables.First();
                var joinTbl = join.JoinType == JoinType.LeftOuter || join.JoinType == JoinType.FullOuter
                    ? statement.TableOrSubquery
                    : join.Table;
                aggregateTable = joinTbl.Name;
            }

            List<ColumnExpression> colExprs = new List<ColumnExpression>();
            foreach (var selectCol in statement.Columns)
            {
                // A "*" expands to the columns of every table, or only of the named table.
                if (selectCol.ColumnName == "*")
                {
                    var allColumns = new List<ColumnExpression>();
                    IEnumerable<MongoDBTableInfo> tableInfoes = string.IsNullOrEmpty(selectCol.TableName)
                        ? allTableInfoes.Values.ToList()
                        : new List<MongoDBTableInfo> { allTableInfoes[selectCol.TableName] };
                    foreach (var tableInfo in tableInfoes)
                    {
                        if (tableInfo.Columns.Any())
                        {
                            foreach (var row in tableInfo.Columns)
                            {
                                string colName = row["ColumnName"].ToString();
                                string name = colName;

                                // if there is already a column with the same name, add a table prefix in front
                                // this is useful for join scenario
                                if (!tableInfo.TableName.Equals(aggregateTable, StringComparison.OrdinalIgnoreCase) &&
                                    colExprs.Any(c => c.ColumnName.Equals(colName, StringComparison.OrdinalIgnoreCase)))
                                {
                                    name = tableInfo.TableName + "," + colName;
                                }

                                var newCol = new ColumnExpression
                                {
                                    ColumnName = name,
                                    Alias = colName,
                                    TableName = tableInfo.TableName,
                                    TableAlias = tableInfo.TableName,
                                };

                                yield return newCol;
                                colExprs.Add(newCol);
                            }
                        }
                        else if (!string.IsNullOrEmpty(tableInfo.TablePath))
                        {
                            var newCol = new ColumnExpression
                            {
                                ColumnName = tableInfo.TablePath.Replace(',', '_'),
                                Alias = tableInfo.TablePath.Replace(',', '_'),
                                TableName = tableInfo.TableName,
                                TableAlias = tableInfo.TableName,
                            };
                            yield return newCol;
                            allColumns.Add(newCol);
                        }
                    }

                    // When the expanded tables include a sub table, two extra columns are
                    // appended. P_id is later matched to the parent document's _id, and _index is
                    // typed as long.
                    subTable = tableInfoes.FirstOrDefault(t => t.IsSubTable);
                    if (subTable != null)
                    {
                        var newCol = new ColumnExpression
                        {
                            ColumnName = "P_id",
                            TableName = subTable.TableName,
                        };
                        yield return newCol;
                        allColumns.Add(newCol);

                        var c2 = new ColumnExpression
                        {
                            ColumnName = "_index",
                            TableAlias = subTable.TableName,
                        };
                        yield return c2;
                        allColumns.Add(c2);
                    }

                    colExprs.AddRange(allColumns);
                }
                else
                {
                    // A constant select item such as ':a' becomes a column named after the
                    // parameter's string value. Its alias is that value too, unless the select
                    // item gives one. If no parameter has that name, the item yields no column at
                    // all.
                    if (selectCol.IsExpression)
                    {
                        var expr = selectCol.SubExpressions[0];
                        if (expr is ParamExpression paramExpr)
                        {
                            // ex: select ':a', ':b', ':c'
                            // a, b and c are just used to tag the constant
                            // we need put the constant as the column value/alias etc, so the excel/rows could process it correctly
                            var param = _parameters.FirstOrDefault(p => p.ParameterName == paramExpr.ParamName);
                            if (param == null)
                            {
                                continue;
                            }

                            var v = param.Value as string;
                            var c2 = new ColumnExpression
                            {
                                ColumnName = v,
                                Alias = string.IsNullOrEmpty(selectCol.Alias) ? v : selectCol.Alias,
                                TableName = selectCol.TableName,
                                TableAlias = selectCol.TableAlias,
                                SubExpressions = selectCol.SubExpressions
                            };
                            yield return c2;
                            colExprs.Add(c2);
                            continue;
                        }
                    }

                    // Explicit columns use the same clash rule as "*", except that a column with
                    // no table name is never prefixed.
                    var colName = selectCol.ColumnName;

                    // if there is already a column with the same name, add a table prefix in front
                    // this is useful for join scenario
                    if (!string.IsNullOrEmpty(selectCol.TableName) &&
                        !aggregateTable.Equals(selectCol.TableName, StringComparison.OrdinalIgnoreCase) &&
                        colExprs.Any(c => c.ColumnName.Equals(colName, StringComparison.OrdinalIgnoreCase)))
                    {
                        colName = selectCol.TableName + "," + selectCol.ColumnName;
                    }

                    var c3 = new ColumnExpression
                    {
                        ColumnName = colName,
                        Alias = string.IsNullOrEmpty(selectCol.Alias) ? selectCol.ColumnName : selectCol.Alias,
                        TableName = selectCol.TableName,
                        TableAlias = selectCol.TableAlias,
                        SubExpressions = selectCol.SubExpressions,
                    };
                    yield return c3;
                    colExprs.Add(c3);
                }
            }
        }

        /// <summary>
        /// Turns each selected column expression into a column model with a sequential ordinal,
        /// which later serves as its slot in every row array. Type inference works against the
        /// merged table columns. When that merged set is empty, string is used.
        /// </summary>
        private IEnumerable<DataColumnModel> GetDataColumns(SelectStatement statement, IDictionary<string, MongoDBTableInfo> allTableInfoes)
        {
            int ordinal = 0;
            var tables = GetDataTables(allTableInfoes);
            var columns = GetTableColumns(tables);
            foreach (var selectCol in GetSelectedColumnExprs(statement, allTableInfoes))
            {
                Type dataType = null;
                string name = selectCol.ColumnName;
                // An expression column with no name takes the parameter name as its name when its
                // first sub-expression is a parameter.
                if (selectCol.IsExpression)
                {
                    dataType = columns.Count == 0
                        ? typeof(string)
                        : DataTypeHelper.InferColumnType(columns, selectCol, _parameters);

                    if (string.IsNullOrEmpty(name))
                    {
                        if (selectCol.SubExpressions[0] is ParamExpression p)
                        {
                            name = p.ParamName;
                        }
                    }
                }
                else if (selectCol.ColumnName.Equals("P_id", StringComparison.OrdinalIgnoreCase))
                {
                    dataType = typeof(string);
                }
                else if (selectCol.ColumnName.Equals("_index", StringComparison.OrdinalIgnoreCase))
                {
                    dataType = typeof(long);
                }
                else
                {
                    dataType = columns.Count == 0
                        ? typeof(string)
                        : DataTypeHelper.InferColumnType(columns, selectCol, _parameters);
                }

                var col = new DataColumnModel
                {
                    ColumnName = name,
                    Caption = selectCol.Alias,
                    DataType = dataType,
                    AllowDBNull = true,

                    TableName = selectCol.TableName,
                    TableAlias = selectCol.TableAlias,

                    Ordinal = ordinal++,
                };

                yield return col;
            }
        }

        /// <summary>
        /// Converts flattened rows into object arrays sized by the column count. dataColumns is a
        /// lazy sequence, so it is rebuilt for each row, with ordinals starting again from 0 every
        /// time.
        /// </summary>
        private IEnumerable<object[]> GetDataRows(IEnumerable<IEnumerable<DataRow<BsonValue>>> dataRows, IEnumerable<DataColumnModel> dataColumns)
        {
            foreach (var rows in dataRows)
            {
                foreach (var row in rows)
                {
                    var values = new object[dataColumns.Count()];
                    foreach (var col in dataColumns)
                    {
                        // Fields are looked up case-insensitively in this order: by column name,
                        // with P_id mapped to the document's _id; then by caption; then by the
                        // path-joined field name compared with the caption. The first match wins.
                        var colNameInBson = col.ColumnName.Equals("P_id", StringComparison.OrdinalIgnoreCase) ? "_id" : col.ColumnName;
                        var foundCol =
                            row.Columns.FirstOrDefault(c => c.Name.Equals(colNameInBson, StringComparison.OrdinalIgnoreCase)) ??
                            row.Columns.FirstOrDefault(c => c.Name.Equals(col.Caption, StringComparison.OrdinalIgnoreCase)) ??
                            row.Columns.FirstOrDefault(c => GetColName(c).Equals(col.Caption, StringComparison.OrdinalIgnoreCase));
                        if (foundCol != null)
                        {
                            var foundColIdx = row.GetOrdinal(foundCol.Name);
                            var bsonV = row[foundColIdx];
                            // A BSON null or a field that is absent both end up as DBNull. Other
                            // values are converted to the column's .NET type.
                            values[col.Ordinal] = bsonV.IsBsonNull ? DBNull.Value : MongoDBHelper.BsonValueToNetValue(row[foundColIdx], col.DataType);
                        }
                        else
                        {
                            values[col.Ordinal] = DBNull.Value; // we take the default value to be DbNull
                        }
                    }

                    yield return values;
                }
            }
        }

        /// <summary>
        /// Reads the collection name from an "aggregate" or "find" command. Any other command gives
        /// an empty string.
        /// </summary>
        private string FindCollectionName(BsonDocument bson)
        {
            // find the table of the query command
            if (bson.Contains("aggregate"))
            {
                return bson["aggregate"].ToString();
            }
            else if (bson.Contains("find"))
            {
                return bson["find"].ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Derives a field's display name from its path. A sub-table field is its path joined with
        /// underscores. Otherwise the path is added in front, or removed if already there. With
        /// path ["a","b"], the name "c" gives "a_b_c" and the name "a_b_c" gives "c". A field with
        /// no path keeps its name.
        /// </summary>
        private string GetColName(DataColumn<BsonValue> col)
        {
            if (col.IsSubTable)
            {
                return string.Join("_", col.Path);
            }
            else if (col.Path != null && col.Path.Any())
            {
                string path = string.Join("_", col.Path);
                if (!col.Name.StartsWith(path + "_"))
                {
                    return path + "_" + col.Name;
                }
                else
                {
                    return col.Name.Substring((path + "_").Length);
                }
            }

            return col.Name;
        }

        /// <summary>
        /// Table metadata and the MongoDB command are built right away. Only the first converted
        /// command is executed. Rows and columns stay lazy sequences handed to the data reader, and
        /// the FROM table name becomes the result's table name.
        /// </summary>
        private SourceTable ExecuteQueryCommand(SelectStatement statement)
        {
            var tableInfoes = MongoDBTableManager.GetTableInfoes(_connection, statement);
            var cmdConvertor = new MongoDBCommandConverter(tableInfoes, _parameters, _connection.BatchSize);
            var queryCommand = cmdConvertor.SQLToMongoDBCommand(statement).First();
            var dataRowsCollection = ExecuteSelectCore(queryCommand);

            var dataColumns = GetDataColumns(statement, tableInfoes);
            var dataRows = GetDataRows(dataRowsCollection, dataColumns);
            return SourceTable.InitiateFromReader(new MongoDBDataReaderImpl(dataColumns, dataRows), statement.TableOrSubquery.Name, null);
        }

        // we don't like below, but have to use this way to let consumer quick call the API
        // should avoid using {} in this way, actually we need more powerful and robust way for this
        // but it works now
        public SourceTable ExecuteQueryBsonCommand(BsonDocument command)
        {
            // Unlike the SQL path, this materializes every batch into a list before building the
            // result.
            var rows = new List<object[]>();
            var source = new SourceTable(false)
            {
                TableName = string.Empty,
                Rows = rows
            };

            var collectionName = FindCollectionName(command);
            var allRows = ExecuteSelectCore(command).SelectMany(d => d).ToList();
            // Columns come only from the first row's flattened fields, so fields that first appear
            // in later documents are not included. An empty result gives no columns and no rows.
            var firstColumns = allRows.FirstOrDefault()?.Columns ?? Enumerable.Empty<DataColumn<BsonValue>>();
            var allCols = firstColumns.Select((c, i) => new DataColumnModel
            {
                ColumnName = GetColName(c),
                Caption = string.Empty,
                DataType = MongoDBHelper.BsonValueToNetValue(c.Value)?.GetType() ?? typeof(string),
                AllowDBNull = true,

                TableName = collectionName,
                TableAlias = string.Empty,

                Ordinal = i,
            }).ToList();

            foreach (var row in allRows)
            {
                var values = new object[allCols.Count];
                foreach (var col in allCols)
                {
                    // Caption is always empty here, so fields are matched by column name, either
                    // raw or path-joined.
                    var colNameInBson = col.ColumnName.Equals("P_id", StringComparison.OrdinalIgnoreCase) ? "_id" : col.ColumnName;
                    var foundCol =
                        row.Columns.FirstOrDefault(c => c.Name.Equals(colNameInBson, StringComparison.OrdinalIgnoreCase)) ??
                        row.Columns.FirstOrDefault(c => c.Name.Equals(col.Caption, StringComparison.OrdinalIgnoreCase)) ??
                        row.Columns.FirstOrDefault(c => GetColName(c).Equals(colNameInBson, StringComparison.OrdinalIgnoreCase));
                    if (foundCol != null)
                    {
                        var foundColIdx = row.GetOrdinal(foundCol.Name);
                        var bsonV = row[foundColIdx];
                        values[col.Ordinal] = bsonV.IsBsonNull ? DBNull.Value : MongoDBHelper.BsonValueToNetValue(row[foundColIdx], col.DataType);
                    }
                    else
                    {
                        values[col.Ordinal] = DBNull.Value; // we take the default value to be DbNull
                    }
                }

                rows.Add(values);
            }

            // Each output column is labelled with its caption, or its column name when the caption
            // is empty, and paired with its data type.
            source.Columns = allCols.Select(col =>
               new ValueTuple<string, Type>(
                   !string.IsNullOrEmpty(col.Caption)
                    ? col.Caption
                    : col.ColumnName,
                   col.DataType)
               ).ToArray();
            return source;
        }

        /// <summary>
        /// Converts the statement with fresh table metadata and runs only the first resulting
        /// command, outside any session. It returns the reply's "n" field as an int.
        /// </summary>
        private object ExecuteNonQueryCommand(ISQLStatement statement)
        {
            var cmdConvertor = new MongoDBCommandConverter(MongoDBTableManager.GetTableInfoes(_connection, statement), _parameters, _connection.BatchSize);
            JsonCommand<BsonDocument> command = new JsonCommand<BsonDocument>(cmdConvertor.SQLToMongoDBCommand(statement).First().ToJson());
            BsonDocument result = _connection._database.RunCommand<BsonDocument>(command);
            return result["n"].AsInt32;
        }

        /// <summary>
        /// Select results are a SourceTable built over a lazy data reader.
        /// </summary>
        private object ExecuteSelect(SelectStatement statement)
        {
            return ExecuteQueryCommand(statement);
        }

        /// <summary>
        /// Returns the "n" count reported by the server for the converted update command.
        /// </summary>
        private object ExecuteUpdate(UpdateStatement statement)
        {
            return ExecuteNonQueryCommand(statement);
        }

        /// <summary>
        /// Returns the "n" count reported by the server for the converted insert command.
        /// </summary>
        private object ExecuteInsert(InsertStatement statement)
        {
            return ExecuteNonQueryCommand(statement);
        }

        /// <summary>
        /// Returns the "n" count reported by the server for the converted delete command.
        /// </summary>
        private object ExecuteDelete(DeleteStatement statement)
        {
            return ExecuteNonQueryCommand(statement);
        }
    }
}
