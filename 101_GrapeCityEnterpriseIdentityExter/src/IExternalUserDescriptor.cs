/*
 * Identifies an external user by id and name within a named provider.
 */
namespace GrapeCity.Enterprise.Identity.ExternalIdentityProvider
{
    public interface IExternalUserDescriptor
    {
        string ExternalUserId { get; }

        string ExternalUserName { get; }

        string ExternalProvider { get; }
    }
}
