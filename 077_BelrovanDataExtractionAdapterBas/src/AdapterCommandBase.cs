/*
 * Wraps a provider-specific DbCommand so that the GrapeCity command base can pass its ADO.NET
 * settings to it, and declares which query parts it can handle. The inner command comes from one
 * of two places: the parameterless constructor calls the derived class's CreateInnerCommand, and
 * the DbConnection setter builds it from the assigned connection's inner connection. Timeout,
 * command type, visibility, row source and Cancel all read or write that inner command, while
 * CommandText stays with the base class. Plain columns, literal-constant columns and limits are
 * reported as supported. WHERE, ORDER BY, GROUP BY and joins are not, and ExecuteNonQuery throws.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;


namespace Belrovan.Data.Extraction.Adapter.Base
{
    public abstract class AdapterCommandBase<T> : GCCommandBase<T>
    {
        /// <summary>
        /// 表示经过声明的Connection
        /// </summary>
        private DbConnection _parentConnection = null;
        /// <summary>
        /// 表示实际的Command，ADO命令操作都通过此命令执行
        /// </summary>
        private DbCommand _innerCommand = null;

        /// <summary>
        /// 使用指定的内部DbCommand类型创建一个GCDbCommand实例
        /// </summary>
        protected abstract DbCommand CreateInnerCommand();

        /// <summary>
        /// 初始化AdapterCommandBase类的新实例。
        /// </summary>
        public AdapterCommandBase()
        {
            // Only this constructor calls the abstract factory. The constructor that takes a
            // connection gets its command from that connection's inner connection instead.
            _innerCommand = this.CreateInnerCommand();
        }

        /// <summary>
        /// 初始化AdapterCommandBase类的新实例。
        /// </summary>
        /// <param name="connection">表示Connection属性的值</param>
        public AdapterCommandBase(DbConnection connection)
        {
            // Goes through the overridden setter, which creates _innerCommand from the inner
            // connection because the field is still null at this point.
            this.DbConnection = connection;
        }

        protected DbCommand InnerCommand => _innerCommand;


        #region Inner Things

        /// <summary>
        /// 表示实际的Connection
        /// </summary>
        private DbConnection ParentInnerConnection => (_parentConnection as IHavingInnerConnection).InnerConnection;

        #endregion Inner Things

        #region ADO.Net Common Properties

        /// <summary>
        /// 获取或设置执行命令之前的等待时间。
        /// </summary>
        public override int CommandTimeout
        {
            get
            {
                // Every ADO.NET setting below is stored only on _innerCommand, so it can be used
                // only once a constructor or the DbConnection setter has created that command.
                return _innerCommand.CommandTimeout;
            }
            set
            {
                _innerCommand.CommandTimeout = value;
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值指示如何解释 CommandText。
        /// </summary>
        public override CommandType CommandType
        {
            get
            {
                return _innerCommand.CommandType;
            }
            set
            {
                _innerCommand.CommandType = value;
            }
        }

        /// <summary>
        /// 只是将值传入内部DbCommand
        /// </summary>
        public override bool DesignTimeVisible
        {
            get
            {
                return _innerCommand.DesignTimeVisible;
            }
            set
            {
                _innerCommand.DesignTimeVisible = value;
            }
        }

        /// <summary>
        /// 获取或设置 DataRow 的 UpdateRowSource 属性
        /// </summary>
        public override UpdateRowSource UpdatedRowSource
        {
            get
            {
                return _innerCommand.UpdatedRowSource;
            }
            set
            {
                _innerCommand.UpdatedRowSource = value;
            }
        }

        /// <summary>
        /// 获取或设置此 Command 中使用的 Connection。
        /// </summary>
        protected override DbConnection DbConnection
        {
            get
            {
                return _parentConnection;
            }
            set
            {
                _parentConnection = value;
                // The first assignment creates the command from the inner connection. Later
                // assignments keep the existing command and its settings and only rebind its
                // Connection.
                if (_innerCommand == null)
                {
                    _innerCommand = this.ParentInnerConnection.CreateCommand();
                }
                else
                {
                    _innerCommand.Connection = this.ParentInnerConnection;
                }
            }
        }

        /// <summary>
        /// 取消命令的执行。
        /// </summary>
        public override void Cancel()
        {
            _innerCommand.Cancel();
        }

        /// <summary>
        /// 为命令在数据源上Prepare
        /// </summary>
        public override void Prepare()
        {
            // Nothing is prepared, and the inner command is not told either.
            return;
        }

        /// <summary>
        /// 获取或设置要对数据源执行的文本命令。
        /// </summary>
        public override string CommandText
        {
            get
            {
                // The text stays in the base class and is not copied to _innerCommand here.
                return base.CommandText;
            }
            set
            {
                base.CommandText = value;
            }
        }
        #endregion ADO.Net Common Methods

        #region Serialize Functions

        protected override int ExecuteNonQueryCore()
        {
            // Non-query execution is rejected with GcErrorCode.CommandExecuteNonQueryNotSupported,
            // whatever the command text is.
            throw new GcException(GcErrorCode.CommandExecuteNonQueryNotSupported);
        }
        #endregion Serialize Functions

        protected override bool SupportColumnExpression(ColumnExpression column)
        {
            // A column passes if it is a bare field name or an expression whose single
            // sub-expression is a literal, such as a constant 1. Any other scalar expression is
            // reported as unsupported.
            if (!column.IsExpression)
                return true; // 字段名称
            if (column.SubExpressions.Count == 1 && column.SubExpressions[0] is LiteralValueExpression)
                return true; // 常量
            return false; // 其他标量表达式 当做不支持处理
        }

        protected override bool SupportWhere(IExpression where)
        {
            // WHERE, ORDER BY, GROUP BY and join all return false, so this command reports none of
            // those clauses as supported.
            return false;
        }

        protected override bool SupportOrderBy(IList<OrderbyColumn> orderby)
        {
            return false;
        }

        protected override bool SupportGroupBy(GroupbyClause groupby)
        {
            return false;
        }

        protected override bool SupportJoin(SelectStatement joinStatement)
        {
            return false;
        }

        protected override bool SupportLimit(int? limit, int? offset)
        {
            // Limits and offsets are reported as supported for any values, including null.
            return true;
        }
    }
}
