/*
 * Declares an empty sealed class with no members, state or behavior.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.DataType
{
    public sealed class CursorParameter
    {
    }
}
