/*
 * Runs the subclass's MigrateImpl on a dynamic document, then sets the returned object's version
 * member to the subclass's Version and returns it.
 */
namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration
{
    public abstract class DocumentMigratorBase : IDocumentMigrator
    {
        public object Migrate(dynamic doc)
        {
            doc = MigrateImpl(doc);
            doc.version = Version;
            return doc;
        }

        public abstract string Version { get; }

        public abstract List<string> MigratesFrom { get; }

        protected abstract object MigrateImpl(dynamic doc);
    }
}
