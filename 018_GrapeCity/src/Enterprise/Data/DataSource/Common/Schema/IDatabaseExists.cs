/*
 * Checks whether the implementer's database exists.
 */
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Schema
{
    public interface IDatabaseExists
    {
        bool Exists();
    }
}
