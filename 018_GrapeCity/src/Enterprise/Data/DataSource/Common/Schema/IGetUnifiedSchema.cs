/*
 * Returns schema metadata as a DataTable through three overloads: all, by collection, and by
 * collection with restrictions.
 */
using System.Data;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Schema
{
    public interface IGetUnifiedSchema
    {
        DataTable GetSchema();
        DataTable GetSchema(string collectionName);
        DataTable GetSchema(string collectionName, string[] restrictionValues);
    }
}
