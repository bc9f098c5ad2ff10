using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Interfaces;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// How to map a provider's external users to local users: by hand (the pairs given), by e-mail or by mobile.
    /// </summary>
    public class MappingUserModel
    {
        public string ProviderName { get; set; }

        public UserMappingMode MappingMode { get; set; }

        public IEnumerable<ManualMappingUserModel> UserMappings { get; set; }
    }

    /// <summary>
    /// One external user (its stored id) mapped to a local user by name.
    /// </summary>
    public class ManualMappingUserModel
    {
        public string ExternalUserId { get; set; }

        public string InnerUserName { get; set; }
    }

    /// <summary>
    /// External users of a provider whose mappings are removed.
    /// </summary>
    public class DeleteUserMappingsBizModel
    {
        public string ProviderName { get; set; }

        public IEnumerable<string> ExternalUserIds { get; set; }
    }

    public class AddGroupBizModel
    {
        public string Name { get; set; }

        public string ParentGroupId { get; set; }
    }

    public class RenameGroupBizModel
    {
        public string NewName { get; set; }
    }

    public class SetParentGroupBizModel
    {
        public string ParentGroupId { get; set; }
    }

    public class OperateGroupUsersBizModel
    {
        public IEnumerable<string> UserIds { get; set; }
    }
}
