/*
 * Provides SQL Server connection and command wrappers over Microsoft.Data.SqlClient for the
 * generic DbConnectionWrap and DbCommandWrap bases. The connection creates the inner SqlConnection
 * and a GcSqlCommand, lists databases, and sends unified schema requests through SqlSchemaUnifier.
 * The command names parameters through SqlProviderInfo and passes each SqlDataReader through a
 * converter built from SqlServerDataTypeMappings.FindMapping.
 */
#pragma warning disable CS1591
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.SqlServer.Internal;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.SqlServer
{
    /// <summary>
    /// Links this connection type to SqlProviderInfo, which supplies its names, flags and
    /// SQL-building delegates.
    /// </summary>
    [ProviderInfoAttributeAttribute(typeof(SqlProviderInfo))]
    public class GcSqlConnection : DbConnectionWrap<SqlConnection, SqlCommand, SqlParameter>, IGetUnifiedSchema, IGetDatabases
    {
        public GcSqlConnection()
        {
        }

        public GcSqlConnection(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Opens the connection if it is not already open and leaves it open afterwards; the
        /// database name is read from the first column of each row of the "Databases" schema
        /// collection.
        /// </summary>
        public string[] GetDatabases()
        {
            var result = new List<string>();

            if (State != ConnectionState.Open)
                Open();

            var databases = GetSchema("Databases");
            foreach (var x in databases.Rows)
            {
                result.Add((x as DataRow).ItemArray[0].ToString());
            }

            return result.ToArray();
        }

        protected override DbCommandWrap<SqlConnection, SqlCommand, SqlParameter> CreateDbCommandWrap()
        {
            return new GcSqlCommand(this);
        }

        protected override SqlConnection CreateInnerConnection()
        {
            return new SqlConnection();
        }

        protected override SqlConnection CreateInnerConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        public override bool EnableReaderCache
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// With no arguments this asks for the "tables" collection, and every overload ends up in
        /// the two-argument form, with null meaning no restrictions.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema()
        {
            return (this as IGetUnifiedSchema).GetSchema("tables");
        }

        /// <summary>
        /// 通过 GetSchema 的 "元数据集合" 获取指定的架构信息
        /// </summary>
        /// <param name="collectionName">集合名称,可以为 MetaDataCollections DataTable 中的值(Collection),建议使用 IGetUnifiedSchema 中定义的值</param>
        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return (this as IGetUnifiedSchema).GetSchema(collectionName, null);
        }

        /// <summary>
        /// 通过 GetSchema 的 "元数据集合" 获取指定的架构信息
        /// </summary>
        /// <param name="collectionName">集合名称,可以为 MetaDataCollections DataTable 中的值(Collection),建议使用 IGetUnifiedSchema 中定义的值</param>
        /// <param name="restrictionValues">筛选条件</param>
        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            var unifier = new SqlSchemaUnifier();
            return unifier.UnifySchema(this, collectionName, restrictionValues);
        }
		
        /// <summary>
        /// Any exception from Close is swallowed so that disposing does not throw; a connection
        /// that is already closed is left untouched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (UnderlyingConnection != null && UnderlyingConnection.State != ConnectionState.Closed)
            {
                try { UnderlyingConnection.Close(); } catch { }
            }
        }
    }

    public class GcSqlCommand : DbCommandWrap<SqlConnection, SqlCommand, SqlParameter>
    {
        public GcSqlCommand()
        {
        }

        internal GcSqlCommand(GcSqlConnection connection) : base(connection)
        {

        }

        protected override bool NeedArrayParameterConversion => true;

        /// <summary>
        /// A new SqlProviderInfo is created on each access.
        /// </summary>
        protected override ProviderInfoBase ProviderInfo => new Internal.SqlProviderInfo();

        protected override SqlCommand CreateInnerCommand(SqlConnection connection)
        {
            return connection.CreateCommand();
        }

        protected override SqlParameter CreateInnerParameter(Common.Parameter.GCDbParameter genericParameter)
        {
            var param = this.UnderlyingCommand.CreateParameter();
            // Any leading '@' is trimmed before the name goes to the provider's quote delegate,
            // and Item2 of its result becomes the parameter name; for "@id" the delegate gets
            // "id". Only the value is copied from the generic parameter.
            param.ParameterName = new SqlProviderInfo().FuncQuoteParameter.Invoke(genericParameter.ParameterName.TrimStart('@')).Item2;
            param.Value = genericParameter.Value;
            return param;
        }

        /// <summary>
        /// Built once for the type and shared by all commands; the converter uses each column's
        /// type name to pick an accessor through FindMapping.
        /// </summary>
        private static Func<DbDataReader, DbDataReader> _dbDataReaderConverter = DbDataReaderConverter.CreateDbDataReaderConverter<SqlDataReader>(name => SqlServerDataTypeMappings.FindMapping(name));

        protected override DbDataReader ConvertDbDataReader(DbDataReader innercommandDataReader)
        {
            return _dbDataReaderConverter.Invoke(innercommandDataReader);
        }
    }
}
