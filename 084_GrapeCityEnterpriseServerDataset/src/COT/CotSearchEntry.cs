/*
 * A storage record that links a dataset and tenant pair to its CotKey, its RunningCotKey and a
 * CanRead flag.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Dataset.COT;

/// <summary>
/// The unique composite index allows at most one search entry for each DatasetId and TenantId pair.
/// </summary>
[CompositeIndex(isUnique: true, "DatasetId", "TenantId")]
public class CotSearchEntry : ICloneable
{
    [Required]
    public string? DatasetId { get; set; }
    public string? TenantId { get; set; }
    public string? TenantContextValue { get; set; }
    public string? CotKey { get; set; }
    [Required]
    public string? RunningCotKey { get; set; }
    public bool CanRead { get; set; }

    public object Clone()
    {
        return new CotSearchEntry
            {DatasetId = DatasetId, TenantId = TenantId, TenantContextValue = TenantContextValue, CotKey = CotKey, RunningCotKey = RunningCotKey, CanRead = CanRead};
    }
}
