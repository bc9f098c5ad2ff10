/*
 * Pairs a data-model relation with the SqlNode it leads to, and tells whether the relation's
 * target side is multiple. SqlRelationCollection is a plain ordered list of these pairs. Both
 * constructor arguments are required, so Relation and Target are never null afterwards.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System;
using System.Collections.ObjectModel;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    class SqlRelation
    {
        private readonly IRelation _relation;
        private readonly SqlNode _target;

        internal SqlRelation(IRelation relation, SqlNode target)
        {
            if (relation == null)
            {
                throw new ArgumentNullException(nameof(relation));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            _relation = relation;
            _target = target;
        }

        internal IRelation Relation
        {
            get
            {
                return _relation;
            }
        }

        internal SqlNode Target
        {
            get
            {
                return _target;
            }
        }

        /// <summary>
        /// True only when the target cardinality is Many or ManyToMany; every other Cardinality
        /// value gives false.
        /// </summary>
        internal bool IsMultipleCardinality
        {
            get
            {
                return Cardinality == Cardinality.Many || Cardinality == Cardinality.ManyToMany;
            }
        }

        /// <summary>
        /// This is read from the relation each time, so it follows the relation's current
        /// TargetCardinality.
        /// </summary>
        internal Cardinality Cardinality
        {
            get => _relation.TargetCardinality;
        }
    }

    class SqlRelationCollection : Collection<SqlRelation>
    {
        public SqlRelationCollection()
            : base()
        {
        }
    }
}
