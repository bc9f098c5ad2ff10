namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration
{
    /// <summary>
    /// Brings a stored document up to a target version through the registered migrators.
    /// </summary>
    public interface IDocumentMigrationManager<T>
    {
        T Migrate(string docJson, string targetVersion, out bool migrated);

        string GetCurrentVersion(dynamic doc);

        IList<IDocumentMigrator> GetMigrationPath(string currentVersion, string targetVersion);
    }
}
