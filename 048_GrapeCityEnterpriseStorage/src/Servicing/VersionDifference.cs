/*
 * A data carrier for one plugin's version change. The old version is nullable, and
 * ModelDifferences pairs two optional model structures, starting as an empty list.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class VersionDifference
    {
        public string PluginName { get; set; }

        public int? OldVersion { get; set; }

        public int NewVersion { get; set; }

        public ModelMigrationOperation Operation { get; set; }

        public List<(ModelStructure?, ModelStructure?)> ModelDifferences { get; set; } = new List<(ModelStructure?, ModelStructure?)>();
    }
}
