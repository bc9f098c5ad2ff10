/*
 * Turns a sequence of JSON tokens into rows of values laid out in a given column order.
 * FillDataRow flattens each token into a name-to-value dictionary, joining nested property names
 * with underscores and naming array elements through JsonCustomerFormater. Extract then looks up
 * each schema's ColumnName in that dictionary to fill an object array per token.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Newtonsoft.Json.Linq;
using System;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    internal class JsonDataExtractor
    {
        /// <summary>
        /// Both sequences are stored as given and enumerated on each Extract call, and each token
        /// in _tokens becomes one row.
        /// </summary>
        private IEnumerable<JToken> _tokens;
        private IEnumerable<JsonColumnSchema> _columnSchemas;
        public JsonDataExtractor(IEnumerable<JsonColumnSchema> colSchemas, IEnumerable<JToken> tokens)
        {
            _columnSchemas = colSchemas;
            _tokens = tokens;
        }

        /// <summary>
        /// Joins two name parts with the connector and drops whichever part is null or empty. For
        /// example, (null, "b") gives "b", ("a", "") gives "a", and two empty parts give the empty
        /// string.
        /// </summary>
        private string CombineString(string parent, string child, string connector)
        {
            if (!string.IsNullOrEmpty(parent))
            {
                if (!string.IsNullOrEmpty(child))
                    return parent + connector + child;
                else
                    return parent;
            }
            else if (!string.IsNullOrEmpty(child))
                return child;

            return "";
        }

        /// <summary>
        /// Recursively flattens one token into currentRow, following object children and property
        /// values down with the accumulated name. For example, {"a":{"b":1}} reaches property a
        /// named "a", then property b named "a_b", and stores a_b = 1. Dictionary.Add throws if two
        /// values in one row end up with the same name.
        /// </summary>
        private void FillDataRow(Dictionary<string, object> currentRow, JToken node, string parentName = null)
        {
            switch (node.Type)
            {
                case JTokenType.Array:
                    // get the name of parent node for array element to process
                    var nodeName = (string.IsNullOrEmpty(parentName) && node.Parent != null) ?
                        (node.Parent as JProperty).Name :
                        parentName;
                    var arrayToken = node.Children();
                    var size = arrayToken.Count();
                    for (int index = 0; index < size; index++)
                    {
                        string curNodeName = JsonCustomerFormater.FormatNodeName(nodeName, index);
                        var arrayElementToken = arrayToken.ElementAt(index);
                        FillDataRow(currentRow, arrayElementToken, curNodeName);
                    }
                    break;
                case JTokenType.Object:
                    var subtoken = node.Children<JProperty>();
                    foreach (var child in subtoken)
                    {
                        FillDataRow(currentRow, child, parentName);
                    }
                    break;
                case JTokenType.Property:
                    // parentName will contain property chain split by "_"
                    // if an array token, use array variable name and element index as property name
                    // such as array_0
                    // if an object token, use the object property chain as name splitted by "_"
                    var property = (node as JProperty);
                    var name = CombineString(parentName, property.Name, "_");
                    var value = property.Value;
                    if (value == null)
                    {
                        currentRow.Add(name, null);
                        break;
                    }
                    switch (value.Type)
                    {
                        case JTokenType.Array:
                        case JTokenType.Object:
                        case JTokenType.Property:
                            FillDataRow(currentRow, value, name);
                            break;
                        default:
                            // A primitive value stores its underlying CLR value, not the JValue
                            // wrapper.
                            currentRow.Add(name, (value as JValue).Value);
                            break;
                    }
                    break;
                default:
                    // Bare values, such as primitive array elements or a top-level primitive, are
                    // stored under parentName. When that is empty, the name of the nearest
                    // ancestor property is used instead, or the empty string if there is none.
                    var jvalue = node as JValue;
                    var newName = parentName;
                    if (string.IsNullOrEmpty(newName))
                    {
                        // must be anonymous array, try to get parent token name
                        var parentToken = jvalue.Parent;
                        while (true)
                        {
                            if (parentToken == null)
                            {
                                newName = string.Empty;
                                break;
                            }
                            var parentProp = parentToken as JProperty;
                            if (parentProp != null)
                            {
                                newName = parentProp.Name;
                                break;
                            }
                            parentToken = parentToken.Parent;
                        }
                    }

                    currentRow.Add(newName, jvalue.Value);
                    break;
            }
        }

        /// <summary>
        /// Skips the first startPos tokens, then adds one dictionary per remaining token. With
        /// startPos 2, tokens 0 and 1 are skipped (0&lt;2, 1&lt;2), and tokens from 2 onward become
        /// rows.
        /// </summary>
        private void FillDataTable(List<IDictionary<string, object>> dataTable, int startPos)
        {
            var rowNum = 0;
            foreach (JToken token in _tokens)
            {
                if (rowNum++ < startPos)
                {
                    continue;
                }
                var currentRow = new Dictionary<string, object>();
                FillDataRow(currentRow,token);
                dataTable.Add(currentRow);
            }
        }

        /// <summary>
        /// Returns one object array per token from startPos onward, with one slot per column
        /// schema, in schema order. A column whose name is missing from a row stays null, and keys
        /// with no matching schema are dropped. For schemas [a, b] and a row {b: 5, c: 6}, the
        /// result is [null, 5].
        /// </summary>
        public IList<object[]> Extract(int startPos = 0)
        {
            var dictTable = new List<IDictionary<string, object>>();
            FillDataTable(dictTable, startPos);
            var results = new List<object[]>();
            var size = _columnSchemas.Count();
            foreach( IDictionary<string, object> dictRow in dictTable)
            { 
                var currentRow = new object[size];
                var idx = 0;
                foreach (var columnSchema in _columnSchemas)
                {
                    if(dictRow.Keys.Contains(columnSchema.ColumnName) )
                    {
                       currentRow[idx] = dictRow[columnSchema.ColumnName];
                    }
                    idx++;
                }
               results.Add(currentRow);
            }
            return results;
        }
    }
}
