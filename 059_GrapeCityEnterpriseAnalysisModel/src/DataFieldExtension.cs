/*
 * Splits dot-separated names and picks their first or last non-empty segment, which reduces a data
 * field's name or alias to its final part.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    static class DataFieldExtension
    {
        internal static string ShortAlias(this DataField f)
        {
            return LastName(f.Alias);
        }

        internal static string ShortName(this DataField f)
        {
            return LastName(f.Name);
        }

        internal static string FirstName(this string names)
        {
            // For "a.b.c" this yields "a", and LastName yields "c". Empty segments are dropped, so
            // an input made only of dots yields null.
            return names.Split('.', System.StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        }

        internal static string LastName(this string names)
        {
            return names.Split('.', System.StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
        }
    }
}
