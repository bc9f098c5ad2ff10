/*
 * Keeps the current global filter expression together with the names of the entities its
 * referenced attributes belong to, so callers can check which entities the filter needs.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    class GlobalFilter
    {
        private ExpressionItem _filter;
        /// <summary>
        /// Names are compared case-insensitively, so entity names that differ only in case count
        /// once.
        /// </summary>
        HashSet<string> _filterEntitys = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        internal IEnumerable<string> FilterEntities => _filterEntitys;
        internal ExpressionItem Filter => _filter;
        internal bool IsVaild => _filter is object;

        internal void SetFilter(ExpressionItem filter)
        {
            // The set is cleared first, so setting a null filter also empties it.
            _filterEntitys.Clear();
            _filter = filter;
            if (_filter is null) return;

            var attributes = _filter.GetReferencedAttributes();
            foreach (var attribute in attributes)
            {
                var name = attribute.GetEntityName();
                _filterEntitys.Add(name);
            }
        }
    }
}
