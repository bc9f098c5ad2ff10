/*
 * Configuration binding target that pairs a client id with its allowed base addresses.
 */
namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class ClientSetting
{
    public string ClientId{ get; set; }
    public string[] AllowedUris { get; set; }
}
