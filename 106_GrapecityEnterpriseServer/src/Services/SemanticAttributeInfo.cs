/*
 * Ties a semantic attribute name and its EntitiyName to a request ID.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public class SemanticAttributeInfo
    {
        public string RequestID { get; set; }

        public string Name { get; set; }

        public string EntitiyName { get; set; }
    }
}
