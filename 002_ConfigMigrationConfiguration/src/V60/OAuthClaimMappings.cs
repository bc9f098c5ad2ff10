
/*
 * Maps OAuth user-info fields onto claim names, with id, name and email preset. Migration copies
 * all seven fields from a V51 node, simplification makes a full copy without dropping defaults,
 * and the node always asks to be written.
 */
namespace ConfigMigration.Configuration.V60
{
    public class OAuthClaimMappings:IConfigNode
    {
        /// <summary>
        /// Id映射字段
        /// </summary>
        public string Id { get; set; } = "id";

        /// <summary>
        /// Name映射字段
        /// </summary>
        public string Name { get; set; } = "name";
        
        /// <summary>
        /// Surname映射字段
        /// </summary>
        public string Surname { get; set; }
        
        /// <summary>
        /// GivenName映射字段，非空
        /// </summary>
        public string GivenName { get; set; }
        
        /// <summary>
        /// Email映射字段
        /// </summary>
        public string Email { get; set; } = "email";
        
        /// <summary>
        /// MobilePhone映射字段，非空
        /// </summary>
        public string MobilePhone { get; set; }
        
        /// <summary>
        /// Avatar映射字段，非空
        /// </summary>
        public string Avatar { get; set; }
        

        public IConfigNode Simplize(IConfigNode root)
        {
            // Every field is copied as is, since NeedSerialize is always true and no field is
            // compared against its preset.
            var node = new OAuthClaimMappings()
                {Id = Id, Name = Name, Surname = Surname, GivenName = GivenName,Email = Email, MobilePhone = MobilePhone, Avatar = Avatar};
            return node;
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is Configuration.V51.OAuthClaimMappings node)
            {
                // Copies straight across, so a null V51 field replaces the preset default with
                // null.
                Id = node.Id;
                Name = node.Name;
                Surname = node.Surname;
                GivenName = node.GivenName;
                Email = node.Email;
                MobilePhone = node.MobilePhone;
                Avatar = node.Avatar;
                return this;
            }

            // Any other input, including null, yields null, which OAuthConfig then stores as its
            // ClaimMappings.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
    }
}
