/*
 * Holds which claim names an OAuth provider maps to user fields, with id, name and email preset.
 * Migration copies every field from the V32 mapping, Simplize makes a plain copy, and the node is
 * always serialized.
 */
namespace ConfigMigration.Configuration.V40
{
    public class OAuthClaimMappings : IConfigNode
    {
        public string Id { get; set; } = "id";
        public string Name { get; set; } = "name";
        public string Surname { get; set; }
        public string GivenName { get; set; }
        public string Email { get; set; } = "email";
        public string MobilePhone { get; set; }
        public string Avatar { get; set; }
        /// <summary>
        /// Every field is kept, nulls included.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            return new OAuthClaimMappings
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
            if (prevNode != null)
            {
                var mapping = prevNode as V32.OAuthClaimMappings;
                // Values are copied as they are, so a null in the old mapping replaces the preset
                // default instead of keeping it.
                Id = mapping.Id;
                Name = mapping.Name;
                Surname = mapping.Surname;
                GivenName = mapping.GivenName;
                Email = mapping.Email;
                MobilePhone = mapping.MobilePhone;
                Avatar = mapping.Avatar;
                return this;
            }
            return null;
        }
        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
    }
}
