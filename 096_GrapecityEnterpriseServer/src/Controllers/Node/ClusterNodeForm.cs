/*
 * Request body for node creation and node update. Update reads only Name and Description.
 */
namespace Grapecity.Enterprise.Server.Controllers.Node
{
    public class ClusterNodeForm
    {
        public string Name;
        public string Description;
        public string Host;
        public string Port;
    }
}
