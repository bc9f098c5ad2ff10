/*
 * Detects whether a map from each field name to the names it references contains a cycle, by a
 * depth-first search from each key in turn, and returns the first key whose search finds one.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public sealed class CircleReferenceChecker
    {
        private readonly Dictionary<string, List<string>> fieldMap;
        public CircleReferenceChecker(Dictionary<string, List<string>> fieldMap)
        {
            this.fieldMap = fieldMap;
        }
        /// <summary>
        /// Returns null when no key reaches a cycle. The start set already holds the key, so a
        /// field that lists itself is found at once.
        /// </summary>
        public string GetFirstCircleReference()
        {
            //找到相互引用的字段，返回其中一个即可
            return fieldMap.Keys.FirstOrDefault(k => this.IsCircleReferenced(k, new HashSet<string>(StringComparer.OrdinalIgnoreCase) { k }));
        }
        
        private bool IsCircleReferenced(string fieldName, HashSet<string> visitedFields)
        {
            if (!this.fieldMap.ContainsKey(fieldName) || !this.fieldMap[fieldName].Any())
                return false;
            foreach (var refFieldName in this.fieldMap[fieldName])
            {
                //refFieldName 已经访问过，这说明引用路线已经出现循环
                if (visitedFields.Contains(refFieldName))
                    return true;
                visitedFields.Add(refFieldName);
                //继续访问引用字段的引用
                if (IsCircleReferenced(refFieldName, visitedFields))
                    return true;
                // Backtracks so the set holds only the current path: A→B plus A→C→B is no cycle,
                // because B is removed before C is tried.
                visitedFields.Remove(refFieldName);
            }
            return false;
        }
    }
}
