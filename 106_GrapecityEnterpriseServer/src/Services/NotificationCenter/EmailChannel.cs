/*
 * Models notification channels and the contacts they can reach. ChannelType is an abstract base
 * identified by UniqueType. EmailChannel and AppChannel are sealed singletons with private
 * constructors, each exposed only through its static Instance, so every use shares one object per
 * channel. ChannelContacts groups organizations, roles and users, each with an Id and Name;
 * organizations also carry an order and a parent Id.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    public abstract class ChannelType
    {
        protected ChannelType() { }

        public abstract string UniqueType { get; }
    }
    public sealed class EmailChannel : ChannelType
    {
        private static EmailChannel _instance = new EmailChannel();

        private EmailChannel() { }

        public override string UniqueType { get { return "EmailChannel"; } }

        /// <summary>
        /// Returns the base type, so callers see only UniqueType.
        /// </summary>
        public static ChannelType Instance { get { return _instance; } }
    }

    public sealed class AppChannel : ChannelType
    {
        private static AppChannel _instance = new AppChannel();

        private AppChannel() { }

        public override string UniqueType { get { return "AppChannel"; } }

        public static ChannelType Instance { get { return _instance; } }
    }

    public class ChannelContacts
    {
        public IReadOnlyList<ContactOrganization> Organizations { get; set; }

        public IReadOnlyList<ContactRole> Roles { get; set; }

        public IReadOnlyList<ContactUser> Users { get; set; }
    }

    public class ContactOrganization
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public int Order { get; set; }

        public string ParentId { get; set; }
    }

    public class ContactRole
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class ContactUser
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
