/*
 * Public CSV connection that delegates the actual work to an inner CsvConnectionImpl created
 * through the wrapper base, and hands out GcCsvCommand wrappers bound to itself. The
 * unified-schema interface is implemented explicitly, so its GetSchema overloads are reachable
 * only through an IGetUnifiedSchema reference. Those overloads chain down to the three-argument
 * one, which delegates to CustomDataSourceSchemaUnifier.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Csv.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Csv
{
    /// <summary>
    /// 提供专用于 CSV 数据库的 <see cref="System.Data.Common.DbConnection"/>。
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    [ProviderInfoAttribute(typeof(CsvProviderInfo))]
    public class GcCsvConnection : DbConnectionWrap<CsvConnectionImpl, CsvCommandImpl, GCDbParameter>,
        IGetUnifiedSchema
    {
        /// <summary>
        /// 初始化 <see cref="GcCsvConnection"/> 的新实例。
        /// </summary>
        public GcCsvConnection()
        {
        }

        /// <summary>
        /// 初始化 <see cref="GcCsvConnection"/> 的新实例。
        /// </summary>
        public GcCsvConnection(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// 创建当前连接对应的 <see cref="System.Data.IDbCommand"/> 对象
        /// </summary>
        protected override DbCommandWrap<CsvConnectionImpl, CsvCommandImpl, GCDbParameter> CreateDbCommandWrap()
        {
            // The command's inner CsvCommandImpl comes from the inner connection's CreateCommand,
            // which throws unless that connection is in the Open state.
            return new GcCsvCommand(this);
        }

        /// <summary>
        /// Creates the inner connection.
        /// </summary>
        protected override CsvConnectionImpl CreateInnerConnection()
        {
            return new CsvConnectionImpl();
        }

        /// <summary>
        /// Creates the inner connection.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        protected override CsvConnectionImpl CreateInnerConnection(string connectionString)
        {
            // The string goes to the inner connection, whose
            // ParseExtraPropertiesFromConnectionString reads the CSV parser options and
            // column-naming mode from it.
            return new CsvConnectionImpl(connectionString);
        }

        DataTable IGetUnifiedSchema.GetSchema()
        {
            // With no collection name the "tables" collection is requested, with no restrictions,
            // through the two-argument overload.
            return ((IGetUnifiedSchema)this).GetSchema("tables");
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            // A null restriction array is passed on, which GetTablesSchema and GetColumnsSchema
            // both accept as no restriction.
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            // A new unifier is made for each call and receives this wrapper rather than the inner
            // connection.
            var schemaUnifier = new CustomDataSourceSchemaUnifier();
            return schemaUnifier.UnifySchema(this, collectionName, restrictionValues);
        }
    }
}
