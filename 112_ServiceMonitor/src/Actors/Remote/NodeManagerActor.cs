using Akka.Actor;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using ServiceMonitor.Actors.Local;
using ServiceMonitor.Entities;
using ServiceMonitor.Services;
using ServiceMonitor.Utils;
using SharedMessages.Actors.ErrorCode;
using SharedMessages.Actors.SerializationData;
using SharedMessages.Metrics;

namespace ServiceMonitor.Actors.Remote
{
    /// <summary>
    /// The primary's node registry ("/user/Agent"): adds, changes, lists and removes the cluster's
    /// nodes, hands out their settings, logs and metrics, and applies settings to every node.
    /// </summary>
    public class NodeManagerActor : ReceiveActor
    {
        public const string Path = "Agent";

        private readonly INodeDao _nodeDao;
        private readonly IServiceProvider _serviceProvider;

        public NodeManagerActor(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _nodeDao = serviceProvider.GetRequiredService<INodeDao>();

            Receive<CreateAgent>(msg => Sender.Tell(Create(msg)));
            Receive<UpdateAgent>(msg => Sender.Tell(Update(msg)));
            Receive<GetAgent>(msg =>
            {
                var node = _nodeDao.GetById(msg.Id);
                Sender.Tell(node == null ? Error<NodeData>(AgentManageMentErrorCode.Entity_Is_Not_Found) : new Result<NodeData> { Data = ToNodeData(node) });
            });
            Receive<GetAgents>(msg =>
            {
                var nodes = msg.AgentIds == null || msg.AgentIds.Count == 0 ? _nodeDao.GetAll() : _nodeDao.GetByIds(msg.AgentIds);
                Sender.Tell(new Result<IList<NodeData>> { Data = nodes.Select(ToNodeData).ToList() });
            });
            Receive<GetAgentsByRoles>(msg =>
            {
                var nodes = _nodeDao.GetByRoles((msg.Roles ?? new List<string>()).ToArray());
                Sender.Tell(new Result<IList<NodeData>> { Data = nodes.Select(ToNodeData).ToList() });
            });
            Receive<RemoveAgent>(msg => Sender.Tell(Remove(msg.Id)));
            Receive<ResetSecret>(msg => Sender.Tell(ResetSecret(msg.Id)));
            Receive<GlobalConfiguration>(msg => Sender.Tell(ApplyToAllNodes(msg.Configs)));
            Receive<GetAgentsMetrics>(msg => Sender.Tell(GetMetrics(msg)));
            Receive<GetLogs>(msg =>
            {
                var node = msg.NodeData?.Id == null ? null : _nodeDao.GetById(msg.NodeData.Id);
                if (node == null || IsLocal(node)) LogPackage.Reply(msg, Sender, Context);
                // The server's client node runs no monitor to pack logs; the asker leaves it out.
                else if (node.Role == "client") Sender.Tell(Error<Pushed<Akka.Streams.ISourceRef<Akka.IO.ByteString>>>(AgentManageMentErrorCode.Source_Is_Not_Avaliable));
                else Context.ActorSelection(RemotePath(node, ServiceControlActor.Path)).Tell(msg, Sender);
            });
        }

        private static Result<T> Error<T>(string code, string message = null)
        {
            return new Result<T> { Success = false, Errors = { new ResultError { ErrorCode = code, ErrorMessage = message } } };
        }

        public static bool IsLocal(Node node)
        {
            var cluster = ConfigManager.ServicesConfig.Cluster;
            return node.Role == "primary" || node.Host == cluster.Host && node.Port == cluster.Port;
        }

        public static string RemotePath(Node node, string actor) => $"akka.tcp://GrapecityCyravex@{node.Host}:{node.Port}/user/{actor}";

        private NodeData ToNodeData(Node node)
        {
            return new NodeData
            {
                Id = node.Id,
                Name = node.Name,
                Description = node.Description,
                Role = node.Role,
                Host = node.Host,
                Port = node.Port,
                Status = node.Status,
                CreateDate = node.CreateDate,
                LastModifyDate = node.LastModifyDate,
                Services = node.Role == "primary" ? ServiceControlActor.GetInstalledServices() : null
            };
        }

