/*
 * Defines a query column built from an expression and optionally bound to a query context. When
 * bound, its base entity comes from the context's base table instead of the expression, and
 * cloning is refused. Equality adds the context to the base comparison of expressions, and the
 * hash XORs the expression hash with the context hash, or with 0 when there is no context.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class CalculatedColumn : QueryColumn
    {
        public CalculatedColumn(ExpressionItem expr, QueryContext ctx = null, string name = null) : base(expr, name)
        {
            QueryContext = ctx;
        }

        public QueryContext QueryContext
        {
            get;
            private set;
        }

        
        public override string BaseEntity
        {
            get
            {
                if (QueryContext != null)
                    return QueryContext.BaseTable.BaseEntity;
                return EntityName;
            }
         }

        /// <summary>
        /// A bound column cannot be cloned; QueryTable.CopyStateTo hands such columns on as they
        /// are instead of calling this.
        /// </summary>
        public override QueryColumn CloneColumn()
        {
            if (QueryContext != null)
            {
                throw new NotImplementedException();
            }
            // The base constructor copies the expression, alias included; the clone has no parent
            // until a table's collection adds it.
            return new CalculatedColumn(this.QueryItem, null) { Parent = null };
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            if (!(obj is CalculatedColumn col))
            {
                return false;
            }

            // Two unbound columns with equal expressions are equal; a bound and an unbound column
            // never are.
            if (QueryContext == null)
            {
                return col.QueryContext == null;
            }

            return QueryContext.Equals(col.QueryContext);
        }

        public override int GetHashCode()
        {

            var ctxhashcode = QueryContext == null ? 0 : QueryContext.GetHashCode();
            return _queryItem.GetHashCode() ^ ctxhashcode;
        }

        public override bool IsAggregate()
        {
            return base.IsAggregate();
        }
    }
}
