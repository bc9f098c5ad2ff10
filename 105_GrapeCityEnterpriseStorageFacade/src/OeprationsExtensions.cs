using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Facade
{
    public static class OeprationsExtensions
    {
        public static string ToStringValue(this Operations operations)
        {
            // Flag names are joined with commas and no spaces, for example "Read,Update". Zero
            // gives an empty string.
            return string.Join(",",YieldNames(operations));
        }

        private static IEnumerable<string>YieldNames(Operations operations)
        {
            // Goes through declared members in enum value order. A value that is not declared
            // contributes nothing.
            foreach (Operations current in System.Enum.GetValues(typeof(Operations)))
            {
                // Zero is skipped because every mask contains it. Combined members whose bits are
                // all set are listed as well as their parts.
                if (current != 0 && (operations & current) == current)
                {
                    yield return current.ToString();
                }
            }
        }
        
    }
}
