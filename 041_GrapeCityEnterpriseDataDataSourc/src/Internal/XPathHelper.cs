/*
 * Loads XML from a stream or text reader and evaluates an XPath expression against it, with a
 * namespace manager built from the prefixes declared anywhere in the document. It also walks a
 * navigator's attributes or children with a callback that can stop the walk early, and tests
 * whether a node is a leaf. The walk helpers move the navigator they are given and then return it
 * to the parent element, so callers can keep using that same navigator.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.IO;

namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    class XPathHelper
    {
        /// <summary>
        /// Joins the parts of a generated column name, so a child named title under author becomes
        /// author_title.
        /// </summary>
        public static readonly string ColumnNameConnector = "_";
        /// <summary>
        /// Joins the steps of a generated XPath relative to the record node, for example
        /// author/title.
        /// </summary>
        public static readonly string XPathConnector = "/";
        /// <summary>
        /// Visits every element and adds each prefix it declares locally, so the caller's XPath can
        /// use a prefix declared deep in the document and not only at the root.
        /// </summary>
        private static XmlNamespaceManager GenerateXmlNamespaceManager(XPathNavigator rootNode)
        {
            var mgr = new XmlNamespaceManager(rootNode.NameTable);
            var iter = rootNode.Select("//*");
            while (iter.MoveNext())
            {
                foreach (var kv in iter.Current.GetNamespacesInScope(XmlNamespaceScope.Local))
                {
                    mgr.AddNamespace(kv.Key, kv.Value);
                }
            }
            return mgr;
        }


        public static XPathNodeIterator GetNodeIterator(Stream fileStream, string xpath)
        {
            return GetNodeIteratorInternal(new XPathDocument(fileStream), xpath);
        }

        public static XPathNodeIterator GetNodeIterator(TextReader reader, string xpath)
        {
            return GetNodeIteratorInternal(new XPathDocument(reader), xpath);
        }

        private static XPathNodeIterator GetNodeIteratorInternal(XPathDocument doc, string xpath)
        {
            var nav = doc.CreateNavigator();
            var mngr = GenerateXmlNamespaceManager(nav);
            var xpr = nav.Compile(xpath);
            // The namespace context must be set before Select runs, or prefixed names in the
            // expression cannot be resolved.
            xpr.SetContext(mngr);
            return nav.Select(xpr);
        }

        /// <summary>
        /// Calls the interceptor on each attribute in turn. If the interceptor returns true, that
        /// attribute is cloned and returned with its index. Otherwise the result is (null,
        /// baseIndex + number of attributes visited), so three attributes from base 0 give (null,
        /// 3).
        /// </summary>
        public static (XPathNavigator, int) TraverseAttributes(XPathNavigator node, int baseIndex, Func<XPathNavigator, int, bool> interceptor)
        {
            XPathNavigator leafNode = null;
            int index = baseIndex;
            if (node.HasAttributes && node.MoveToFirstAttribute())
            {
                do
                {
                    if (interceptor(node, index))
                    {
                        leafNode = node.Clone();
                        break;
                    }
                    index++;
                } while (node.MoveToNextAttribute());
                // Runs after a break as well, so the navigator always ends back on the element
                // whenever it had attributes.
                node.MoveToParent();
            }
            return (leafNode, index);
        }

        /// <summary>
        /// Works like TraverseAttributes but walks child nodes, which includes text nodes. A node
        /// with no children returns (null, baseIndex).
        /// </summary>
        public static (XPathNavigator, int) TraverseChildren(XPathNavigator node, int baseIndex, Func<XPathNavigator, int, bool> interceptor)
        {
            XPathNavigator leafNode = null;
            int index = baseIndex;
            if (node.HasChildren && node.MoveToFirstChild())
            {
                do
                {
                    if (interceptor(node, index))
                    {
                        leafNode = node.Clone();
                        break;
                    }
                    index++;
                } while (node.MoveToNext());
                node.MoveToParent();
            }
            return (leafNode, index);
        }

        /// <summary>
        /// An element with any attribute is never a leaf. An element with exactly one child, where
        /// that child is a text node, is a leaf, and so is a node with no children.
        /// </summary>
        public static bool IsLeafNode(XPathNavigator node)
        {
            if (node.HasAttributes)
            {
                return false;
            }

            if (node.HasChildren)
            {
                XPathNodeType type = XPathNodeType.All;
                // Returning true on the second child stops early and yields a clone, so no clone
                // with an index of 1 means exactly one child.
                var r = TraverseChildren(node, 0, (n, i)=> {if (i == 0) type = node.NodeType; return i > 0; });
                return r.Item1 == null && (r.Item2 == 1) && type == XPathNodeType.Text;
            }
            return true;
        }
    }
}
