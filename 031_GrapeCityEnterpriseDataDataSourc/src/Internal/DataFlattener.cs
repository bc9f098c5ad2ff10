/*
 * Turns one nested value into a single flat row of named columns. An ITraverser decides which
 * nodes split into children, so the code works for any node type. Split nodes are walked
 * depth-first, with parent and child names joined by "_". Every leaf, including an array marked as
 * a sub-table, becomes one column holding the original node and its path. A name that clashes with
 * an earlier column, compared without case, gets a numbered suffix starting at 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    internal static class DataFlattener<T>
    {
        /// <summary>
        /// Example with BsonValueTraverser: { a: { b: 1, c: [2] } } gives column a_b (value 1, path
        /// [a]) and column a_c (value [2], a sub-table, path [a, c]).
        /// </summary>
        public static DataRow<T> Flatten(
            T node,
            ITraverser<T> traverser,
            string currentColumnName = null,
            DataRow<T> currentResult = null,
            List<string> path = null,
            Func<string, string, string> getColNameFunc = null)
        {
            if (currentResult == null)
            {
                currentResult = new DataRow<T>();
            }
            if (path == null)
            {
                path = new List<string>();
            }
            if (getColNameFunc == null)
            {
                getColNameFunc = GenerateColumnName;
            }

            if (traverser.NeedDestruct(node))
            {
                var destructedNodes = traverser.Destruct(node);
                foreach (var childNode in destructedNodes)
                {
                    // Each child gets its own copy of the path, so dropping the last segment at a
                    // leaf does not affect its siblings.
                    var newPath = path.ToList(); newPath.Add(childNode.Name);
                    Flatten(childNode.Value, traverser, getColNameFunc(currentColumnName, childNode.Name), currentResult, newPath, getColNameFunc);
                }
            }
            else
            {
                var nodeName = string.IsNullOrEmpty(currentColumnName) ? traverser.GetNodeName(node) : currentColumnName;
                var isSubTable = traverser.IsSubTable(node);
                string newNodeName = nodeName;
                var index = 2;
                // Example: a second top-level leaf "x" becomes "x-2" and a third "x-3". A nested
                // leaf with path [a, x] takes the joined path, "a_x-2". A clashing sub-table uses
                // only its first path segment, e.g. "a-2".
                while (currentResult.Columns.Any(c => string.Equals(c.Name, newNodeName, StringComparison.OrdinalIgnoreCase)))
                {
                    newNodeName = GetNodeName(isSubTable, path, nodeName, index);
                    index++;
                }
                // A plain leaf stores its parent's path, so its own name, the last segment, is
                // dropped; a sub-table keeps its full path.
                if (!isSubTable && path.Count > 0)
                {
                    path.RemoveAt(path.Count - 1);
                }
                currentResult.Columns.Add(new DataColumn<T>()
                {
                    Name = newNodeName,
                    Value = node,
                    Path = path,
                    IsSubTable = isSubTable
                });
            }
            return currentResult;
        }

        private static string GetNodeName(bool isSubTable, List<string> path, string nodeName, int index)
        {
            if (isSubTable)
            {
                return $"{string.Join("_", new[] { path.FirstOrDefault().ToString() })}-{index}";
            }
            else
            {
                if (path.Count > 1)
                {
                    return $"{string.Join("_", path)}-{index}";
                }
                return $"{nodeName}-{index}";
            }
        }

        /// <summary>
        /// An empty parent gives the child name alone, so top-level fields keep their own names; an
        /// empty child name leaves the parent name unchanged.
        /// </summary>
        private static string GenerateColumnName(string parentName, string childName)
        {
            if (string.IsNullOrEmpty(parentName))
            {
                return childName;
            }
            if (string.IsNullOrEmpty(childName))
            {
                return parentName;
            }
            return parentName + "_" + childName;
        }
    }

    /// <summary>
    /// One flattened column: its final unique name, the node it holds, the path recorded by
    /// Flatten, and whether it is a sub-table.
    /// </summary>
    internal class DataColumn<T>
    {
        public string Name { get; set; }
        public T Value { get; set; }
        public List<string> Path { get; set; }
        public bool IsSubTable { get; set; }
    }

    internal class DataRow<T>
    {
        public List<DataColumn<T>> Columns { get; set; }
        public T this[int ordinal] => Columns[ordinal].Value;
        /// <summary>
        /// Name lookups ignore case by lowercasing both sides.
        /// </summary>
        public T this[string name] => Columns.FirstOrDefault(c => c.Name.ToLower() == name.ToLower()).Value;

        public int ColumnCount => Columns.Count;

        public DataRow()
        {
            Columns = new List<DataColumn<T>>();
        }

        public string GetName(int ordinal)
        {
            return Columns[ordinal].Name;
        }

        public int GetOrdinal(string name)
        {
            return Columns.FindIndex(c => c.Name.ToLower() == name.ToLower());
        }
    }
}
