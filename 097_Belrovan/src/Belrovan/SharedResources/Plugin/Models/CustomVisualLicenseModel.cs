/*
 * The shape of a custom visual license as JSON, with lowercase names set by attributes. The
 * license type is a plain string, and CVLicenseType gives its two known values.
 */
using System.Text.Json.Serialization;

namespace Belrovan.SharedResources.Plugin.Models;

public class CustomVisualLicenseModel
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }

    [JsonPropertyName("type")]
    public string LicenseType { get; set; }

    [JsonPropertyName("status")]
    public CVLicenseStatus LicenseStatus { get; set; }
}

public class CVLicenseType
{
    public const string Trial = "Trial";
    public const string Perpetual = "Perpetual";
}
