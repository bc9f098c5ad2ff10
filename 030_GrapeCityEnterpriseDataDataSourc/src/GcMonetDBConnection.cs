/*
 * Wraps a MonetConnection as the MonetDB data source connection. The wrapper builds the inner
 * MonetConnection through one of two factory overrides, hands out GcMonetDBCommand objects bound
 * to itself, and answers database and schema queries. GetDatabases runs a query over the
 * underlying connection, opening this wrapper first if it is not already open, and leaves it open
 * afterwards. Unified schema requests all funnel into MonetDBSchemaUnifier, and disposal closes
 * the inner connection.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB
{
    [ProviderInfoAttribute(typeof(MonetDBProviderInfo))]
    /// <summary>
    /// Connection implementation of MonetDB data source.
    /// </summary>
    public class GcMonetDBConnection : DbConnectionWrap<MonetConnection, MonetCommand, GCDbParameter>, IGetUnifiedSchema, IGetDatabases
    {
        /// <summary>
        /// Initializes a new instance of GcMonetDBConnection. 
        /// </summary>
        public GcMonetDBConnection()
        {
        }

        /// <summary>
        /// Initializes a new instance of GcMonetDBConnection. 
        /// </summary>
        public GcMonetDBConnection(string connectionString) : base(connectionString)
        {
        }
        /// <inheritdoc/>
        /// <remarks>
        /// This method selects 'gdk_dbname' from env().
        /// </remarks>
        public string[] GetDatabases()
        {
            List<string> result = new List<string>();
            // Any state other than Open, including Closed, triggers Open, so callers need not open
            // first; the connection is not closed again afterwards.
            if (this.State != ConnectionState.Open)
            {
                this.Open();
            }
            using (var cmd = UnderlyingConnection.CreateCommand())
            {
                // Reads the gdk_dbname entry from the env() table function; each matching row's
                // value becomes one element of the returned array.
                cmd.CommandText = "select value from env() where name='gdk_dbname'";
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // NULL values are skipped so they do not reach the returned array.
                        if (!reader.IsDBNull(0))
                            result.Add(reader[0] as string);
                    }
                }
            }
            return result.ToArray();
        }

        /// <inheritdoc/>
        protected override DbCommandWrap<MonetConnection, MonetCommand, GrapeCity.Enterprise.Data.DataSource.Common.Parameter.GCDbParameter> CreateDbCommandWrap()
        {
            return new GcMonetDBCommand(this);
        }

        /// <inheritdoc/>
        protected override MonetConnection CreateInnerConnection()
        {
#pragma warning disable CS0618 // Type or member is obsolete
            return new MonetConnection(Logger);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <inheritdoc/>
        protected override MonetConnection CreateInnerConnection(string connectionString)
        {
            return new MonetConnection(connectionString);
        }

        #region Database schema

        DataTable IGetUnifiedSchema.GetSchema()
        {
            // With no collection name the request defaults to the tables collection, which then
            // flows through the two-argument overload with no restrictions.
            return ((IGetUnifiedSchema)this).GetSchema("tables");
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return new MonetDBSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);
        }

        #endregion

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (UnderlyingConnection != null && UnderlyingConnection.State != ConnectionState.Closed) {
                // Close failures are swallowed so this step does not throw during disposal; an
                // already closed inner connection is left alone.
                try {  UnderlyingConnection.Close(); } catch {}
            }
        }
    }
}
