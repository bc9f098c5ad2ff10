/*
 * Turns OData JSON responses into rows and columns for a select statement. Extract first builds a
 * DataTable schema from the OdataResult tree (the root plus every nested SubResult) and records
 * which row positions each "TableIdentifier.ColumnName" key fills. It then parses each response
 * page and flattens every entity into one or more rows by expanding master, detail and
 * complex-type properties. Values are written into object arrays in schema order. Pages are
 * followed through @odata.nextLink with the caller's fetch function until no link remains or the
 * row limit is reached.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core;

namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    internal class ODataDataExtractor
    {
        ODataSchemaSet _schemaSet;
        /// <summary>
        /// When false, a complex-type object is kept as one compact JSON string value instead of
        /// being split into prefixed field columns.
        /// </summary>
        bool _expandComplexType;
        public ODataDataExtractor(ODataSchemaSet schemaSet, bool expandComplexType)
        {
            _schemaSet = schemaSet;
            _expandComplexType = expandComplexType;
        }

        ODataTable GetTableDefinition(string tableName)
        {
            return _schemaSet.Tables.FirstOrDefault(s => string.Equals(s.EntitySetName, tableName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns the column collection of a table that holds no rows, together with the rows
        /// gathered separately; getOdataResultString is called once per nextLink to fetch the
        /// following page.
        /// </summary>
        public (IEnumerable<object[]> rows, DataColumnCollection columns) Extract(SelectStatement statement, OdataResult odataResult, string responseStr, bool calcDistinctInMemory, Func<string, string> getOdataResultString)
        {
            //解析每一列组成表结构
            var retTable = BuildDatatableFromOdataResult(odataResult, out var columnIdentifierMappingDict);

            // With in-memory distinct, a HashSet with an element-wise array comparer drops
            // duplicate rows as they arrive, so Count and the limit check see only distinct rows.
            var returnRows = calcDistinctInMemory ?
              new RowsWrapper(new HashSet<object[]>(new ArrayComparer<object>()), null) :
              new RowsWrapper(null, new List<object[]>());

            AppendDataTable(statement, odataResult, columnIdentifierMappingDict, responseStr, retTable.Columns, calcDistinctInMemory, returnRows, out var linkNext);
            while (!string.IsNullOrEmpty(linkNext))
            {
                string res2 = getOdataResultString(linkNext);
                AppendDataTable(statement, odataResult, columnIdentifierMappingDict, res2, retTable.Columns, calcDistinctInMemory, returnRows, out linkNext);
            }

            var retRows = returnRows.Instance;
            // The offset is applied here only for in-memory distinct, because duplicates must be
            // gone before rows are skipped; e.g. Limit 10 and Offset 5 collect up to 15 distinct
            // rows, then drop the first 5.
            if (calcDistinctInMemory && statement.Offset > 0)
                retRows = retRows.Skip(statement.Offset.Value);

            return (retRows, retTable.Columns);
        }

        void AppendDataTable(SelectStatement statement, OdataResult odataResult, Dictionary<string, List<int>> columnIdentifierMappingDict, string str, DataColumnCollection columns, bool calcDistinctInMemory, RowsWrapper rows, out string nextLink)
        {
            var responseObj = GetJObject(str);
            // A missing nextLink property yields null, which ends the paging loop in Extract.
            nextLink = responseObj.Property("@odata.nextLink")?.Value?.ToObject<string>();

            foreach (var list in GetValuesArray(responseObj, odataResult))
            {
                // Stops once Limit rows are held, or Limit plus Offset rows when the offset is
                // applied later in memory.
                if(statement.Limit.HasValue && rows.Count >= statement.Limit.Value + (calcDistinctInMemory && statement.Offset.HasValue ? statement.Offset.Value : 0))
                {
                    // Clearing the link keeps Extract from requesting further pages.
                    nextLink = null;
                    break;
                }

                // Positions that no value reaches stay null rather than DBNull, e.g. columns of a
                // detail table whose array was empty.
                var datarow = new object[columns.Count];

                foreach (var item in list)
                {
                    // Keys with no selected column, such as unselected properties, are ignored.
                    columnIdentifierMappingDict.TryGetValue(item.Item1, out List<int> colIndice);
                    if (colIndice is null)
                        continue;
                    // One value can fill several positions when the same source column is selected
                    // more than once under different aliases.
                    foreach (var colIndex in colIndice)
                    {
                        object val = null;
                        switch (item.Item2.Type)
                        {
                            case JTokenType.Array:
                                // A non-empty array without a detail relation becomes a compact
                                // JSON string, and an empty one becomes DBNull.
                                if ((item.Item2 as JArray).Count != 0)
                                {
                                    //处理collection 数组
                                    val = item.Item2.ToString(Formatting.None);
                                }
                                else
                                {
                                    val = DBNull.Value;
                                }
                                break;
                            case JTokenType.Null:
                                val = DBNull.Value;
                                break;
                            default:
                                if (item.Item2.Type == JTokenType.Object && !_expandComplexType)
                                    //复杂类型选项为false时，复杂类保留原始json格式，从返回值中直接获取
                                    val = item.Item2.ToString(Formatting.None);
                                else
                                    val = item.Item2.ToObject(columns[colIndex].DataType);
                                break;
                        }
                        datarow[colIndex] = val;
                    }
                }

                rows.Add(datarow);

            }
        }

        /// <summary>
        /// Column positions come from each column item's Index, and those values are used directly
        /// as indices into each row array, so they must lie between 0 and the column count minus 1.
        /// </summary>
        public DataTable BuildDatatableFromOdataResult(OdataResult odataResult, out Dictionary<string, List<int>> columnIdentifierMappingDict)
        {
            var retTable = new DataTable();
            var allItems = GetAllGroupedItems(odataResult);
            List<(int, DataColumn)> dataCols = new List<(int, DataColumn)>();

            columnIdentifierMappingDict = new Dictionary<string, List<int>>(StringComparer.InvariantCultureIgnoreCase);

            foreach (var gi in allItems)
            {
                var table = GetTableDefinition(gi.TableName);
                foreach (var colitem in gi.ColumnItems)
                {
                    var colName = colitem.ColumnExpression.ColumnName;
                    var aliasName = colitem.ColumnExpression.Alias;

                    var colIdentifier = $"{gi.TableIdentifier}.{colName}";

                    // complexTypeFiled is set when colName names a field inside a complex type; an
                    // unmatched column throws ODataTargetColumnNotFound.
                    var colSrcSchema = ODataHelper.TryToMatchOdataColumnSchema(table.Columns, colName, _expandComplexType, out string complexTypeFiled);                    
                    if (colSrcSchema is null)
                    {
                        throw new GcException(GcErrorCode.ODataTargetColumnNotFound)
                            .AddInfo("TargetColumnName", colName);
                    }                    
                    // Expanded complex fields take the field's own type, and all other columns
                    // take the property's type.
                    var colType = complexTypeFiled != null && _expandComplexType ?
                        colSrcSchema.ComplexType.Fields[complexTypeFiled] :
                        (colSrcSchema.DataType);
                    dataCols.Add((colitem.Index, new DataColumn(!string.IsNullOrEmpty(aliasName) ? aliasName : colName, colType ?? typeof(string))));

                    // The dictionary ignores case, so "Orders.ID" and "orders.id" share one list
                    // of positions.
                    if (!columnIdentifierMappingDict.TryGetValue(colIdentifier, out var mappingItem))
                    {
                        mappingItem = new List<int>();
                        columnIdentifierMappingDict.Add(colIdentifier, mappingItem);
                    }
                    mappingItem.Add(colitem.Index);
                }
            }

            // Columns are added in Index order. A duplicate name is moved to Caption and replaced
            // by a new GUID until it is unique, so two columns named "Name" can coexist.
            foreach (var item in dataCols.OrderBy(s => s.Item1))
            {
                while (retTable.Columns.Contains(item.Item2.ColumnName))
                {
                    item.Item2.Caption = item.Item2.ColumnName;
                    item.Item2.ColumnName = Guid.NewGuid().ToString();
                }
                retTable.Columns.Add(item.Item2);
            }

            return retTable;
        }

        /// <summary>
        /// Depth-first: the root's columns come first, then each sub-result with its own
        /// descendants.
        /// </summary>
        IEnumerable<GroupedItem> GetAllGroupedItems(OdataResult odataResult)
        {
            IEnumerable<GroupedItem> retItems = new List<GroupedItem> { odataResult.Columns };
            if (odataResult.SubResult != null && odataResult.SubResult.Any())
            {
                foreach (var subitem in odataResult.SubResult)
                {
                    retItems = retItems.Concat(GetAllGroupedItems(subitem));
                }
            }
            return retItems;
        }

        JObject GetJObject(string str)
        {
            // Comments in the response are ignored, and line info is not kept.
            JsonLoadSettings jsonLoadSettings = new JsonLoadSettings()
            {
                CommentHandling = CommentHandling.Ignore,
                LineInfoHandling = LineInfoHandling.Ignore
            };

            return JObject.Parse(str, jsonLoadSettings);
        }

        IEnumerable<IEnumerable<Tuple<string, JToken>>> GetValuesArray(JObject obj, OdataResult odataResult)
        {
            // Each entity in the "value" array can expand into several rows, and SelectMany joins
            // them into one sequence.
            return ((obj.Property("value").Value as JArray).Select(s => ExpandRowValues(s as JObject, odataResult)))
                .SelectMany(s => s);
        }

        /// <summary>
        /// Starts from one empty row and, for each property, either appends a key and value to
        /// every row or combines the rows with those expanded from a related entity.
        /// </summary>
        IEnumerable<IEnumerable<Tuple<string, JToken>>> ExpandRowValues(JObject jObject, OdataResult odataResult)
        {
            IEnumerable<IEnumerable<Tuple<string, JToken>>> resRows = new List<List<Tuple<string, JToken>>>() { new List<Tuple<string, JToken>>() };

            //遍历json值
            foreach (var item in jObject.Properties())
            {
                var jToken = item.Value;

                // The relation name is compared with the property name case-sensitively.
                var subResult = odataResult?.SubResult?.FirstOrDefault(s => s.RelationName == item.Name);
                if (jToken is JArray arr && subResult != null)
                {
                    if (subResult?.RelationType == RelationType.Detail)
                    {
                        //如果是detail，则分行展开
                        var flattenRow = arr.OfType<JObject>().Select(s => ExpandRowValues(s, subResult)).SelectMany(s => s);
                        // Each detail element yields its own rows, so two current rows and three
                        // detail entities give six rows.
                        resRows = FlattenData(resRows, flattenRow);
                        continue;
                    }
                }

                if (jToken is JObject jobj)
                {
                    var flattenRow = ExpandRowValues(jobj, subResult);
                    // Master fields are keyed by the master result's own TableIdentifier, so they
                    // fill that table's columns.
                    if (subResult?.RelationType == RelationType.Master)
                    {
                        // 如果是Master，外键的值保留主表的值，字段值为主表字段名，不做复合处理。
                        resRows = FlattenData(resRows, flattenRow);
                        continue;
                    }
                    else if (_expandComplexType)
                    {
                        string prefix;

                        if (odataResult == null)
                            prefix = item.Name;
                        else
                            prefix = odataResult.TableIdentifier + "." + item.Name;

                        // Only the first expanded row is used, and inner keys gain the prefix;
                        // e.g. property Address on table T with field City gives "T.Address_City".
                        var newRow = new List<IEnumerable<Tuple<string, JToken>>>() { flattenRow.First().Select(s => Tuple.Create($"{prefix}_{s.Item1}", s.Item2)) };
                        resRows = FlattenData(resRows, newRow);
                    }
                    else
                    {
                        //复杂类型单独选项，为false时，保留复杂类型原始json格式，从返回值中直接获取
                        var columnIdentifier = odataResult == null ? item.Name : odataResult.TableIdentifier + "." + item.Name;
                        resRows = resRows.Select(s => s.ConcatItem(Tuple.Create(columnIdentifier, item.Value)));
                    }
                }
                else
                {
                    //如果是一列的话，就在一行上直接新增一列
                    var columnIdentifier = odataResult == null ? item.Name : odataResult.TableIdentifier + "." + item.Name;
                    resRows = resRows.Select(s => s.ConcatItem(Tuple.Create(columnIdentifier, item.Value)));
                }
            }

            return resRows;
        }

        /// <summary>
        /// Cross product of two row sets, each output row joining one left row and one right row.
        /// If either side is empty the other is returned unchanged, so a master row with no details
        /// is kept.
        /// </summary>
        static IEnumerable<IEnumerable<T>> FlattenData<T>(IEnumerable<IEnumerable<T>> left, IEnumerable<IEnumerable<T>> right)
        {
            if (!right.Any())
                foreach (var item in left)
                    yield return item;
            else if (!left.Any())
                foreach (var item in right)
                    yield return item;
            else
            {
                foreach (var item in left)
                    foreach (var r in right)
                        yield return item.Concat(r);
            }
        }

        /// <summary>
        /// 内存过滤时和直接返回时分别使用HashSet和List
        /// </summary>
        class RowsWrapper
        {
            /// <summary>
            /// Only one of these is set: Extract passes null for the other.
            /// </summary>
            private readonly HashSet<object[]> _hashSet;
            private readonly List<object[]> _list;

            public RowsWrapper(HashSet<object[]> hashSet, List<object[]> list)
            {
                _hashSet = hashSet;
                _list = list;
            }
            public IEnumerable<object[]> Instance => _hashSet ?? (IEnumerable<object[]>)_list;

            public int Count => _hashSet == null ? _list.Count : _hashSet.Count;

            public void Add(object[] val)
            {
                if (_hashSet != null)
                    _hashSet.Add(val);
                else
                    _list.Add(val);
            }
        }
    }
}
