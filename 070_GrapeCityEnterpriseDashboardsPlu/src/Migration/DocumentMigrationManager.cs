/*
 * Brings a JSON document up to a target version and returns it deserialized as T. Migrate reads
 * the document's string "version" field, asks GetMigrationPath for a chain of migrators, and runs
 * them in order on one dynamic JObject. It then converts the result to T. If the versions already
 * match or no chain exists, the original text is deserialized unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration
{
    public class DocumentMigrationManager<T> : IDocumentMigrationManager<T>
    {
        private ILogger _logger;

        /// <summary>
        /// Candidate steps. Each migrator lists the versions it accepts in MigratesFrom and
        /// produces the version in Version.
        /// </summary>
        private List<IDocumentMigrator> _migrators = new List<IDocumentMigrator>();

        public DocumentMigrationManager(IEnumerable<IDocumentMigrator> migrators, ILogger logger)
        {
            _logger = logger;
            _migrators = migrators.ToList();
        }

        //目前只会统一最新版本的数据，所以这里只会处理正向迁移
        public T Migrate(string docJson, string targetVersion, out bool migrated)
        {
            migrated = false;
            if (string.IsNullOrEmpty(docJson))
            {
                throw new ArgumentNullException("doc");
            }
            if (string.IsNullOrEmpty(targetVersion))
            {
                throw new ArgumentNullException("targetVersion");
            }

            // The document stays a dynamic JObject so that each migrator receives the previous
            // migrator's output.
            dynamic doc = JsonConvert.DeserializeObject<JObject>(docJson);
            string currentVersion = GetCurrentVersion(doc);
            if (currentVersion != targetVersion)
            {
                IList<IDocumentMigrator> migrationPath = GetMigrationPath(currentVersion, targetVersion);
                if (migrationPath.Count() > 0)
                {
                    foreach (IDocumentMigrator migrator in migrationPath)
                    {
                        doc = migrator.Migrate(doc);
                    }
                    migrated = true;
                    _logger?.LogInformation("Document migrated from {0} to {1}, through {2}", currentVersion, targetVersion, string.Join(",", migrationPath.Select(m => m.Version).ToArray()));
                    // The migrated JObject is serialized and parsed again to produce T.
                    return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(doc));
                }

                _logger?.LogInformation("Document NOT migrated from {0} to {1}", currentVersion, targetVersion);
                // No chain was found, so migrated stays false and the untouched input is returned.
                return JsonConvert.DeserializeObject<T>(docJson);
            }
            return JsonConvert.DeserializeObject<T>(docJson);
        }

        public string GetCurrentVersion(dynamic doc)
        {
            // A missing or non-string version yields an empty string, which is then matched
            // against MigratesFrom like any other version.
            if (doc.version?.Type == JTokenType.String)
                return doc.version;
            else
                return string.Empty;
        }

        public IList<IDocumentMigrator> GetMigrationPath(string currentVersion, string targetVersion)
        {
            IList<IDocumentMigrator> returnToPath = null;
            // Breadth-first search. Each queue entry pairs the migrator just reached with the
            // whole chain leading to it, so the first chain that reaches the target uses the
            // fewest steps.
            var paths = new Queue<Tuple<IDocumentMigrator, IList<IDocumentMigrator>>>();
            Tuple<IDocumentMigrator, IList<IDocumentMigrator>> path = null;

            while (true)
            {
                if (currentVersion == targetVersion)
                {
                    // If the versions match before any step, path is null and the method returns
                    // an empty list.
                    returnToPath = path?.Item2; break; //found
                }
                // Example: A goes from "1" to "2" and B goes from "2" to "3". Starting at "1" with
                // target "3", the search queues [A], then [A,B], then returns [A,B].
                var newPath = _migrators.Where(m => m.MigratesFrom.Contains(currentVersion)).ToArray();

                foreach (var p in newPath)
                {
                    paths.Enqueue(new Tuple<IDocumentMigrator, IList<IDocumentMigrator>>(p, ((path?.Item2 ?? new IDocumentMigrator[] { }).Concat(new IDocumentMigrator[] { p })).ToList()));
                }
                if (paths.Count == 0)
                {
                    _logger?.LogWarning("No migration path found from {0} to {1}.", currentVersion, targetVersion);
                    break; //not found
                }

                path = paths.Dequeue();
                currentVersion = path.Item1.Version;

            }
            return returnToPath ?? new List<IDocumentMigrator>();
        }

    }
}
