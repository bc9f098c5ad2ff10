/*
 * Turns each node the XPath iterator selects into one row of values, ordered by the given column
 * schemas. FillDataTable walks a clone of the iterator, skipping a start count, and FillDataRow
 * flattens each node into a name-to-value dictionary. Attributes and leaf children are added under
 * names built from the parent path, and repeated names get numeric suffixes. Non-leaf children are
 * recursed into after all their siblings. Extract then lines those dictionaries up with the schema
 * column names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    internal class XmlDataExtractor
    {
        private XPathNodeIterator _iterator;
        private IEnumerable<ColumnSchema> _columnSchemas;

        public XmlDataExtractor(IEnumerable<ColumnSchema> colSchemas, XPathNodeIterator iterator)
        {
            _columnSchemas = colSchemas;
            _iterator = iterator;
        }

        /// <summary>
        /// startPos counts nodes to skip, not rows, and a column missing from a record yields null
        /// in that position.
        /// </summary>
        public List<IList<object>> Extract(int startPos = 0)
        {
            var sqRecords = new List<IDictionary<string, object>>();
            FillDataTable(sqRecords, startPos);
            var tbl = new List<IList<object>>();
            foreach (IDictionary<string, object> rec in sqRecords)
            {
                var row = new List<object>();
                foreach (ColumnSchema col in _columnSchemas)
                {
                    if (rec.Keys.Contains(col.ColumnName))
                    {
                        row.Add(rec[col.ColumnName]);
                    }
                    else
                    {
                        row.Add(null);;
                    }
                }

                tbl.Add(row);
            }

            return tbl;
        }

        /// <summary>
        /// Joins the two parts only when both are non-empty. ("a", "b", "_") gives "a_b", ("a",
        /// null, "_") gives "a", and two empty parts give an empty string.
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
            else
            {
                if (!string.IsNullOrEmpty(child))
                    return child;
                else
                    return "";
            }
        }

        private string GenerateNodeName(XPathNavigator node, string parentName)
        {
            string nodeName = node.Name;

            // A nameless node at the top level, such as a text node, takes its parent element's
            // name. If it has no parent, the empty name stays.
            if (string.IsNullOrEmpty(parentName) && string.IsNullOrEmpty(nodeName))
            {
                XPathNavigator parent = node.Clone();
                if (parent.MoveToParent())
                    nodeName = parent.Name;
            }
            else
            {
                nodeName = CombineString(parentName, nodeName, XPathHelper.ColumnNameConnector);
            }

            return nodeName;
        }

        private void FillDataRow(Dictionary<string, object> row, XPathNavigator node, string parentName = null)
        {
            if (XPathHelper.IsLeafNode(node)) // ele without attribute, only has inner text
            {
                string nodeName = this.GenerateNodeName(node, parentName);

                // The dictionary holds at most one such key, so an existing name gets suffix 1: a
                // repeated "price" becomes "price_1".
                int exist = row.Count(r => r.Key == nodeName);
                if (exist > 0)
                {
                    nodeName = XmlCustomerFormater.FormatNodeName(nodeName, exist);
                }

                row.Add(nodeName, node.TypedValue);
                return;
            }

            // when get attributes, row is contained by parent, do not need to union row, so don't worry about the pass parent param. 
            // ele with or without attribute, has inner text or has child nodes
            XPathHelper.TraverseAttributes(node, 0, (XPathNavigator n, int i) =>
            {
                string nodeName = this.GenerateNodeName(n, parentName);
                // Attribute names get no duplicate suffix, so Dictionary.Add throws
                // ArgumentException if the name is already in the row.
                row.Add(nodeName, n.TypedValue);
                return false;
            });

            List<string> lstNames = new List<string>();
            List<KeyValuePair<XPathNavigator, string>> lstNodes = new List<KeyValuePair<XPathNavigator, string>>();
            XPathHelper.TraverseChildren(node, 0, (XPathNavigator n, int i) =>
            {
                string nodeName = this.GenerateNodeName(n, parentName);

                // Siblings with the same generated name are numbered by their earlier occurrences:
                // three "item" children become "item", "item_1" and "item_2".
                int exist = lstNames.Count(name => name == nodeName);
                lstNames.Add(nodeName);
                if (exist > 0)
                {
                    nodeName = XmlCustomerFormater.FormatNodeName(nodeName, exist);
                }

                if (XPathHelper.IsLeafNode(n)) // ele without attribute, only has inner text
                {
                    // A leaf name can still clash with a key added from another branch, so it is
                    // suffixed once more by that count.
                    int taken = row.Count(r => r.Key == nodeName);
                    if (taken > 0)
                    {
                        nodeName = XmlCustomerFormater.FormatNodeName(nodeName, taken);
                    }

                    row.Add(nodeName, n.TypedValue);
                }
                else
                {
                    // A clone keeps this child's position for the recursion below. Non-leaf
                    // children are filled only after all siblings, and their numbered name becomes
                    // the prefix for their descendants.
                    lstNodes.Add(new KeyValuePair<XPathNavigator, string>(n.Clone(), nodeName));
                }

                return false;
            });

            foreach (var pair in lstNodes)
            {
                FillDataRow(row, pair.Key, pair.Value);
            }
        }

        private void FillDataTable(List<IDictionary<string, object>> dataTable, int startPos)
        {
            int j = 0;
            // Cloning leaves the shared iterator's position untouched, so Extract can be called
            // again.
            XPathNodeIterator iter = _iterator.Clone();
            while (iter.MoveNext())
            {
                if (j++ < startPos)
                    continue;

                var row = new Dictionary<string, object>();
                FillDataRow(row, iter.Current);
                dataTable.Add(row);
            }
        }
    }
}
