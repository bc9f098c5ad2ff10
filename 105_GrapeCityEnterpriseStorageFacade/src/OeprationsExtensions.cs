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
            // Goes through declared values in value order. A value that is not declared
            // contributes nothing.
            var seen = new HashSet<Operations>();
            foreach (Operations current in System.Enum.GetValues(typeof(Operations)))
            {
                // A value declared under several names is written once, under its ToString name.
                if (!seen.Add(current))
                {
                    continue;
                }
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
