/*
 * Holds one access-control entry for the GraphQL layer, together with the entry's custom document
 * permissions and the role it names.
 */
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public class AclEntryInfo
    {
        public AccessControlEntry Acl;
        public IList<DocumentCustomPermission> customPermsn;
        public RoleInfo Role;
    }

    public struct AccessControlEntry
    {
        public string Role { get; set; }
        public Operations Operations { get; set; }
    }
}