        private Result<NodeData> Create(CreateAgent msg)
        {
            if (string.IsNullOrWhiteSpace(msg.Name)) return Error<NodeData>(AgentManageMentErrorCode.Name_Is_Invalid);
            if (_nodeDao.GetByName(msg.Name) != null) return Error<NodeData>(AgentManageMentErrorCode.Name_Had_Be_Existed);
            var node = _nodeDao.Add(new Node
            {
                Name = msg.Name,
                Description = msg.Description,
                Host = msg.Host,
                Port = msg.Port,
                Role = "secondary",
                Secret = Guid.NewGuid().ToString("N"),
                Status = "Down"
            });
            var data = ToNodeData(node);
            data.Secret = node.Secret;
            // The new node's settings file: its own address and secret, pointing at this primary.
            data.Configuration = new Dictionary<string, object> { ["Cyravex.conf"] = ConfigManager.CreateNewEmptyConfigByNode(data) };
            Log.Information($"Node '{node.Name}' ({node.Host}:{node.Port}) was added.");
            return new Result<NodeData> { Data = data };
        }

        private Result<NodeData> Update(UpdateAgent msg)
        {
            var node = msg.Node?.Id == null ? null : _nodeDao.GetById(msg.Node.Id);
            if (node == null) return Error<NodeData>(AgentManageMentErrorCode.Entity_Is_Not_Found);
            if (string.IsNullOrWhiteSpace(msg.Node.Name)) return Error<NodeData>(AgentManageMentErrorCode.Name_Is_Invalid);
            var sameName = _nodeDao.GetByName(msg.Node.Name);
            if (sameName != null && sameName.Id != node.Id) return Error<NodeData>(AgentManageMentErrorCode.Name_Had_Be_Existed);
            node.Name = msg.Node.Name;
            node.Description = msg.Node.Description;
            if (node.Role == "secondary")
            {
                node.Host = msg.Node.Host ?? node.Host;
                node.Port = msg.Node.Port ?? node.Port;
            }
            return new Result<NodeData> { Data = ToNodeData(_nodeDao.Update(node)) };
        }

        private Result<bool> Remove(string id)
        {
            if (string.IsNullOrEmpty(id)) return Error<bool>(AgentManageMentErrorCode.Id_Should_Not_Be_Empty);
            var node = _nodeDao.GetById(id);
            if (node == null) return Error<bool>(AgentManageMentErrorCode.Entity_Is_Not_Found);
            if (node.Role != "secondary") return Error<bool>(AgentManageMentErrorCode.Operation_Is_Not_Supported);
            return new Result<bool> { Data = _nodeDao.Remove(id) };
        }

        private Result<string> ResetSecret(string id)
        {
            var node = string.IsNullOrEmpty(id) ? null : _nodeDao.GetById(id);
            if (node == null) return new Result<string> { Success = false, Data = string.Empty, Errors = { new ResultError { ErrorCode = AgentManageMentErrorCode.Entity_Is_Not_Found } } };
            node.Secret = Guid.NewGuid().ToString("N");
            _nodeDao.Update(node);
            return new Result<string> { Data = node.Secret };
        }

        private Result<bool> ApplyToAllNodes(string configs)
        {
            foreach (var node in _nodeDao.GetByRole("secondary"))
            {
                Context.ActorSelection(RemotePath(node, "ConfigurationManager")).Tell(new SetConfiguration { AgentId = node.Id, Configs = configs });
            }
            return ConfigurationManagerActor.SetConfiguration(configs);
        }

        private Result<Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>>> GetMetrics(GetAgentsMetrics msg)
        {
            var storage = _serviceProvider.GetService<IMetricsStorageService>();
            if (storage == null) return Error<Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>>>(AgentManageMentErrorCode.Source_Is_Not_Avaliable, "Metrics collection is not enabled.");
            var data = string.IsNullOrEmpty(msg.AgentId) ? storage.GetAllMetrics(msg.TimeRange) : storage.GetMetricsByNodeId(msg.TimeRange, msg.AgentId);
            return new Result<Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>>> { Data = data };
        }

        public static Props CreateProps(IServiceProvider serviceProvider) => Props.Create(() => new NodeManagerActor(serviceProvider));
    }
}
