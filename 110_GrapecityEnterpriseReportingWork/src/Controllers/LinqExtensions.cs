/*
 * Adds an enumeration over a layout area and every area beneath it.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    internal static class LinqExtensions
    {
        public static IEnumerable<ILayoutArea> Descendants(this ILayoutArea root)
        {
            // Walks depth-first with an explicit stack instead of recursion, yielding each node
            // before its children; children are pushed in order, so the last child is visited
            // first.
            var nodes = new Stack<ILayoutArea>(new[] { root });
            while (nodes.Any())
            {
                ILayoutArea node = nodes.Pop();
                yield return node;
                foreach(ILayoutArea n in node.Children)
                {
                    nodes.Push(n);
                }
            }
        }
    }
}
