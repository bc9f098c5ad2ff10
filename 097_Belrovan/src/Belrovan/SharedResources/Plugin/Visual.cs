using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Belrovan.SharedResources.Plugin;

/// <summary>
/// Settings of a custom visual document, stored in the "sharedResources_Visual" collection
/// (columns added over time by the Migration classes: VisualType, VisualId/VisualVersion,
/// Certified, AuthRequired).
/// </summary>
public class Visual
{
    [Index(false), Required] public string DocumentId { get; set; }

    public string Name { get; set; }

    public string DisplayName { get; set; }

    public string Icon { get; set; }

    public string IconCss { get; set; }

    public string Configuration { get; set; }

    public string VisualType { get; set; }

    public string VisualId { get; set; }

    public string VisualVersion { get; set; }

    public bool? Certified { get; set; }

    public bool? AuthRequired { get; set; }

    /// <summary>
    /// Id, version, name and configuration, as the licence lookup takes them.
    /// </summary>
    public void Deconstruct(out string visualId, out string visualVersion, out string name, out string configuration)
    {
        visualId = VisualId;
        visualVersion = VisualVersion;
        name = Name;
        configuration = Configuration;
    }
}
