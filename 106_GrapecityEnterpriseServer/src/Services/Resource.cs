/*
 * Public-field containers: a resource's id, type, module, raw bytes and owner entity ids, plus a
 * resource-to-entity reference pair.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public class ResourceViewModel
    {
        public string ResourceId;

        public ResourceType ResourceType;

        public string Module;

        public byte[] Data;

        public string[] OwnerEntityIds;

    }

    public class ResourceReferenceViewModel
    {
        public string ResourceId;
        public string EntityId;
    }
}
