/*
 * Exposes the OData data source as a wrapper connection around an ODataConnectionImpl, which is
 * built from the same connection string and does the actual work. The wrapper hands out
 * GcODataCommand instances bound to itself. Unified schema requests go through the explicit
 * IGetUnifiedSchema overloads, and each shorter form fills in a default and calls the next longer
 * one. With no arguments the collection is "tables", and with a name alone the restriction values
 * are null. The three-argument form passes this wrapper to CustomDataSourceSchemaUnifier, which
 * builds the returned DataTable.
 */
using System.Data;
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.OData.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.OData
{
    /// <summary>
    /// Implements ODataConnection class.
    /// </summary>
    [ProviderInfoAttribute(typeof(ODataProviderInfo))]
    public class GcODataConnection : GrapeCity.Data.DataSource.Common.Abstraction.Wrappers.DbConnectionWrap<ODataConnectionImpl, ODataCommandImpl, GCDbParameter>, IGetUnifiedSchema
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GcODataConnection"/> class.
        /// </summary>
        public GcODataConnection()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GcODataConnection"/> class.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        public GcODataConnection(string connectionString)
           : base(connectionString)
        {
        }

        /// <inheritdoc/>
        protected override GrapeCity.Data.DataSource.Common.Abstraction.Wrappers.DbCommandWrap<ODataConnectionImpl, ODataCommandImpl, GCDbParameter> CreateDbCommandWrap()
        {
            // Passing this wrapper uses the internal constructor, so the new command starts out
            // attached to this connection.
            return new GcODataCommand(this);
        }

        /// <inheritdoc/>
        protected override ODataConnectionImpl CreateInnerConnection()
        {
            return new ODataConnectionImpl();
        }

        /// <inheritdoc/>
        protected override ODataConnectionImpl CreateInnerConnection(string connectionString)
        {
            return new ODataConnectionImpl(connectionString);
        }

        DataTable IGetUnifiedSchema.GetSchema()
        {
            // The cast to the interface dispatches to the explicit implementations below, so the
            // default collection also goes through the unifier.
            return ((IGetUnifiedSchema)this).GetSchema("tables");
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            // A new unifier is created on each call; nothing is cached at this level.
            return new CustomDataSourceSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);
        }
    }
}
