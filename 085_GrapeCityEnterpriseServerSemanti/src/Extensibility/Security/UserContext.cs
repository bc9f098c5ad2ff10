/*
 * Abstract string lookup by key; the indexer only forwards to GetValue, while GetValues lets one
 * key yield several values.
 */
namespace GrapeCity.Enterprise.Server.Semantic.Extensibility.Security
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Extensibility", "UserContext.cs")]
    public abstract class UserContext
    {
        public abstract string[] Keys { get; }

        public string this[string key] => GetValue(key);

        public abstract string GetValue(string key);
        public abstract string[] GetValues(string key);
    }
}
