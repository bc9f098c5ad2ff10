/*
 * Migrates a configuration file forward through an ordered chain of version-specific managers. The
 * source version is found by asking each manager in list order to load the file, and the first one
 * that returns a node wins. The target is located by exact version string. Each manager between
 * them, in turn, builds a fresh node and migrates it from the previous node. Only the last step
 * simplifies the result and saves it. List position is the version order that the chain relies on,
 * so entries must stay sorted oldest to newest.
 */
using ConfigMigration.Configuration;
using ConfigMigration.Configuration.V50;
using ConfigMigration.Configuration.V51;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConfigMigration
{
    public class ConfigMigrator
    {
        private readonly string _configFilePath;
        private readonly string _targetVersion;

        /// <summary>
        /// Position in this list is the migration order: index i migrates from index i-1. The first
        /// entry can only act as a source, never as a target.
        /// </summary>
        private readonly List<(string version, IConfigManager manager)> _managers = new List<(string version, IConfigManager manager)>()
        {
            // Releases 2.0-4.0 are left out of the build (their models are incomplete in the tree); 5.0 is the oldest readable file.
            ("5.0", new ConfigMigration.Configuration.V50.ConfigManager()),
            ("5.1", new ConfigMigration.Configuration.V51.ConfigManager()),
            ("6.0", new ConfigMigration.Configuration.V60.ConfigManager())
        };

        public List<string> SupportedTargetVersion
        {
            get
            {
                // Rebuilt on every access. Dropping index 0 turns ["5.0","5.1","6.0"] into
                // ["5.1","6.0"], because nothing migrates into the oldest version.
                var versions = _managers.Select(m => m.version).ToList();
                versions.RemoveAt(0);
                return versions;
            }
        }

        protected ConfigMigrator() { }

        public ConfigMigrator(string configFilePath, string targetVersion)
        {
            // Both checks run before any field is set. A target of "5.0" is rejected here because
            // it is not in SupportedTargetVersion, and matching is exact and case-sensitive.
            if (!File.Exists(configFilePath)) throw new Exception($"Config file '{configFilePath} does not exist.");
            if (!SupportedTargetVersion.Any(v => v.Equals(targetVersion))) throw new Exception($"Unsupported target version '{targetVersion}' detected.");

            this._configFilePath = configFilePath;
            this._targetVersion = targetVersion;
        }

        /// <summary>
        /// (index, configManager,configNode)
        /// </summary>
        /// <returns></returns>
        private (int index, IConfigManager configManager, IConfigNode UILMSmanager)? ResolveSourceFromCurrentConfigurationFile()
        {
            // Tries the oldest manager first, so a file that several managers can read is treated
            // as the oldest of them. Returns null when every LoadConfig returns null.
            for (int index = 0; index < _managers.Count; index++)
            {
                var manager = _managers[index].manager;
                var node = manager.LoadConfig(_configFilePath);
                if (node != null) return (index, manager, node);
            }

            return null;
        }

        private (int index, IConfigManager configManager)? GetTargetConfigManager()
        {
            // Resolves the target's list position. The constructor has already checked that the
            // version exists, so null is not expected here.
            for (int index = 0; index < _managers.Count; index++)
            {
                var tuple = _managers[index];
                if (tuple.version.Equals(_targetVersion)) return (index, tuple.manager);
            }
            return null;
        }

        /// <summary>
        /// Create a new file includes all configuration values and default values.
        /// </summary>
        /// <param name="newFilePath">If not provided, overwrite existing file.</param>
        public void Migrate(String newFilePath = null)
        {
            var source = ResolveSourceFromCurrentConfigurationFile();
            // An unrecognized file ends the migration silently and nothing is written.
            if (source == null) return;

            var target = GetTargetConfigManager();
            if (target == null) return;

            // Seeds the chain with the tree loaded at the source version.
            IConfigNode lastNode = source.Value.UILMSmanager;

            // migrate from last version
            for (int index = source.Value.index + 1; index <= target.Value.index; index++)
            {
                // Example: a 5.0 file (index 0) with target 6.0 (index 2) runs the 5.1 step and
                // then the 6.0 step. If the source index is already at or past the target, the
                // loop body never runs and no file is saved.
                var manager = _managers[index].manager;
                // The previous node is passed as both prevNode and root, so during each step root
                // refers to the prior version's tree, not the new one.
                lastNode = manager.NewConfig().MigrateFromPrevious(lastNode, lastNode);
                if (index == target.Value.index)
                {
                    // Simplization runs once on the final node, giving a copy whose default values
                    // are nulled. The copy is written to newFilePath when one is given; otherwise
                    // it overwrites the input file.
                    lastNode = lastNode.Simplize(lastNode);
                    manager.SaveConfig(lastNode, String.IsNullOrWhiteSpace(newFilePath) ? _configFilePath : newFilePath);
                }
            }
        }


    }
}
