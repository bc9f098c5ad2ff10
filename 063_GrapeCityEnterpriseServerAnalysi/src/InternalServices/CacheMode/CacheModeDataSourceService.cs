/*
 * Plain data holders describing cached metadata as a tree: a MonetDbNode with its schemas, each
 * schema with its tables, and each table with its column names. They carry no logic.
 */
using System.Collections.Generic;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    internal class CacheModeMeta
    {
        public MonetDbNode Node { get; set; }
        public List<CacheModeSchemaMeta> Schemas { get; set; }
    }

    internal class CacheModeSchemaMeta
    {
        public string Name { get; set; }
        public List<CacheModeTableMeta> Tables { get; set; }
    }

    internal class CacheModeTableMeta
    {
        public string Name { get; set; }
        public List<CacheModeColumnMeta> Columns { get; set; }
    }

    internal class CacheModeColumnMeta
    {
        public string Name { get; set; }
    }
}
