namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// A custom visual licence picked for import: the custom visual id and version.
    /// </summary>
    public class CVLicenseImportInfo
    {
        public string Id { get; set; }

        public string Version { get; set; }
    }
}
