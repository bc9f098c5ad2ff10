namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration
{
    /// <summary>
    /// One step of the document format chain: takes a document of a version in MigratesFrom and
    /// returns it in Version.
    /// </summary>
    public interface IDocumentMigrator
    {
        string Version { get; }

        List<string> MigratesFrom { get; }

        object Migrate(dynamic doc);
    }
}
