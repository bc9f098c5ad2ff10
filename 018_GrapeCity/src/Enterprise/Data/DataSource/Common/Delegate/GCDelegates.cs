/*
 * Declares delegate signatures grouped in two holder classes. The non-generic ones each take one
 * piece of a parsed query (a column, GROUP BY, a joined SELECT, limit and offset, ORDER BY columns
 * or WHERE) and return a bool. The generic ones map a SelectStatement to a TDataModel and read
 * column name and type pairs back out of such a model.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Delegate
{
    public class GCDelegates
    {
        public delegate bool SupportColumnExpressionDelegate(ColumnExpression column);
        public delegate bool SupportGroupByDelegate(GroupbyClause groupby);
        public delegate bool SupportJoinDelegate(SelectStatement joinStatement);
        /// <summary>
        /// Both values are nullable, so an implementation must handle a missing limit, a missing
        /// offset, or both.
        /// </summary>
        public delegate bool SupportLimitDelegate(int? limit, int? offset);
        public delegate bool SupportOrderByDelegate(IList<OrderbyColumn> orderby);
        public delegate bool SupportWhereDelegate(IExpression where);
    }

    public class GCDelegates<TDataModel>
    {
        public delegate TDataModel ExecutePrimitiveQueryDelegate(SelectStatement select);
        public delegate (string columnName, Type dataType)[] RetrieveColumnsDelegate(TDataModel p0);        
    }
}
