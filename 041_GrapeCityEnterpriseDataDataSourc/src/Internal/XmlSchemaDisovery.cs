/*
 * Infers a flat column schema and sample rows from the XML nodes an XPath selected, where each
 * selected node is one record. For each record, ProcessXmlNode recursively turns attributes and
 * leaf elements into columns whose names and relative XPaths are built from their ancestors. It
 * also fills a dictionary of values for that record. GetColumnsSchema then merges the columns
 * across the sampled records by name, refining data types and marking columns that appear late as
 * nullable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    class XmlSchemaDiscovery
    {
        /// <summary>
        /// Iterator over the record nodes. It is cloned before each use, so its own position never
        /// changes.
        /// </summary>
        private XPathNodeIterator _iterator = null;
        
        public XmlSchemaDiscovery(XPathNodeIterator iterator)
        {
            _iterator = iterator;
        }

        /// <summary>
        /// Joins the two parts with the connector and drops any empty side: ("a","b") gives a_b,
        /// ("","b") gives b, and two empty parts give "".
        /// </summary>
        private string CombineString(string parent, string child, string connector)
        {
            if (!string.IsNullOrEmpty(parent))
            {
                if (!string.IsNullOrEmpty(child))
                {
                    return $"{parent}{connector}{child}";
                }
                else
                {
                    return parent;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(child))
                {
                    return child;
                }
                else
                {
                    return "";
                }
            }

        }
        private XmlColumnSchema GenerateXmlColumnSchema(XPathNavigator node, string parentName, string parentPath)
        {
            // if it is an attribute expression
            var nodeType = node.NodeType == XPathNodeType.Attribute ? XmlColumnType.Attribute :
                                (XPathHelper.IsLeafNode(node) ? XmlColumnType.LeafNode : XmlColumnType.Node);
            var name = node.Name;
            var xpathName = nodeType == XmlColumnType.Attribute ? $"@{name}" : (string.IsNullOrEmpty(name) ? "text()" : name);
            xpathName = CombineString(parentPath, xpathName, XPathHelper.XPathConnector);

            // A text node directly under the record has no name of its own, so it takes its parent
            // element's name. When parentName is set, joining it with an empty name leaves
            // parentName unchanged.
            if (string.IsNullOrEmpty(parentName) && string.IsNullOrEmpty(name))
            {
                var parent = node.Clone();
                if (parent.MoveToParent())
                {
                    name = parent.Name;
                }
            }
            else
            {
                name = CombineString(parentName, name, XPathHelper.ColumnNameConnector);
            }
            var col = new XmlColumnSchema
            {
                ColumnName = name,
                XPath = xpathName,
                ColumnType = nodeType,
                DataType = Common.DataType.DataTypeInfer.Infer(node.Value),
                AllowNull = string.IsNullOrEmpty(node.Value)
            }; ;

            return col;
        }

        /// <summary>
        /// Collects the node's attributes first and then all of its children. It recurses into
        /// non-leaf children only after the whole sibling level is done, so shallower columns come
        /// before deeper ones. A formatted name and XPath are passed down as the prefix for the
        /// descendants.
        /// </summary>
        private IEnumerable<XmlColumnSchema> ProcessXmlNode(XPathNavigator node, Dictionary<string, object> dataRow, string parentName = null, string parentPath = null)
        {
            var rst = new List<XmlColumnSchema>();
            if (XPathHelper.IsLeafNode(node))
            {
                var colSchema = GenerateXmlColumnSchema(node, parentName, parentPath);
                var existColumnCount = rst.Count(c => c.ColumnName == colSchema.ColumnName);
                if (existColumnCount > 0)
                {
                    colSchema.ColumnName = XmlCustomerFormater.FormatNodeName(colSchema.ColumnName, existColumnCount);
                    colSchema.XPath = XmlCustomerFormater.FormatXPath(colSchema.XPath, existColumnCount);
                }
                
                rst.Add(colSchema);
                dataRow.Add(colSchema.ColumnName, node.TypedValue);
            }
            else
            {
                XPathHelper.TraverseAttributes(node, 0, (n, i)=> {
                    var c = GenerateXmlColumnSchema(n, parentName, parentPath);
                    rst.Add(c);
                    dataRow.Add(c.ColumnName, node.TypedValue);
                    return false;
                });
                // Children are cloned into a list because TraverseChildren moves the navigator,
                // and the later recursion needs independent positions.
                var children = new List<XPathNavigator>();
                XPathHelper.TraverseChildren(node, 0, (n, i) =>
                {
                    children.Add(n.Clone());
                    return false;
                });
                var processedNames = new List<string>();

                var childNodesHasChildren = new List<(XPathNavigator, string, string)>();
                foreach (var child in children)
                {
                    var col = GenerateXmlColumnSchema(child, parentName, parentPath);
                    var colName = col.ColumnName;
                    var value = child.TypedValue;
                    // Counts earlier siblings with the same base name. The third phone element
                    // passes 2 to the formatter, while the first keeps its plain name.
                    var existColumnCount = processedNames.Count(n => n == colName);
                    if (existColumnCount > 0)
                    {
                        col.ColumnName = XmlCustomerFormater.FormatNodeName(col.ColumnName, existColumnCount);
                        col.XPath = XmlCustomerFormater.FormatXPath(col.XPath, existColumnCount);
                    }
                    
                    rst.Add(col);

                    // Row values are keyed by the unformatted name, so only the first sibling with
                    // a given name stores a value.
                    if (!dataRow.Keys.Contains(colName))
                    {
                        dataRow.Add(colName, value);
                    }

                    processedNames.Add(colName);

                    if (!XPathHelper.IsLeafNode(child))
                    {
                        childNodesHasChildren.Add((child, col.ColumnName, col.XPath));
                    }
                }

                foreach (var child in childNodesHasChildren)
                {
                    var r = ProcessXmlNode(child.Item1, dataRow, child.Item2, child.Item3);
                    rst = rst.Concat(r).ToList();
                }
            }
            return rst;
        }


        /// <summary>
        /// Samples at most checkRecordsNum records, or every record when checkRecordsNum is 0 or
        /// less. With 2, records 0 and 1 are read and MoveNext is not called again. Each sampled
        /// record adds one row to dataTable.
        /// </summary>
        public IEnumerable<XmlColumnSchema> GetColumnsSchema(int checkRecordsNum, out IList<IDictionary<string, object>> dataTable)
        {
            var clone = _iterator.Clone();
            var columnSchemaSet = new List<XmlColumnSchema>();
            dataTable = new List<IDictionary<string, object>>();
            int index = 0;
            while ((checkRecordsNum > 0 && index < checkRecordsNum || checkRecordsNum <= 0) && clone.MoveNext())
            {
                var dataRow = new Dictionary<string, object>();
                // Non-leaf element columns serve only as prefixes for their descendants, so they
                // are removed here.
                var tmpColumnSchemaSet = ProcessXmlNode(clone.Current, dataRow).Where(c => c.ColumnType != XmlColumnType.Node).ToList();// first result is argument node, ignored
                if (index++ == 0)
                {
                    // The first record fixes the starting column set and its order.
                    columnSchemaSet = tmpColumnSchemaSet.ToList();
                }
                else
                {
                    foreach (var col in tmpColumnSchemaSet)
                    {
                        if (columnSchemaSet.FirstOrDefault(c=>c.ColumnName == col.ColumnName) is XmlColumnSchema xsc)
                        {
                            var type1 = col.DataType;
                            var type2 = xsc.DataType;
                            // A column seen again keeps the type produced by combining the earlier
                            // inference with this record's inference.
                            xsc.DataType = Common.DataType.DataTypeInfer.Refine(type1, type2);
                        }
                        else
                        {
                            // A column missing from at least one earlier record must be allowed to
                            // be null, whatever its value here.
                            col.AllowNull = true;
                            columnSchemaSet.Add(col);
                        }
                    }
                }

                dataTable.Add(dataRow);
            }

            return columnSchemaSet;
        }

    }

    /// <summary>
    /// Node marks a non-leaf element, and those are never returned as columns. LeafNode and
    /// Attribute columns carry values.
    /// </summary>
    public enum XmlColumnType {
        Attribute, Node, LeafNode
    }
}
