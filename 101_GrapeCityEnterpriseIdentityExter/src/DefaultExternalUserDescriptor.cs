/*
 * Holds the id, name and provider of an external user, set once through the constructor and
 * exposed through read-only properties; values are stored exactly as given, null included.
 */
namespace GrapeCity.Enterprise.Identity.ExternalIdentityProvider
{
    public class DefaultExternalUserDescriptor : IExternalUserDescriptor
    {
        private readonly string _id;
        private readonly string _name;
        private readonly string _provider;

        public DefaultExternalUserDescriptor(string id, string name, string provider)
        {
            _id = id;
            _name = name;
            _provider = provider;
        }

        public string ExternalUserId => _id;
        public string ExternalUserName => _name;
        public string ExternalProvider => _provider;
    }
}
