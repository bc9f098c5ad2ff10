/*
 * Struct holding an owner, ACL entries and custom permissions; a copy of it shares the same list
 * objects.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Controllers.GraphQl;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public struct SecurityDescriptor
    {
        public string Owner;
        public IList<AccessControlEntry> Acl;
        public IList<Storage.DocumentCustomPermission> customPermsn;
    }
}
