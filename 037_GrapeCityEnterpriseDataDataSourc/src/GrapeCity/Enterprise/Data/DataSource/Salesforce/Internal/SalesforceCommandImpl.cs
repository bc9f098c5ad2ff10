/*
 * Runs SQL SELECT statements against Salesforce by converting them to SOQL, sending the SOQL
 * through the SOAP query call and turning the XML reply into a DataTable, then a SourceTable. The
 * Support* overrides tell the base command which parts of a statement this source can take;
 * SupportJoin answers by attempting the same conversion. ExecutePrimitiveSql calls QueryRecords,
 * which gets flat rows from ExtractResultData, ExtractRowNonSubQueryNode and FlattenData. Each row
 * is a list of name/value pairs keyed by dotted paths. QueryRecords then matches those pairs to
 * columns and renames the columns to their final names. Non-query execution and ExecuteScalar
 * throw NotSupport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal
{
    public class SalesforceCommandImpl : GCCommandBase<SalesforceCommandImpl>
    {
        internal const string CommandPrefix = "/services/data/v39.0/";
        private const string QueryEndpoint = "query/?q=";
        private const string QueryAllEndpoint = "queryAll/?q=";
        private const string SearchEndpoint = "search/?q=";

        private readonly string _dataSource;

        private readonly System.Net.Http.HttpClient _client;

        public SalesforceCommandImpl():base()
        {
        }

        /// <summary>
        /// The connection's DataSource and HttpClient are copied here; the connection creates its
        /// commands through this constructor with empty text.
        /// </summary>
        public SalesforceCommandImpl(SalesforceConnectionImpl connection, string command)
        {
            DbConnection = connection;
            CommandText = command;
            _dataSource = connection.DataSource;
            _client = connection.Client;
            CommandTimeout = 3600;
            CommandType = CommandType.Text;
        }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get;
            set;
        }

        protected override DbConnection DbConnection { get; set; }

        public override void Cancel()
        {
        }

        public override object ExecuteScalar()
        {
            throw new GcException(GcErrorCode.NotSupport);
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new GCDbParameter();
        }

        /// <summary>
        ///     <para>For select statement, it can not be performed.</para>
        /// </summary>
        /// <returns></returns>
        /// <exception cref="GcException"></exception>
        protected override int ExecuteNonQueryCore()
        {
            throw new GcException(GcErrorCode.NotSupport);
        }
        
        /// <summary>
        /// Plain columns pass. An expression column passes only when it has exactly one
        /// sub-expression and that is an aggregation function, with the name matched
        /// case-insensitively, so count(Id) and COUNT(Id) both pass.
        /// </summary>
        protected override bool SupportColumnExpression(ColumnExpression column)
        {
            if (!column.IsExpression)
            {
                return true;
            }
            if (column.SubExpressions.Count > 1)
            {
                return false;
            }
            var fc = column.SubExpressions[0] as FunctionExpression;
            if (fc != null && SqlConstants.AggregationFunctions.Contains(fc.FunctionName, StringComparer.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Grouping passes only on plain columns (or no column list) and only without a HAVING
        /// clause; any expression column rejects it.
        /// </summary>
        protected override bool SupportGroupBy(GroupbyClause groupby)
        {
            if (groupby.Columns == null || groupby.Columns.All(s => !s.IsExpression))
            {
                return groupby.Having == null;
            }
            return false;
        }

        /// <summary>
        /// Subqueries in FROM or in any joined table, and compound statements, are rejected before
        /// conversion. The trial conversion runs without parameters, and only a
        /// GCSalesforceJoinConversionException counts as unsupported; any other exception
        /// propagates to the caller.
        /// </summary>
        protected override bool SupportJoin(SelectStatement joinStatement)
        {
            if (!IsSimpleStatement(joinStatement))
            {
                return false;
            }
            foreach (var table in joinStatement.JoinTables)
            {
                if (table.Table.SubQueryStatement != null)
                {
                    return false;
                }
            }
            try
            {
                CommandConvert.SQLToSOQL(joinStatement, Connection as SalesforceConnectionImpl, null);
                return true;
            }
            catch (GCSalesforceJoinConversionException)
            {
                return false;
            }
        }

        private bool IsSimpleStatement(SelectStatement statement)
        {
            if (statement.TableOrSubquery.SubQueryStatement!= null)
            {
                return false;
            }

            // A null CompoundStatements list counts as having none.
            if ((statement.CompoundStatements?.Count ?? 0) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Function calls are rejected outright; unary and non-binary operations are accepted. LIKE
        /// and NOT LIKE pass only when the right operand is a string literal, so Name LIKE 'A%'
        /// passes but Name LIKE OtherCol fails. Other binary operators recurse into both operands.
        /// Expressions that are not operations go to the base check.
        /// </summary>
        protected override bool SupportWhere(IExpression where)
        {
            if (where is FunctionExpression)
            {
                return false;
            }

            var opExp = where as OperationExpression;
            if (opExp != null)
            {
                switch (opExp.OperationType)
                {
                    case OperationType.Unary:
                        return true;
                    case OperationType.Binary:
                        if (opExp.Operator == "LIKE" || opExp.Operator == "NOT LIKE")
                        {
                            var v = opExp.SubExpressions[1] as LiteralValueExpression;
                            if (v != null && v.ValueType == LiteralValueType.String)
                            {
                                return true;
                            }
                            return false;
                        }

                        return opExp.SubExpressions.All(s => SupportWhere(s));
                    default:
                        return true;
                }
            }
            return base.SupportWhere(where);
        }

        private DataTable QueryRecords(string endpoint, ISQLStatement primitiveStatement)
        {
            var conn = Connection as SalesforceConnectionImpl;
            // Item1 of the conversion result is the SOQL text. Item2 lists the select columns in
            // order as (identifier, optional name, aggregate flag).
            var queryResult = CommandConvert.SQLToSOQL(primitiveStatement, conn, _parameters?.OfType<DbParameter>());

            Logger?.Debug($"Salesforce command generated: {queryResult.Item1}");
            var xmlStr = SalesforceSoapVisitor.Query(queryResult.Item1, conn.ServerAccessInfo);

            var doc = new XmlDocument();
            doc.LoadXml(xmlStr);

            // A missing step in the path yields null; because ExtractResultData is lazy, its
            // BadQueryResult exception is thrown when the records are first enumerated below.
            var resultNode = SelectNode(doc.DocumentElement, new[] { "soapenv:Body", "queryResponse", "result"});
            var queryRecords = ExtractResultData(resultNode);

            var dataRes = new DataTable();
            // Columns are named after the identifiers so that returned field keys such as
            // Account.Name land in them directly. Columns added by name only are string typed.
            foreach (var cName in queryResult.Item2.Select(s => s.Item1))
            {
                dataRes.Columns.Add(cName);
            }

            // Aggregate results arrive as exprN fields, where N indexes the flagged columns in
            // select order; expr1 goes to the second flagged column.
            var aggregationCol = queryResult.Item2.Where(s => s.Item3).ToArray();
            foreach (var record in queryRecords)
            {
                var row = dataRes.NewRow();
                foreach (var node in record)
                {
                    // A field that matches no column and is not exprN is dropped.
                    if (dataRes.Columns.Contains(node.Item1))
                    {
                        row[node.Item1] = node.Item2;
                    }
                    else
                    {
                        int index;
                        if (TryParseAggregateResult(node.Item1, out index))
                        {
                            row[aggregationCol[index].Item1] = node.Item2;
                        }
                    }
                }
                dataRes.Rows.Add(row);
            }

            // do not use column name returned by soql query
            // since when multiple sobject contains same column name, soql will prefix with object name to distinguish, like Account.Name
            // we do not expect column name like this, we prefer original select column name
            var cols = new List<Tuple<DataColumn, string>>();
            // Every column is first renamed to a GUID. This way, the final names set in the next
            // loop cannot clash with the identifier names still in place. An identifier
            // Account.Name with no given name is expected as Name.
            for (int i = 0; i < queryResult.Item2.Count; i++)
            {
                var col = queryResult.Item2[i];
                var columnIndetifier = col.Item1;
                var columnName = col.Item2;
                var dataColumn = dataRes.Columns[columnIndetifier];
                var expectedColumnName = string.IsNullOrEmpty(columnName) ? columnIndetifier.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries).Last() : columnName;
                dataColumn.ColumnName = Guid.NewGuid().ToString();
                cols.Add(Tuple.Create(dataColumn, expectedColumnName));
            }

            // SetOrdinal puts columns in select order. Only names already assigned in earlier
            // passes can clash: if two columns both expect Name, the first keeps it and the second
            // gets a GUID.
            for (int i = 0; i < cols.Count; i++)
            {
                cols[i].Item1.SetOrdinal(i);
                var expectedColumnName = cols[i].Item2;
                if (dataRes.Columns.Contains(expectedColumnName))
                {
                    // if column already exits, it means dulipcate column
                    expectedColumnName = Guid.NewGuid().ToString();
                }
                cols[i].Item1.ColumnName = expectedColumnName;
            }

            return dataRes;
        }

        /// <summary>
        /// "expr0" gives index 0 and true; "exprX" gives false; a name without the prefix leaves
        /// index at -1.
        /// </summary>
        private bool TryParseAggregateResult(string str, out int index)
        {
            index = -1;
            const string prefix = "expr";
            if (str.StartsWith(prefix))
            {
                return int.TryParse(str.Substring(prefix.Length), out index);
            }
            return false;
        }
        
        /// <summary>
        /// A child with no xsi:type that holds records elements is a child-relationship subquery
        /// result; typed children such as lookups are handled by the recursion in
        /// ExtractRowNonSubQueryNode.
        /// </summary>
        private static bool IsSubQueryNode(XmlNode node)
        {
            var childNodes = node.ChildNodes.OfType<XmlNode>().Where(s => s.Name == "records");
            if (node.Attributes["xsi:type"] == null && childNodes.Any())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each records element yields one or more rows: its own fields crossed with the records of
        /// each subquery. For example, an account with two contacts gives two rows, each holding
        /// the account fields plus the contact fields prefixed with the relationship name and a
        /// dot. The first three characters are dropped from the element name, so sf:Contacts
        /// becomes Contacts. A subquery with no records leaves the parent row once, without child
        /// fields.
        /// </summary>
        private IEnumerable<IEnumerable<Tuple<string, string>>> ExtractResultData(XmlNode node)
        {
            if (node != null)
            {
                var recordNodes = node.ChildNodes.OfType<XmlNode>().Where(v => v.Name == "records");
                foreach (var recNode in recordNodes)
                {
                    var allNodes = recNode.ChildNodes.OfType<XmlNode>();
                    var subQueryNodes = allNodes.Where(s => IsSubQueryNode(s));
                    var nonSubQueryNodes = allNodes.Except(subQueryNodes);
                    var qryR = ExtractRowNonSubQueryNode(nonSubQueryNodes, recNode.Attributes?["xsi:type"]?.Value, null);
                    var subqueryR =
                        subQueryNodes.Select(s => s.ChildNodes.OfType<XmlNode>().Where(v => v.Name == "records").Select(v => ExtractRowNonSubQueryNode(v.ChildNodes.OfType<XmlNode>(), v.Attributes?["xsi:type"]?.Value, s.Name.Remove(0, 3) + ".")));

                    var data = new List<IEnumerable<Tuple<string, string>>> { qryR }.AsEnumerable();
                    foreach (var d2 in subqueryR)
                    {
                        data = FlattenData(data, d2);
                    }
                    foreach (var row in data)
                    {
                        yield return row;
                    }
                }
            }
            else
            {
                throw new GcException(GcErrorCode.BadQueryResult);
            }
        }

        /// <summary>
        /// Builds the cross product, joining each left row with each right row. For example, 1 left
        /// row and 3 right rows give 3 rows. If either side is empty, the other side is returned
        /// unchanged.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> FlattenData<T>(IEnumerable<IEnumerable<T>> left, IEnumerable<IEnumerable<T>> right)
        {
            if (!right.Any())
            {
                foreach (var item in left)
                {
                    yield return item;
                }
            }
            else if (!left.Any())
            {
                foreach (var item in right)
                {
                    yield return item;
                }
            }
            else
            {
                foreach (var item in left)
                {
                    foreach (var item2 in right)
                    {
                        yield return item.Concat(item2);
                    }
                }
            }
        }

        /// <summary>
        /// Each element name loses its first three characters, and the prefix is put in front, e.g.
        /// sf:Name under prefix Account. becomes Account.Name. A typed child is a nested object and
        /// is flattened recursively with its own name added to the prefix. Inside an
        /// AggregateResult, typed children are read as plain values instead. An empty Id marked
        /// xsi:nil="true" is skipped.
        /// </summary>
        private IEnumerable<Tuple<string, string>> ExtractRowNonSubQueryNode(IEnumerable<XmlNode> nodes, string parentType, string prefix = null)
        {
            foreach (var node in nodes)
            {
                var nodeName = node.Name.Remove(0, 3);
                var nodeKeyName = prefix + nodeName;
                var type = node.Attributes?["xsi:type"]?.Value;
                if (type != null && parentType != "sf:AggregateResult")
                {
                    var subNodesOfLookupType = ExtractRowNonSubQueryNode(node.ChildNodes.OfType<XmlNode>(), type, nodeKeyName + ".");
                    foreach (var subNode in subNodesOfLookupType)
                    {
                        yield return subNode;
                    }
                }
                else
                {
                    var value = node.InnerText;
                    if (nodeName == "Id" && string.IsNullOrEmpty(value))
                    {
                        if (node.Attributes?["xsi:nil"]?.Value == "true")
                        {
                            // for id = null object, skip this 
                            continue;
                        }
                    }
                    yield return Tuple.Create(nodeKeyName, value);
                }
            }
        }

        /// <summary>
        /// Names must match exactly, including the namespace prefix. The walk stops at the first
        /// missing step and returns null.
        /// </summary>
        private XmlNode SelectNode(XmlNode xmlNode, IEnumerable<string> nodeNames)
        {
            var curNode = xmlNode;
            foreach (var nodeName in nodeNames)
            {
                curNode = curNode.OfType<XmlNode>().FirstOrDefault(s => s.Name == nodeName);
                if (curNode == null)
                {
                    return curNode;
                }
            }

            return curNode;
        }

        /// <summary>
        /// A column's Caption is used when set, otherwise its ColumnName, paired with its data
        /// type. Row values come out as the DataRow item arrays.
        /// </summary>
        protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
        {
            var dataRes = QueryRecords(QueryEndpoint, select);
            return new SourceTable(false)
            {
                TableName = dataRes.TableName,
                Columns = dataRes.Columns.Cast<DataColumn>().Select(c => (string.IsNullOrEmpty(c.Caption) ? c.ColumnName : c.Caption, c.DataType)).ToList(),
                Rows = dataRes.Rows.Cast<DataRow>().Select(r => r.ItemArray).ToList()
            };
        }
     
    }
}
