/*
 * Validates model bindings by building a probe SQL statement for an entity, an attribute
 * expression or an incremental setting, then running it against the data source. The probe is
 * passed through the data source utility's GeneratePreviewSQLs, which yields candidate SQL
 * strings. The candidates run in order on one lazily opened connection: the first one that
 * executes makes the binding valid, and if all fail the result is false with the last exception.
 * When a target type is given, attribute validation also reads rows and converts each value. A
 * subclass swaps DISTINCT wrapping for ORDER BY checks, and the factory picks the class by
 * provider and reads the row count from configuration.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    /// <summary>
    /// BindingValidator的实现
    /// 在验证时，先生成一条全新的SQL，再执行，通过异常信息判断验证情况
    /// </summary>
    class BindingValidator : IBindingValidator
    {
        /// <summary>
        /// Shared connection, opened on first use by GetOrCreateConnection and reused by every
        /// later validation until Dispose releases it.
        /// </summary>
        private IDbConnection _connection;

        /// <summary>
        /// Guards only the first creation of _connection so that concurrent first calls open a
        /// single connection.
        /// </summary>
        private object _lock = new object();

        protected readonly IDataSourceUtility _dsUtil;

        private readonly Func<IDbConnection> _createConnection;
        private readonly ILogger _logger; //需要通过log记录执行时失败的SQL
        /// <summary>
        /// Row limit passed to the preview generator when values must be type-checked; the factory
        /// always supplies at least 2, defaulting to 100.
        /// </summary>
        private readonly int _checkDataTypeReadCount;
        private readonly string _provider;

        public BindingValidator(
            IDataSourceUtility datasourceUtility,
            Func<IDbConnection> createConnection,
            ILogger logger,
            int validateDataTypeReadCount,
            string provider)
        {
            _dsUtil = datasourceUtility;
            _createConnection = createConnection;
            _logger = logger;
            _checkDataTypeReadCount = validateDataTypeReadCount;
            _provider = provider;
        }

        /// <summary>
        /// Setting the field back to null means a validation after Dispose opens a fresh connection
        /// through GetOrCreateConnection.
        /// </summary>
        public void Dispose()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        #region GenerateSQLFor Validate
        /// <summary>
        /// 获取在真正执行前的SQL，可重写！
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="convertedType"></param>
        /// <returns></returns>
        public virtual List<string> GenerateValidateAttributeSqlList(string sql, BindingStruct attributeBinding, Type convertedType)
        {
            // Without a target type only the statement's validity matters, so one preview row is
            // requested; with one, up to _checkDataTypeReadCount rows are read for conversion.
            bool isCheckDataType = convertedType != null;

            // The probe is wrapped in SELECT DISTINCT * before the limit is applied, so conversion
            // runs over distinct tmpcol values rather than repeated ones.
            var sqlList = _dsUtil
                .GeneratePreviewSQLs(CreateSQL_SelectDistinctAllFromLimitedSQL(sql), isCheckDataType ? _checkDataTypeReadCount : 1)
                .ToList();

            return sqlList;
        }
        #endregion

        public bool ValidateAttribute(BindingStruct entityBinding, BindingStruct attributeBinding, Type convertedType, out Exception exception)
        {
            // Custom SQL entities become a subquery aliased tmp, while table bindings are used
            // directly. Without a target type, "where 1=0" returns no rows, so only the
            // expression's compilation is tested. Example: attribute a+b on table T with no type
            // gives "SELECT a+b as tmpcol FROM T where 1=0".
            string sql = entityBinding.IsCustomSQL
                ? $"SELECT {attributeBinding.Binding} as tmpcol FROM ({entityBinding.Binding}) tmp{(convertedType == null ? " where 1=0" : "")}"
                : $"SELECT {attributeBinding.Binding} as tmpcol FROM {entityBinding.Binding}{(convertedType == null ? " where 1=0" : "")}";

            List<string> sqlList = GenerateValidateAttributeSqlList(sql, attributeBinding, convertedType);

            if (convertedType != null)//需要检查数据类型
            {
                // Only column 0 (tmpcol) is read, and null and DBNull values are skipped; the
                // first value that ConvertUtil.ChangeType rejects ends the check with false.
                bool exec = TryExecuteWithReaderConsume(sqlList, reader =>
                {
                    var value = reader.GetValue(0);
                    if (value != null && value != DBNull.Value)
                    {
                        ConvertUtil.ChangeType(value, convertedType);
                    }
                }, out exception);

                // exec is false both when a value fails to convert and when every candidate SQL
                // fails to run; either way the conversion exception is thrown rather than
                // returned.
                if (!exec)
                {
                    throw AnalysisControllerException.ConvertDataTypeFailed(
                        "columnName", attributeBinding.Binding,
                        "convertedType", new DataSourceCharacterResolver(_dsUtil, _provider).Resolve().InferLogicalDataType(convertedType, null).ToString()
                        );
                }

                // exec is always true at this point.
                return exec;
            }
            else
            {
                return TryExecute(sqlList, out exception);
            }
        }

        public bool ValidateEntity(BindingStruct entityBinding, out Exception exception)
        {
            // The entity probe selects all columns; unlike the attribute path, the preview limit
            // of one row is applied first and DISTINCT is then wrapped around each generated
            // statement.
            string sql = entityBinding.IsCustomSQL
                ? CreateSQL_SelectAllFromInnerSQL(entityBinding.Binding)
                : CreateSQL_SelectAllFromTableBinding(entityBinding.Binding);

            var sqlList = _dsUtil.GeneratePreviewSQLs(sql, 1).Select(CreateSQL_SelectDistinctAllFromLimitedSQL).ToList();

            return TryExecute(sqlList, out exception);
        }

        /// <summary>
        /// The base class ignores attributeNames; BidingValidatorUseOrderBy overrides this to order
        /// by them.
        /// </summary>
        public virtual bool ValidateEntity(BindingStruct entityBinding, IEnumerable<string> attributeNames, out Exception exception)
        {
            return ValidateEntity(entityBinding, out exception);
        }

        public bool ValidateIncrementalSetting(BindingStruct entityBinding, BindingStruct attributeBinding, out Exception exception)
        {
            // The condition compares the attribute expression with itself, so the statement only
            // runs if the database accepts the > operator on that expression's type; the query is
            // limited to one preview row.
            var sql = entityBinding.IsCustomSQL
                ? $"SELECT {attributeBinding.Binding} as tmpcol FROM ({entityBinding.Binding}) tmp where ({attributeBinding.Binding})" +
                $" > ({attributeBinding.Binding})"
                : $"SELECT {attributeBinding.Binding} as tmpcol FROM {entityBinding.Binding} where ({attributeBinding.Binding})" +
                $" > ({attributeBinding.Binding})";

            var sqlList = _dsUtil
                .GeneratePreviewSQLs(sql, 1)
                .ToList();

            return TryExecute(sqlList, out exception);
        }

        #region attribute validate for dataType

        /// <summary>
        /// Maps a logical type to the CLR type used as convertedType; an unsupported type returns
        /// null and reports an ArgumentException through ex instead of throwing.
        /// </summary>
        public Type GetCLRType(AttributeLogicalDataType dataType, out Exception ex)
        {
            ex = null;
            switch (dataType)
            {
                case AttributeLogicalDataType.Number:
                    return typeof(double);
                case AttributeLogicalDataType.Yes_No:
                    return typeof(bool);
                case AttributeLogicalDataType.Date:
                case AttributeLogicalDataType.Date_Time:
                    return typeof(DateTime);
                case AttributeLogicalDataType.Unique_Identifier:
                    return typeof(Guid);
                case AttributeLogicalDataType.Text:
                    return typeof(string);
                default:
                    ex = new ArgumentException($"Don't support changing dataType as {dataType} in attribute");
                    return null;
            }
        }

        #endregion

        #region Execute with Connection

        /// <summary>
        /// Each candidate is tried in order, and the first that opens a reader returns true without
        /// reading rows. A failure is logged, its exception is kept, and the loop moves on. An
        /// empty list returns false with a null exception.
        /// </summary>
        protected bool TryExecute(IEnumerable<string> sqlList, out Exception exception)
        {
            exception = null;
            IDbConnection connection = GetOrCreateConnection();
            foreach (var sql in sqlList)
            {
                try
                {
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        using (var reader = cmd.ExecuteReader())
                        {
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    _logger.LogWarning("Failed to execute SQL when validating model binding. {@sql}", sql);
                }
            }
            return false;
        }

        /// <summary>
        /// Execution errors move on to the next candidate as in TryExecute. An exception from
        /// consume instead returns false at once, without logging and without trying the remaining
        /// SQL.
        /// </summary>
        private bool TryExecuteWithReaderConsume(IEnumerable<string> sqlList, Action<IDataReader> consume, out Exception exception)
        {
            exception = null;
            IDbConnection connection = GetOrCreateConnection();
            foreach (var sql in sqlList)
            {
                try
                {
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                try
                                {
                                    consume(reader);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    return false;
                                }
                            }
                        }
                        // Reached only after every row of this candidate has been consumed without
                        // error.
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    _logger.LogWarning("Failed to execute SQL when validating model binding. {@sql}", sql);
                }
            }

            return false;
        }

        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock once the connection
        /// exists, and the inner test stops a second thread from creating another connection.
        /// </summary>
        private IDbConnection GetOrCreateConnection()
        {
            if (_connection == null)
            {
                lock (_lock)
                {
                    if (_connection == null)
                    {
                        _connection = _createConnection();
                        _connection.Open();
                    }
                }
            }
            return _connection;
        }

        #endregion

        #region Generate SQL Statements

        protected static string CreateSQL_SelectAllFromInnerSQL(string entityBindingSql)
        {
            return $"SELECT * FROM ({entityBindingSql}) TMP";
        }

        protected static string CreateSQL_SelectAllFromTableBinding(string entityBinding)
        {
            return $"SELECT * FROM {entityBinding}";
        }

        /// <summary>
        /// The alias TMP is required because the inner statement is used as a derived table.
        /// </summary>
        private static string CreateSQL_SelectDistinctAllFromLimitedSQL(string sqlWithLimit)
        {
            return $"SELECT DISTINCT * FROM ({sqlWithLimit}) TMP";
        }

        #endregion
    }

    /// <summary>
    /// 使用SQL触发order by字段的，验证时用
    /// </summary>
    sealed class BidingValidatorUseOrderBy : BindingValidator
    {
        public BidingValidatorUseOrderBy(IDataSourceUtility datasourceUtility, Func<IDbConnection> createConnection
            , ILogger logger, int validateDataTypeReadCount, string provider)
            : base(datasourceUtility, createConnection, logger, validateDataTypeReadCount, provider)
        {
        }

        /// <summary>
        /// Sorts the probe by tmpcol instead of applying DISTINCT, and always asks for a single
        /// preview row, so a type check reads at most one value.
        /// </summary>
        public override List<string> GenerateValidateAttributeSqlList(string sql, BindingStruct attributeBinding, Type convertedType)
        {
            return _dsUtil
               .GeneratePreviewSQLs(CreateSQL_AttributeOrderByCheckSQL(sql), 1)
               .ToList();
        }

        /// <summary>
        /// Appending ORDER BY with each attribute name makes the statement fail unless every name
        /// resolves to a sortable column of the entity.
        /// </summary>
        public override bool ValidateEntity(BindingStruct entityBinding, IEnumerable<string> attributeNames, out Exception exception)
        {
            string sql = entityBinding.IsCustomSQL
                ? CreateSQL_SelectAllFromInnerSQL(entityBinding.Binding)
                : CreateSQL_SelectAllFromTableBinding(entityBinding.Binding);

            var sqlList = _dsUtil.GeneratePreviewSQLs(CreateSQL_EntityOrderByCheckSQL(sql, attributeNames), 1).ToList();

            return TryExecute(sqlList, out exception);
        }

        private static string CreateSQL_AttributeOrderByCheckSQL(string sql)
        {
            return $"SELECT * FROM ({sql}) TMP ORDER BY tmpcol";
        }

        /// <summary>
        /// Example: sql "SELECT * FROM T" with names a and b builds "SELECT * FROM T ORDER BY
        /// a,b,", and the final Remove drops the trailing comma.
        /// </summary>
        private static string CreateSQL_EntityOrderByCheckSQL(string sql, IEnumerable<string> attributeNames)
        {
            var st = new StringBuilder(sql + " ORDER BY ");

            foreach (var c in attributeNames)
            {
                st.Append($"{c},");
            }

            return st.Remove(st.Length - 1, 1).ToString();
        }
    }

    sealed class BindingValidatorFactory : IBindingValidatorFactory
    {
        private readonly IDataSourceBridgeFactory _dsBridgeFactory;
        private readonly IDataSourceBridge _dsBridge;

        private readonly ILogger<IBindingValidatorFactory> _logger;
        private readonly IConfiguration _configuration;

        public BindingValidatorFactory(IDataSourceBridge datasourceBridge,
            IDataSourceBridgeFactory datasourceBridgeFactory, ILogger<IBindingValidatorFactory> logger
            , IConfiguration configuration)
        {
            _dsBridgeFactory = datasourceBridgeFactory;
            _dsBridge = datasourceBridge;
            _logger = logger;
            _configuration = configuration;
        }

        public IBindingValidator CreateValidator(IEmbeddedDataSource datasource)
        {
            // A missing, non-numeric or below-2 setting falls back to 100; for example "1" gives
            // 100 and "50" gives 50.
            string dtReadCountStr = _configuration["DataModeling:ValidateAttributeDataTypeReadRowCount"];
            if (string.IsNullOrWhiteSpace(dtReadCountStr) || !Int32.TryParse(dtReadCountStr, out var checkDtReadCount) || checkDtReadCount < 2)
            {
                checkDtReadCount = 100;
            }

            // The lowercased name is used only for matching; the original datasource.Provider
            // string is what is passed to the bridge and utility.
            var provider = datasource.Provider.ToLower();
            switch (provider)
            {
                case "snowflake":
                    // The lambda defers creating the connection until the validator first runs a
                    // query, and it captures the datasource's provider and connection string.
                    return new BidingValidatorUseOrderBy(
                        _dsBridgeFactory.GetUtility(datasource.Provider),
                        () => _dsBridge.CreateConnection(datasource.Provider, datasource.ConnectionString),
                        _logger, checkDtReadCount, datasource.Provider);

                default:
                    return new BindingValidator(
                        _dsBridgeFactory.GetUtility(datasource.Provider),
                        () => _dsBridge.CreateConnection(datasource.Provider, datasource.ConnectionString),
                        _logger, checkDtReadCount, datasource.Provider);
            }
        }
    }
}
