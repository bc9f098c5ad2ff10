/*
 * Declares a four-member internal enum whose first member, None, is its default value.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    internal enum Spt
    {
        None,
        True,
        False,
        Any,
    }
}
