/*
 * Inner Kingbase connection for the adapter: it wraps a KdbndpConnection, creates
 * KingbaseAdapterCommandImpl commands bound to itself, and answers unified schema requests by
 * running KingbaseSchemaUnifier over the wrapped Kdbndp connection.
 */
using System.Data;
using System.Data.Common;
using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using Kdbndp;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Internal
{
    public class KingbaseAdapterConnectionImpl : AdapterConnectionBase<KingbaseAdapterConnectionImpl>
    {
        #region ctor

        public KingbaseAdapterConnectionImpl()
        {
        }

        public KingbaseAdapterConnectionImpl(string connectionString)
            : base(connectionString)
        {
        }
        #endregion

        protected override DbConnection CreateInnerConnection(string connectionString)
        {
            // A null or empty string gives a connection with no connection string, so the empty
            // value is never passed to Kdbndp.
            if (string.IsNullOrEmpty(connectionString))
                return new KdbndpConnection();
            else
                return new KdbndpConnection(connectionString);
        }


        protected override DbCommand CreateDbCommand()
        {
            return new KingbaseAdapterCommandImpl(this);
        }

        protected override DataTable GetInnertUnifiedSchema(string collectionName, string[] restrictionValues)
        {
            // A new unifier is created per request; it reads from InnerConnection and may open it
            // for the column-description query.
            return new KingbaseSchemaUnifier().UnifySchema(InnerConnection, collectionName, restrictionValues);
        }
    }
}
