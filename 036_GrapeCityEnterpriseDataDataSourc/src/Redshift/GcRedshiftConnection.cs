/*
 * Redshift connection that keeps all Postgres connection behaviour except unified schema lookups,
 * which go to RedshiftSchemaUnifier. Redeclaring IGetUnifiedSchema lets it replace only the
 * three-argument GetSchema. The inherited shorter overloads still reach this method through their
 * interface cast.
 */
using System.Data;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Postgres;
using GrapeCity.Enterprise.Data.DataSource.Redshift.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Redshift
{
    /// <summary>
    /// Redshift connection.
    /// </summary>
    [ProviderInfoAttribute(typeof(RedshiftProviderInfo))]
    public class GcRedshiftConnection : GcPostgresConnection, IGetUnifiedSchema
    {
        public GcRedshiftConnection()
        { }
        public GcRedshiftConnection(string connectionString) : base(connectionString)
        { }
        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return new RedshiftSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);
        }
    }
}
