/*
 * An external user: its identity and context values, plus email and mobile number.
 */
namespace GrapeCity.Enterprise.Identity.ExternalIdentityProvider
{
    public interface IExternalUser : IExternalUserDescriptor, IExternalUserContext
    {
        string ExternalUserEmail { get; }

        string ExternalUserMobile { get; }
    }
}
