using ServiceMonitor.Entities;
using ServiceMonitor.Events;
using ServiceMonitor.Utils;

namespace ServiceMonitor.Services;

/// <summary>
/// Makes sure the primary's node list holds this node and the server's client node, each with a
/// secret. A secret made here is announced so that it is written back to Cyravex.conf.
/// </summary>
public class JsonInitialization
{
    private readonly INodeDao _nodeDao;

    public JsonInitialization(INodeDao nodeDao)
    {
        _nodeDao = nodeDao;
    }

    public void Init()
    {
        var config = ConfigManager.ServicesConfig;

        var primary = _nodeDao.GetPrimaryNode();
        if (primary == null)
        {
            var secret = string.IsNullOrEmpty(config.Cluster.Secret) ? Guid.NewGuid().ToString("N") : config.Cluster.Secret;
            _nodeDao.Add(new Node { Name = Environment.MachineName, Role = "primary", Host = config.Cluster.Host, Port = config.Cluster.Port, Secret = secret, Status = "Up" });
            if (secret != config.Cluster.Secret) SecretSaveEvent.GetSingleton().Raise("primary", secret);
        }
        else if (primary.Host != config.Cluster.Host || primary.Port != config.Cluster.Port)
        {
            primary.Host = config.Cluster.Host;
            primary.Port = config.Cluster.Port;
            _nodeDao.Update(primary);
        }

        var server = config.Services?.Server;
        var client = _nodeDao.GetClientNode();
        if (server != null && client == null)
        {
            var secret = string.IsNullOrEmpty(server.ServerCluster?.Secret) ? Guid.NewGuid().ToString("N") : server.ServerCluster.Secret;
            _nodeDao.Add(new Node { Name = server.Name, Role = "client", Host = server.ServerCluster?.Host, Port = server.ServerCluster?.Port, Secret = secret });
            if (secret != server.ServerCluster?.Secret) SecretSaveEvent.GetSingleton().Raise("client", secret);
        }
        else if (server != null && string.IsNullOrEmpty(server.ServerCluster?.Secret))
        {
            // A conf without the server's secret (written anew) takes the one the node list holds.
            SecretSaveEvent.GetSingleton().Raise("client", client.Secret);
        }
    }
}
