/*
 * Public connection wrapper for the Kingbase adapter. It builds a KingbaseAdapterConnectionImpl as
 * its inner connection, with or without a connection string, and hands out
 * GcKingbaseAdapterCommand objects bound to itself. It also exposes the unified schema interface,
 * whose three explicit overloads only forward to this connection's own GetSchema overloads.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase
{
    /// <summary>
    /// This Type is used to wrap Kingbase Adapter Connection.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [ProviderInfoAttribute(typeof(KingbaseAdapterProviderInfo))]
    public class GcKingbaseAdapterConnection
        : DbConnectionWrap<KingbaseAdapterConnectionImpl, KingbaseAdapterCommandImpl, GCDbParameter>,
            IGetUnifiedSchema
    {
        /// <summary>
        /// Create an instance of <see cref="GcKingbaseAdapterConnection"/>.
        /// </summary>
        public GcKingbaseAdapterConnection()
        {
        }

        /// <summary>
        /// Create an instance of <see cref="GcKingbaseAdapterConnection"/>.
        /// </summary>
        public GcKingbaseAdapterConnection(string connectionString)
            : base(connectionString)
        {
        }

        protected override DbCommandWrap<KingbaseAdapterConnectionImpl, KingbaseAdapterCommandImpl, GCDbParameter>
            CreateDbCommandWrap()
        {
            // Passing this wrapper ties each new command to this connection.
            return new GcKingbaseAdapterCommand(this);
        }

        protected override KingbaseAdapterConnectionImpl CreateInnerConnection()
        {
            return new KingbaseAdapterConnectionImpl();
        }

        protected override KingbaseAdapterConnectionImpl CreateInnerConnection(string connectionString)
        {
            return new KingbaseAdapterConnectionImpl(connectionString);
        }

        /// <summary>
        /// With no collection named, the unified schema defaults to the list of tables.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema()
        {
            return GetSchema("tables");
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            // Passes null as the restriction array; KingbaseSchemaUnifier's column-description
            // query adds no filters for a null array.
            return GetSchema(collectionName, null);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return GetSchema(collectionName, restrictionValues);
        }
    }
}
