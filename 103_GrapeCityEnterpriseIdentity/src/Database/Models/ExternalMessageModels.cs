using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// A user an external login provider can send messages to.
    /// </summary>
    public class ExternalMessageUser
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string Avatar { get; set; }
    }

    /// <summary>
    /// A role of an external login provider's organisation.
    /// </summary>
    public class ExternalMessageRole
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// An organisation synced from an external login provider.
    /// </summary>
    public class ExternalMessageOrganization
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string ParentId { get; set; }

        public int Order { get; set; }
    }
}

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// An external login provider that sends messages, with whom it can send to.
    /// </summary>
    public class ExternalMessageProvider
    {
        public string Name { get; set; }

        public ExternalMessageRecipients Recipients { get; set; }
    }

    /// <summary>
    /// The organisations, roles and users a provider can send messages to.
    /// </summary>
    public class ExternalMessageRecipients
    {
        public List<ExternalMessageOrganization> Organizations { get; set; }

        public List<ExternalMessageRole> Roles { get; set; }

        public List<ExternalMessageUser> Users { get; set; }
    }
}
