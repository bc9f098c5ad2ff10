/*
 * A storage model with a required document id and a projection that defaults to Mercator.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Belrovan.SharedResources.Plugin;

public class GeoJson
{
    [Index(false), Required] public string DocumentId { get; set; }

    public string Projection { get; set; } = "Mercator";
}
