/*
 * Wraps a MongoDB connection: it builds the inner connection, with or without a connection string,
 * and hands out GcMongoDBCommand objects bound to itself. Schema requests through
 * IGetUnifiedSchema all funnel into one overload. The parameterless form asks for "tables", the
 * one-argument form passes null restrictions, and the last form hands this connection to
 * MongoDBSchemaUnifier.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal;
using System.Data;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB
{
    /// <summary>
    /// Links this connection type to MongoDBProviderInfo, the same provider info the command
    /// reports.
    /// </summary>
    [ProviderInfoAttribute(typeof(MongoDBProviderInfo))]
    public class GcMongoDBConnection : DbConnectionWrap<
        Internal.MongoDBConnectionImpl,
        Internal.MongoDBCommandImpl,
        GCDbParameter>, IGetUnifiedSchema
    {
        #region Constructors
        public GcMongoDBConnection() : base()
        {
        }

        public GcMongoDBConnection(string connectionString) : base(connectionString)
        {
        }

        #endregion

        #region Inner Objects

        protected override DbCommandWrap<MongoDBConnectionImpl, MongoDBCommandImpl, GCDbParameter> CreateDbCommandWrap()
        {
            // Commands are bound to this connection so they can reach its underlying connection,
            // as the native query path in the command does.
            return new GcMongoDBCommand(this);
        }

        protected override MongoDBConnectionImpl CreateInnerConnection()
        {
            return new MongoDBConnectionImpl();
        }

        protected override MongoDBConnectionImpl CreateInnerConnection(string connectionString)
        {
            return new MongoDBConnectionImpl(connectionString);
        }

        #endregion

        #region schema

        DataTable IGetUnifiedSchema.GetSchema()
        {
            return ((IGetUnifiedSchema)this).GetSchema("tables");
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            return ((IGetUnifiedSchema)this).GetSchema(collectionName, null);
        }

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            // A new unifier is made on each call, so the connection keeps no schema state.
            var unifier = new MongoDBSchemaUnifier();
            var connection = this as DbConnection;
            return unifier.UnifySchema(connection, collectionName, restrictionValues);
        }

        #endregion
    }

}
