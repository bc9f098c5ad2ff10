/*
 * Bundles the delegates a data source provider supplies. Six of them cover column expression,
 * WHERE, GROUP BY, ORDER BY, LIMIT and join support, and two typed by T retrieve data and columns.
 * Any property left unset stays null, and this class invokes none of them.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Delegate;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Provider
{
    public class ProviderCapabilities<T>
    {
        public GCDelegates.SupportColumnExpressionDelegate SupportColumnExpression { get; set; }
        public GCDelegates.SupportWhereDelegate SupportWhere { set; get; }
        public GCDelegates.SupportGroupByDelegate SupportGroupBy { set; get; }
        public GCDelegates.SupportOrderByDelegate SupportOrderBy { set; get; }
        public GCDelegates.SupportLimitDelegate SupportLimit { set; get; }
        public GCDelegates.SupportJoinDelegate SupportJoin { set; get; }

        public GCDelegates<T>.ExecutePrimitiveQueryDelegate RetrieveData { set; get; }

        public GCDelegates<T>.RetrieveColumnsDelegate RetrieveColumns { set; get; }
    }
}
