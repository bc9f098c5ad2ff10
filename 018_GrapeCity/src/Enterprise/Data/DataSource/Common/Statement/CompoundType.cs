/*
 * Distinguishes UNION, which removes duplicate rows, from UNION ALL.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Statement
{
    public enum CompoundType
    {
        Union,
        UnionAll
    }
}
