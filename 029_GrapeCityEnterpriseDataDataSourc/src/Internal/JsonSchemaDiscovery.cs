/*
 * Infers column schemas for a sequence of JSON tokens and captures each scanned token as a
 * name-to-value row. ProcessJsonNode flattens one token recursively, joining nested property names
 * with underscores and naming array elements through JsonCustomerFormater. It returns one schema
 * per leaf value, carrying the leaf's CLR type and JSON path. GetColumnsSchema runs it over the
 * tokens, merges the per-row schemas by column name, widens nullability and types when rows
 * disagree, and hands back the captured rows through its out parameter.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    internal class JsonSchemaDiscovery
    {
        private readonly IEnumerable<JToken> _tokens;

        public JsonSchemaDiscovery(IEnumerable<JToken> tokens)
        {
            _tokens = tokens;
        }

        /// <summary>
        /// Joins two name parts with the connector, drops an empty part, then removes line breaks.
        /// For example, parent "a\nb" and child "c" give "ab_c".
        /// </summary>
        private string CombineString(string parent, string child, string connector)
        {
            // remove "\n\r"
            return (string.IsNullOrEmpty(parent) ?
                (string.IsNullOrEmpty(child) ? "" : child) :
                (string.IsNullOrEmpty(child) ? parent : parent + connector + child))
                .Replace("\n", "").Replace("\r", "");
        }

        /// <summary>
        /// Returns the schemas for every leaf under node and adds each leaf's value to dataRow
        /// under the same name, so row keys match the returned column names. Dictionary.Add throws
        /// when one token yields the same column name twice.
        /// </summary>
        private IEnumerable<JsonColumnSchema> ProcessJsonNode(JToken node, Dictionary<string, object> dataRow, string parentName = null)
        {
            var ret = new List<JsonColumnSchema>();
            switch (node.Type)
            {
                case JTokenType.Array:
                    // get the name of parent node for array element to process
                    var nodeName = (string.IsNullOrEmpty(parentName) && node.Parent != null)? 
                        (node.Parent as JProperty).Name : 
                        parentName;
                    var arrayToken = node.Children();
                    var size = arrayToken.Count();
                    for (int index = 0; index < size; index++)
                    {
                        string curNodeName = JsonCustomerFormater.FormatNodeName(nodeName, index);
                        var arrayElementToken = arrayToken.ElementAt(index);
                        var schemaList = ProcessJsonNode(arrayElementToken, dataRow, curNodeName).ToList();
                        ret.AddRange(schemaList);
                    }
                    break;
                case JTokenType.Object:
                    var subtoken = node.Children<JProperty>();
                    foreach (var child in subtoken)
                    {
                        var objectList = ProcessJsonNode(child, dataRow, parentName).ToList();
                        ret = ret.Concat(objectList).ToList();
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
                    // A JSON null value gives a nullable column of type object. Later rows can
                    // refine that type, or it is turned into string at the end of discovery.
                    if (value.Type == JTokenType.Null)
                    {
                        var nullCol = new JsonColumnSchema()
                        {
                            ColumnName = name,
                            DataType = typeof(object),
                            JSONPath = value.Path,
                            AllowNull = true
                        };
                        ret.Add(nullCol);
                        dataRow.Add(nullCol.ColumnName, null);
                        break;
                    }
                    switch (value.Type)
                    {
                        case JTokenType.Array:
                        case JTokenType.Object:
                        case JTokenType.Property:
                            var objectList = ProcessJsonNode(property.Value, dataRow, name);
                            ret = ret.Concat(objectList).ToList();
                            break;
                        default:
                            var jvalue = value as JValue;
                            var propCol = new JsonColumnSchema()
                            {
                                ColumnName = name,
                                DataType = JTokenTypeConverter.Convert(jvalue.Type),
                                JSONPath = jvalue.Path,
                                AllowNull = false
                            };

                            // A string that DataTypeHelper recognizes as a date-time is typed
                            // DateTime, while the row keeps the original string value.
                            if (typeof(string) == propCol.DataType && jvalue.Value != null
                                && DataTypeHelper.IsDateTimeFormat(jvalue.Value.ToString()))
                            {
                                propCol.DataType = typeof(System.DateTime);
                            }

                            ret.Add(propCol);                            
                            dataRow.Add(propCol.ColumnName, jvalue.Value);

                            break;
                    }
                    break;
                default:
                    // A bare value, such as a primitive array element, takes its name from
                    // parentName, or else from the nearest ancestor property, falling back to the
                    // empty string. Its column is nullable only when the value itself is JSON
                    // null.
                    var jv = node as JValue;
                    var newName = parentName;
                    if (string.IsNullOrEmpty(newName))
                    {
                        // must be anonymous array, try to get parent token name
                        var parentToken = jv.Parent;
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

                    var jsonCol = new JsonColumnSchema
                    {
                        ColumnName = newName,
                        DataType = JTokenTypeConverter.Convert(jv.Type),
                        JSONPath = jv.Path,
                        AllowNull = (jv.Type == JTokenType.Null)
                    };
                    if (typeof(string) == jsonCol.DataType && jv.Value != null
                        && DataTypeHelper.IsDateTimeFormat(jv.Value.ToString()))
                    {
                        jsonCol.DataType = typeof(System.DateTime);
                    }
                    ret.Add(jsonCol);
                    dataRow.Add(jsonCol.ColumnName, jv.Value);
                    break;
            }
            return ret;
        }

        // checkRecordsNum: 0 means no limitation, or it means check # records only
        public IEnumerable<JsonColumnSchema> GetColumnsSchema(int checkRecordsNum, out IList<IDictionary<string, object>> dataTable)
        {
            // Scans tokens in order. With checkRecordsNum 3, the loop stops right after the third
            // row is added, when rowNum reaches 3; a negative value, like 0, scans every token.
            // dataTable receives one dictionary per scanned token.
            var rowNum = 0;
            List<JsonColumnSchema> columnsList= new List<JsonColumnSchema>();
            
            dataTable = new List<IDictionary<string, object>>();
            foreach (JToken token in _tokens)
            {
                var currentRow = new Dictionary<string, object>();
                var tmpColumns = ProcessJsonNode(token,currentRow);
                // The first row's columns start with their own AllowNull; columns first seen in a later
                // row become nullable, since earlier rows lacked them.
                if (rowNum++ == 0)
                {
                    // The first row's list is taken as is, so its schema objects are the ones that
                    // later rows adjust.
                    columnsList = tmpColumns.ToList();
                }
                else
                {
                    foreach (JsonColumnSchema col in tmpColumns)
                    {
                        // Columns are matched by exact, case-sensitive name.
                        var existingCol = columnsList.FirstOrDefault( c => c.ColumnName == col.ColumnName);
                        if(existingCol == null)
                        {
                            col.AllowNull = true; // every row has different columns, allow null for them
                            columnsList.Add(col);
                        }
                        else
                        { // existing columns adjustment
                            // A column that is nullable in either row stays nullable from then on.
                            if(existingCol.AllowNull != col.AllowNull)
                            {
                                existingCol.AllowNull = true;
                            }
                            if(existingCol.DataType != col.DataType)
                            {
                                // Differing types are passed to DataTypeInfer.Refine, and its
                                // result replaces the stored type.
                                existingCol.DataType = Common.DataType.DataTypeInfer.Refine(existingCol.DataType, col.DataType);
                            }
                        }
                    }
                    // Known columns missing from this row become nullable, which covers fields
                    // that appear only in earlier rows.
                    foreach (JsonColumnSchema known in columnsList)
                    {
                        if (!currentRow.ContainsKey(known.ColumnName))
                        {
                            known.AllowNull = true;
                        }
                    }
                }
                dataTable.Add(currentRow);
                if( 0 < checkRecordsNum && rowNum >= checkRecordsNum )
                {
                    break;
                }
            }

            // Columns still typed object are reported as string, such as those whose values were
            // JSON null in every scanned row.
            foreach (JsonColumnSchema col in columnsList)
            {
                if (col.DataType == typeof(object))
                {
                    col.DataType = typeof(string);
                }
            }

            return columnsList;
        }
    }
}
