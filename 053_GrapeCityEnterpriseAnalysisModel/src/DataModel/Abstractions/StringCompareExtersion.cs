/*
 * Case-insensitive equality using the current culture; two nulls count as equal.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions
{
    public static class StringCompareExtersion
    {
        public static bool IEquals(this string left, string right)
        {
            return string.Compare(left, right, ignoreCase: true) == 0;
        }
    }
}
