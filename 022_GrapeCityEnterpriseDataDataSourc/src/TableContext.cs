/*
 * Base type for the intermediate tables built while a SQL statement is executed. Each clause
 * method takes the shared GlobalExecuteContext and returns a new TableContext, so clauses chain:
 * each result becomes the receiver of the next clause. Every member here throws GcException by
 * default. Clause methods throw SQL_ERROR_CLAUSE_NOT_IMPLEMENTED tagged with the concrete type
 * name and the clause name. Output methods throw PARSER_ANALYZE_RESULT_SET_FAILED with no extra
 * info. A subclass such as BasicTable therefore supports only the members it overrides.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// 表，执行过程中生成的中间表
    /// </summary>
    public abstract class TableContext : IResultProvider
    {
        /// <summary>
        /// 表标识符,与表的顺序有关　a,b,a
        /// </summary>
        public string TableIdentifier { get; set; }

        /// <summary>
        /// GROUP BY
        /// </summary>
        /// <param name="expressions"></param>
        /// <param name="globalContext"></param>
        /// <returns></returns>
        public virtual TableContext GroupBy(IList<ColumnExpression> expressions, GlobalExecuteContext globalContext)
        {
            // GetType().Name reports the concrete subclass, for example "BasicTable", so the error
            // shows which implementation lacks GROUP BY.
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "GROUPBY");
        }

        /// <summary>
        /// JOIN相关操作
        /// </summary>
        /// <param name="secondTable"></param>
        /// <param name="joinType"></param>
        /// <param name="joinConstraint"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        public virtual TableContext Join(TableContext secondTable, JoinType joinType, IExpression joinConstraint,
            GlobalExecuteContext globalExecuteContext)
        {
            // Overrides combine this table with secondTable using joinType and joinConstraint. The
            // default only throws, tagged "JOIN".
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "JOIN");
        }

        /// <summary>
        ///LIMIT 
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        public virtual TableContext Limit(int offset, int limit, GlobalExecuteContext globalExecuteContext)
        {
            // No range check is made on offset or limit here; any validation must happen in
            // overrides.
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "LIMIT");
        }

        /// <summary>
        /// ORDER BY
        /// </summary>
        /// <param name="orderByColumns"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        public virtual TableContext OrderBy(IList<OrderbyColumn> orderByColumns, GlobalExecuteContext globalExecuteContext)
        {
            // The default throws, tagged "ORDERBY" with no space, while the method is named
            // OrderBy.
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "ORDERBY");
        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <param name="columnExpressions"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        public virtual TableContext Select(IList<ColumnExpression> columnExpressions, GlobalExecuteContext globalExecuteContext)
        {
            // A subclass that lacks SELECT fails here with the clause tagged "SELECT".
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "SELECT");
        }

        /// <summary>
        /// UNION
        /// </summary>
        /// <param name="secondTable"></param>
        /// <param name="compoundType"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        public virtual TableContext Union(TableContext secondTable, CompoundType compoundType,
            GlobalExecuteContext globalExecuteContext)
        {
            // The compound kind arrives as compoundType, but the error is always tagged "UNION",
            // whatever that kind is.
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "UNION");
        }

        /// <summary>
        /// WHERE
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        public virtual TableContext Where(IExpression expression, GlobalExecuteContext globalExecuteContext)
        {
            // The default throws, tagged "WHERE", before the expression is looked at, so a null
            // expression gives the same error.
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "WHERE");
        }

        /// <summary>
        /// HAVING
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        public virtual TableContext Having(IExpression expression, GlobalExecuteContext globalExecuteContext)
        {
            // The same failure shape as Where, tagged "HAVING", so the two can be told apart only
            // by ClauseType.
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "HAVING");
        }

        /// <summary>
        /// DISTINCT
        /// </summary>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        public virtual TableContext Distinct(GlobalExecuteContext globalExecuteContext)
        {
            // Distinct takes no columns. The default throws, tagged "DISTINCT".
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "DISTINCT");
        }

        /// <summary>
        /// 转换为SourceTable,一般是上下文最后一个操作TableContext,转化为表对象
        /// </summary>
        /// <returns></returns>
        public virtual SourceTable ToSourceTable()
        {
            // Output members throw a different code from clause members and attach no info, so
            // this error does not name the subclass.
            throw new GcException(GcErrorCode.PARSER_ANALYZE_RESULT_SET_FAILED);
        }

        /// <summary>
        /// 将表转化为DbDataReader，用于遍历读取
        /// </summary>
        /// <returns></returns>
        public virtual DbDataReader ToDbDataReader()
        {
            // The default throws the same result-set error as ToSourceTable, with nothing attached
            // to tell the two apart.
            throw new GcException(GcErrorCode.PARSER_ANALYZE_RESULT_SET_FAILED);
        }

        /// <summary>
        /// 将表转化为IEnumerable(IValueRow)
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<IEnumerable<object>> GetRows()
        {
            // Rows are returned as sequences of objects. The default throws the result-set error.
            throw new GcException(GcErrorCode.PARSER_ANALYZE_RESULT_SET_FAILED);
        }

        /// <summary>
        /// 获取列定义
        /// </summary>
        /// <returns></returns>
        public virtual (string ColumnName, Type DataType)[] GetColumns()
        {
            // Column definitions pair a name with a CLR type, matching SourceTable.Columns. The
            // default throws.
            throw new GcException(GcErrorCode.PARSER_ANALYZE_RESULT_SET_FAILED);
        }

        /// <summary>
        /// APPLY相关操作
        /// </summary>
        /// <param name="secondTable"></param>
        /// <param name="joinType"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        internal virtual TableContext ApplyTable(TableContext secondTable, JoinType joinType, GlobalExecuteContext globalExecuteContext)
        {
            // Internal, so only code in the same assembly can override it. Both APPLY variants are
            // tagged "APPLY", so the message does not say which one failed.
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "APPLY");
        }

        /// <summary>
        /// APPLY相关操作，表值函数
        /// </summary>
        /// <param name="tableValuedFunctionQuery"></param>
        /// <param name="secondTableAlias"></param>
        /// <param name="joinType"></param>
        /// <param name="globalExecuteContext"></param>
        /// <returns></returns>
        internal virtual TableContext ApplyTableValuedFunction(TableValuedFunctionQuery tableValuedFunctionQuery, string secondTableAlias,
            JoinType joinType, GlobalExecuteContext globalExecuteContext)
        {
            // The table-valued function variant takes the function query and secondTableAlias in
            // place of a second table. The default throws like ApplyTable.
            throw new GcException(GcErrorCode.SQL_ERROR_CLAUSE_NOT_IMPLEMENTED)
                .AddInfo("TableContextType", this.GetType().Name)
                .AddInfo("ClauseType", "APPLY");
        }
    }
}
