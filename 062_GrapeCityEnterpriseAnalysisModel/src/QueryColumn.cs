/*
 * Defines the base query column and the collection that tables use to hold columns. A column wraps
 * one expression item. The name constructor makes a column expression aliased with that name. The
 * expression constructor keeps a copy of the given expression, so later alias changes stay local.
 * Equality, hash, names and the aggregate test all come from that expression. The collection sets
 * each column's parent to its owning table as it is added, and that is how Table finds the owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public abstract class QueryColumn : ModelNode
    {
        protected ExpressionItem _queryItem;

        public QueryColumn(string columnsName)
        {
            _queryItem = new ExpressionItem(columnsName, ExpressionType.Column);
            _queryItem.Alias = columnsName;
        }

        public QueryColumn(ExpressionItem expr, string columnsName = null)
        {
            // Because this is a copy, setting Name on this column changes only its own alias.
            _queryItem = expr.CloneExpr();
            if (columnsName != null)
            {
                _queryItem.Alias = columnsName;
            }
        }

        public abstract string BaseEntity { get; }

        public abstract QueryColumn CloneColumn();

        /// <summary>
        /// Null when the column has no parent or its parent is not a table.
        /// </summary>
        public QueryTable Table => Parent as QueryTable;

        public virtual string EntityName
        {
            get
            {
                return _queryItem.GetEntityName();
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is QueryColumn col))
            {
                return false;
            }
            // Equality ignores the subclass and IsOrder, so columns of different kinds with equal
            // expressions are equal here; subclasses such as CalculatedColumn add checks.
            return _queryItem.Equals(col.QueryItem);
        }

        public override int GetHashCode()
        {
            return _queryItem.GetHashCode();
        }

        public virtual ExpressionItem QueryItem => _queryItem;

        public bool IsOrder { get; set; } = false;

        /// <summary>True when the column was given a name of its own.</summary>
        public bool HasSetColumnName()
        {
            return !string.IsNullOrEmpty(_queryItem.Alias);
        }

        public virtual bool IsAggregate()
        {
            return this.QueryItem.HasAggregateFunction();
        }

        public virtual string FieldName
        {
            get
            {
                return QueryItem.GetColumnName();
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual string Name
        {
            get
            {
                // The getter reads the display name and the setter writes the alias, so reading
                // back a set name goes through DisplayName.
                return QueryItem.DisplayName();
            }
            set
            {
                QueryItem.Alias = value;
            }
        }
    }


    public class QueryColumnCollections : List<QueryColumn>
    {
        private QueryTable _table;

        public QueryColumnCollections(QueryTable table = null)
        {
            _table = table;
        }

        /// <summary>
        /// This hides List.AddRange so that every column passes through Add and gets the parent.
        /// </summary>
        public void AddRange(IEnumerable<QueryColumn> columns)
        {
            foreach (var col in columns)
            {
                Add(col);
            }
        }

        /// <summary>
        /// This hides List.Add rather than overriding it, so only calls made through this type set
        /// the parent.
        /// </summary>
        public new void Add(QueryColumn col)
        {
            // A column added to two tables' collections ends up with the parent of the last table
            // it was added to.
            col.Parent = _table;
            base.Add(col);
        }
    }
}
