/*
 * Holds the settings of one query tree behind the IQueryInfor interface: the base entity, whether
 * results are distinct, the security entities with their filter, and a global filter. The
 * intersection node set is the one value not fixed at construction: it grows through
 * AddIntersectionNode and is exposed as a plain enumeration.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    internal class QueryTreeInfor : IQueryInfor
    {
        private string _baseEntity;
        private bool _distinct;
        private HashSet<string> _intersectionNodes;
        
        private List<string> _securityEntities;
        private ExpressionItem _securityFilter;
        private ExpressionItem _globalFilter;

        internal QueryTreeInfor( string baseEntity
                               , bool distinct
                               , IEnumerable<string> securityEntities
                               , ExpressionItem securityFilter
                               , ExpressionItem globalFilter)
        {
            _baseEntity = baseEntity;
            _distinct = distinct;
            _intersectionNodes = new HashSet<string>();

            // Copies the given sequence, so later changes to the caller's collection don't show
            // here; a null argument throws.
            _securityEntities = new List<string>(securityEntities);
            _securityFilter = securityFilter;
            _globalFilter = globalFilter;
        }
        /// <summary>
        /// Builds an info with no security entities, and both filters stay null.
        /// </summary>
        internal QueryTreeInfor(string baseEntity, bool distinct)
        {
            _baseEntity = baseEntity;
            _distinct = distinct;
            _intersectionNodes = new HashSet<string>();

            _securityEntities = new List<string>();
            _securityFilter = null;
        }

        internal void AddIntersectionNode(string entity)
        {
            // Adding an entity that is already present changes nothing, since the set keeps one
            // copy.
            this._intersectionNodes.Add(entity);
        }

        public IReadOnlyList<string> SecurityEntities => _securityEntities;

        public ExpressionItem SecurityFilter => _securityFilter;

        public ExpressionItem GlobalFilter => _globalFilter;

        public string BaseEntity => _baseEntity;

        public bool Distinct => _distinct;

        public IEnumerable<string> IntersectionNodes => _intersectionNodes;
    }
}
