/*
 * Returns false for a null meta or a null or empty schema list, and otherwise true only when the
 * schemas hold more than 2000 tables in total, so exactly 2000 gives false.
 */
using System.Linq;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;

internal static class MonetDbMetaExtensions
{
    public static bool UseStreaming(this MonetDbMeta meta)
    {
        if (meta == null || meta.Schemas == null || meta.Schemas.Length == 0) return false;

        return meta.Schemas.SelectMany(p => p.Tables).Count() > 2000;
    }
}
