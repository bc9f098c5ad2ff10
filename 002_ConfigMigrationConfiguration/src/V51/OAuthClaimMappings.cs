/*
 * Maps user fields to claim names from an OAuth provider, with defaults for id, name and email and
 * none for the other fields. MigrateFromPrevious copies every field from a V50 mapping, nulls
 * included, so a null there replaces a default. Simplize copies every field without dropping
 * defaults, and NeedSerialize is always true, so the whole mapping is always written.
 */
namespace ConfigMigration.Configuration.V51
{
    public class OAuthClaimMappings : IConfigNode
    {
        public string Id { get; set; } = "id";
        public string Name { get; set; } = "name";
        public string Email { get; set; } = "email";

        public string Surname { get; set; }
        public string GivenName { get; set; }
        public string MobilePhone { get; set; }
        public string Avatar { get; set; }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new OAuthClaimMappings()
            {
                Id = Id,
                Name = Name,
                Surname = Surname,
                GivenName = GivenName,
                Email = Email,
                MobilePhone = MobilePhone,
                Avatar = Avatar
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.OAuthClaimMappings prev)
            {
                Id = prev.Id;
                Name = prev.Name;
                Surname = prev.Surname;
                GivenName = prev.GivenName;
                Email = prev.Email;
                MobilePhone = prev.MobilePhone;
                Avatar = prev.Avatar;

                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root) => true;
    }
}
