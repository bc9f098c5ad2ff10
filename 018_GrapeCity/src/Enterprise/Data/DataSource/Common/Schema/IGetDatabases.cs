/*
 * Returns the names of databases as a string array.
 */
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Schema
{
    public interface IGetDatabases
    {
        string[] GetDatabases();
    }
}
