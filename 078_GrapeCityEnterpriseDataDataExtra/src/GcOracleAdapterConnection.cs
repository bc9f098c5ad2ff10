/*
 * The public connection for the adapter wraps an OracleAdapterConnectionImpl through the generic
 * connection wrapper and hands out GcOracleAdapterCommand instances bound to itself. The inner
 * connection is built with or without a connection string, matching the constructor that was
 * called. The explicit IGetUnifiedSchema members route each schema request to the base wrapper's
 * GetSchema. Code that holds the connection only as IGetUnifiedSchema therefore gets the same
 * tables as calling GetSchema directly.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Oracle;
using System.Data;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle
{
    ///<inheritdoc cref="GrapeCity.Enterprise.Data.DataSource.Oracle.GcOracleConnection"/>
    [ProviderInfoAttribute(typeof(OracleAdapterProviderInfo))]
    public class GcOracleAdapterConnection :
    DbConnectionWrap<
    OracleAdapterConnectionImpl,
    OracleAdapterCommandImpl,
    GCDbParameter>,
    IGetUnifiedSchema
    {
        ///<inheritdoc cref="GrapeCity.Enterprise.Data.DataSource.Oracle.GcOracleConnection.GcOracleConnection"/>
        public GcOracleAdapterConnection()
        {
        }

        ///<inheritdoc cref="GrapeCity.Enterprise.Data.DataSource.Oracle.GcOracleConnection.GcOracleConnection(string)"/>
        public GcOracleAdapterConnection(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Passing this connection binds each new command to it from the moment it is created.
        /// </summary>
        protected override DbCommandWrap<
                        OracleAdapterConnectionImpl,
                        OracleAdapterCommandImpl,
                        GCDbParameter>
                        CreateDbCommandWrap() => new GcOracleAdapterCommand(this);

        protected override OracleAdapterConnectionImpl CreateInnerConnection()
                    => new OracleAdapterConnectionImpl();

        /// <summary>
        /// The string goes to the inner connection. That connection opens a configured
        /// GcOracleConnection with it, or a bare one when the string is null or empty.
        /// </summary>
        protected override OracleAdapterConnectionImpl CreateInnerConnection(string connectionString)
            => new OracleAdapterConnectionImpl(connectionString);
        DataTable IGetUnifiedSchema.GetSchema() => base.GetSchema();
            /// <summary>
            /// The single-name overload passes null restrictions, which means no filter, rather
            /// than an empty array.
            /// </summary>
            DataTable IGetUnifiedSchema.GetSchema(string collectionName) => base.GetSchema(collectionName, null);
            DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) => base.GetSchema(collectionName, restrictionValues);
    }
}
