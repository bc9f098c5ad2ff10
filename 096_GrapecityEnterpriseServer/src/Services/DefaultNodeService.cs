/*
 * Turns node-management calls into request messages sent through an Akka.NET cluster client to two
 * remote actors. AgentManager handles node records, cluster-wide configuration, metrics and file
 * transfers. ModuleLifeManager handles per-node configuration and installing, starting, stopping,
 * enabling, disabling and uninstalling modules. Every message sent goes through Ask, which stamps
 * the configured cluster secret, resolves the local client actor and waits for a typed Result
 * reply, returning null instead of throwing when the lookup or the reply fails. File and log
 * downloads arrive as stream references that are drained into memory, and log downloads run on the
 * selected nodes concurrently and are packed into one zip holding a zip per node.
 */
using Akka.Actor;
using Akka.Cluster.Tools.Client;
using Akka.Streams;
using Akka.Streams.Dsl;
using CorrelationId;
using Newtonsoft.Json;
using SharedMessages.Actors.SerializationData;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.IO.Pipelines;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Akka.Util.Internal;
using SharedMessages.Metrics;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Holds no per-request state: each public method builds one message and awaits one reply, so
    /// callers must treat a null Result as "no answer" as well as checking Success.
    /// </summary>
    internal class DefaultNodeService : INodeService
    {
        /// <summary>
        /// Read at call time for the cluster secret and the install timeout, so changed values
        /// apply to the next request.
        /// </summary>
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
        /// <summary>
        /// Supplies the actor system both for finding the cluster client actor and for the
        /// materializer that runs download streams.
        /// </summary>
        private readonly IActorSystemService _actorSystemService;

        public DefaultNodeService(
            Microsoft.Extensions.Configuration.IConfiguration configuration,
            IActorSystemService actorSystemService
            )
        {
            _configuration = configuration;
            _actorSystemService = actorSystemService;
        }

        public async Task<Result<NodeData>> CreateNode(NodeData agent)
        {
            // Only name, description, host and port travel to the agent manager; any id or role
            // set on the incoming node is not sent.
            var result = await AskAgentManager<CreateAgent, NodeData>(
                new CreateAgent()
                {
                    Name = agent.Name,
                    Description = agent.Description,
                    Host = agent.Host,
                    Port = agent.Port,
                }
            );

            return result;
        }

        public async Task<Result<NodeData>> GetNode(string agentId)
        {
            var result = await AskAgentManager<GetAgent, NodeData>(new GetAgent()
            {
                Id = agentId
            });

            return result;
        }

        public async Task<Result<IList<NodeData>>> GetAllNodes()
        {
            // An empty id list is sent, not null, so the receiver never sees a missing list.
            var result = await AskAgentManager<GetAgents, IList<NodeData>>(
                new GetAgents() { AgentIds = new List<string>() });
            return result;
        }

        public async Task<Result<NodeData>> UpdateNode(NodeData agent)
        {
            // Unlike CreateNode, the whole node object is forwarded as given.
            var result = await AskAgentManager<UpdateAgent, NodeData>(
                new UpdateAgent()
                {
                    Node = agent
                }
            );

            return result;
        }

        public async Task<Result<bool>> RemoveNode(string agentId)
        {
            var result =
                await AskAgentManager<RemoveAgent, bool>(new RemoveAgent() { Id = agentId });

            return result;
        }

        #region Service Config

        public async Task<Result<bool>> SetNodeConfiguration(string agentId,
            Dictionary<string, object> confs)
        {
            // Settings travel as one JSON string, so values must be serializable by
            // Newtonsoft.Json; a null dictionary is sent as the string "null".
            var result =
                await AskServiceLifeManager<SetConfiguration, bool>(
                    new SetConfiguration()
                    {
                        AgentId = agentId,
                        Configs = JsonConvert.SerializeObject(confs)
                    }
                );
            return result;
        }

        public async Task<Result<Dictionary<string, object>>> GetNodeConfiguration(string agentId)
        {
            var result = await AskServiceLifeManager<GetConfiguration, string>(
                new GetConfiguration()
                {
                    AgentId = agentId
                });

            // A null here means Ask failed or timed out, and that null is passed on unchanged
            // rather than wrapped in a failed Result.
            if (result == null)
                return null;
            // The reply carries the settings as JSON text, which is parsed back into a dictionary
            // while Success and Errors are copied over; a null payload stays null instead of being
            // parsed.
            return new Result<Dictionary<string, object>>()
            {
                Success = result.Success,
                Data = result.Data == null
                    ? null
                    : JsonConvert.DeserializeObject<Dictionary<string, object>>(result.Data),
                Errors = result.Errors
            };
        }

        public async Task<Result<Dictionary<string, object>>> GetNodeConfiguration(string agentId,
            IList<string> confNames)
        {
            // Same exchange as the overload above, but the name list lets the module manager
            // return only the named settings.
            var result = await AskServiceLifeManager<GetConfiguration, string>(
                new GetConfiguration()
                {
                    AgentId = agentId,
                    ConfigNames = confNames
                });

            if (result == null)
                return null;
            return new Result<Dictionary<string, object>>()
            {
                Success = result.Success,
                Data = result.Data == null
                    ? null
                    : JsonConvert.DeserializeObject<Dictionary<string, object>>(result.Data),
                Errors = result.Errors
            };
        }

        public async Task<Result<bool>> SetAllNodesConfiguration(Dictionary<string, object> confs)
        {
            // Cluster-wide settings go to the agent manager, not to the module manager that
            // handles single-node settings.
            var result = await AskAgentManager<GlobalConfiguration, bool>(
                new GlobalConfiguration()
                {
                    Configs = JsonConvert.SerializeObject(confs)
                }
            );
            return result;
        }

        #endregion

        #region ServiceLife

        public async Task<Result<bool>> InstallService(string agentId, DownloadableModuleName module)
        {
            // Installing can take far longer than the 20-second default, so the wait comes from
            // configuration, falling back to 300 seconds when the key is missing or empty; a
            // non-numeric value makes int.Parse throw here, outside Ask's catch, so the exception
            // reaches the caller.
            var timeouts = string.IsNullOrEmpty(_configuration["RemoteDeployment:InstallModuleTimeout"])
                ? 300
                : int.Parse(_configuration["RemoteDeployment:InstallModuleTimeout"]);
            var result =
                await AskServiceLifeManager<Install, bool>(new Install() { AgentId = agentId, Module = module }, timeouts);
            return result;
        }

        // The All variants hand the node agent the module name All, which stands for every module
        // on that node.
        public Task<Result<bool>> StartAllService(string agentId) => StartService(agentId, DownloadableModuleName.All);

        public Task<Result<bool>> StopAllService(string agentId) => StopService(agentId, DownloadableModuleName.All);

        public Task<Result<bool>> InstallAllService(string agentId) => InstallService(agentId, DownloadableModuleName.All);

        public Task<Result<bool>> UninstallAllService(string agentId) => UninstallService(agentId, DownloadableModuleName.All);

        public async Task<Result<bool>> StartService(string agentId, DownloadableModuleName module)
        {
            var result =
                await AskServiceLifeManager<Start, bool>(new Start() { AgentId = agentId, Module = module });
            return result;
        }

        public async Task<Result<bool>> StopService(string agentId, DownloadableModuleName module)
        {
            var result =
                await AskServiceLifeManager<Stop, bool>(new Stop() { AgentId = agentId, Module = module });
            return result;
        }

        public async Task<Result<bool>> EnableService(string agentId, DownloadableModuleName module)
        {
            var result =
                await AskServiceLifeManager<Enable, bool>(new Enable() { AgentId = agentId, Module = module });
            return result;
        }

        public async Task<Result<bool>> DisableService(string agentId, DownloadableModuleName module)
        {
            var result =
                await AskServiceLifeManager<Disable, bool>(new Disable()
                { AgentId = agentId, Module = module });
            return result;
        }

        public async Task<Result<bool>> UninstallService(string agentId,
            DownloadableModuleName module)
        {
            var result =
                await AskServiceLifeManager<Uninstall, bool>(new Uninstall()
                { AgentId = agentId, Module = module });
            return result;
        }

        #endregion

        #region Remote Communication

        /// <summary>
        /// Routes a message to the actor registered as AgentManager; the 20-second default applies
        /// unless a caller passes its own wait, as GetFileCore does.
        /// </summary>
        private async Task<Result<K>> AskAgentManager<T, K>(T t, int timeoutSeconds = 20) where T : BaseMessage
        {
            var result = await Ask<T, K>(t, "AgentManager", timeoutSeconds);
            return result;
        }

        /// <summary>
        /// Both ModuleLifeManager overloads end in Ask with a 20-second wait unless a timeout is
        /// given; a call with only the message binds to the overload without the optional
        /// parameter.
        /// </summary>
        private async Task<Result<K>> AskServiceLifeManager<T, K>(T t, int timeoutSeconds = 20)
            where T : BaseMessage
        {
            var result = await Ask<T, K>(t, "ModuleLifeManager", timeoutSeconds);
            return result;
        }

        private async Task<Result<K>> AskServiceLifeManager<T, K>(T t) where T : BaseMessage
        {
            var result = await Ask<T, K>(t, "ModuleLifeManager");
            return result;
        }

        /// <summary>
        /// The secret is written onto the message itself before sending, so every caller's message
        /// carries it. The cluster client forwards to the actor at /user/{path} on the remote side
        /// with local affinity set. Any exception, such as a lookup or ask timeout, is logged and
        /// turned into a null return, so no caller gets an exception from the exchange.
        /// </summary>
        private async Task<Result<K>> Ask<T, K>(T t, string path, int timeoutSeconds = 20)
            where T : BaseMessage
        {
            if (t != null)
                t.Secret = _configuration["Cluster:Secret"];
            try
            {
                var client = await GetClusterClientActorRef();
                // The reply must deserialize as Result<K>; a reply of another type faults the ask
                // and lands in the catch below.
                var request = client?.Ask<Result<K>>(new ClusterClient.Send("/user/" + path, t, true),
                    TimeSpan.FromSeconds(timeoutSeconds));
                var response = await request;
                return response;
            }
            catch (Exception e)
            {
                Log.Error(
                    $"Can not resolve local path /user/{path} during {timeoutSeconds}s. Please make sure your agent node is still available and alive. \n {e}");
            }

            return default;
        }

        /// <summary>
        /// Looks up the cluster client actor by its path in the local actor system; ResolveOne
        /// throws if nothing answers within 5 seconds, which Ask catches.
        /// </summary>
        private async Task<IActorRef> GetClusterClientActorRef()
        {
            var actorSelection = _actorSystemService?.GetActorSystem().ActorSelection("/user/client");
            var actorRef = await actorSelection?.ResolveOne(TimeSpan.FromSeconds(5));
            return actorRef;
        }

        #endregion

        #region File

        public async Task<Result<byte[]>> GetFileBytes(GetBytes getBytes)
        {
            // Only the SystemInfo module can be fetched here; any other module gets a null result
            // without a message being sent.
            if (getBytes.Module != DownloadableModuleName.SystemInfo)
                return null;
            return await GetFileCore(getBytes);
        }

        #region log

        public async Task<Result<byte[]>> GetLogs(IList<string> ids, IList<DownloadableModuleName> modules,
            string pattern, bool isDownSystemInfo, bool isDownSystemConf)
        {
            // The node list is fetched first so the per-node requests can carry each node's id,
            // name and data.
            var mts = await GetAllNodes();
            var nodes = mts?.Data;
            // Filtering applies only when at least one id is non-empty. For ids ["", "a"], only
            // the node with id "a" is kept; for null or ["", ""], all nodes are used. If no node
            // matches, the result is an empty zip with Success true.
            if (nodes != null && ids != null)
            {
                var tempIds = ids.Where(id => !string.IsNullOrEmpty(id));
                if (tempIds.Count() > 0)
                {
                    nodes = nodes.Where(n => ids.Contains(n.Id)).ToList();
                }
            }

            // Data is null when the node list call failed or returned nothing, so the call fails
            // with whatever errors that call reported.
            if (nodes == null)
                return new Result<byte[]>()
                {
                    Success = false,
                    Errors = mts?.Errors
                };

            var result = await GetLogsCore(nodes, new GetLogs()
            {
                Modules = modules,
                Pattern = pattern,
                IsDownSystemInfo = isDownSystemInfo,
                IsDownSystemConf = isDownSystemConf
            });
            return result;
        }

        private async Task<Result<byte[]>> GetLogsCore(IList<NodeData> nodes, GetLogs getLogs)
        {
            // Starts one download per node and lets them all run at once; a failure while draining
            // one node's stream faults WhenAll and so the whole call, while a failed request only
            // leaves that node's data null.
            var tasks = new List<Task<(byte[], string)>>();
            foreach (var nodeData in nodes)
            {
                tasks.Add(GetLogByNode(new GetLogs()
                {
                    Modules = getLogs.Modules,
                    Pattern = getLogs.Pattern,
                    IsDownSystemConf = getLogs.IsDownSystemConf,
                    IsDownSystemInfo = getLogs.IsDownSystemInfo
                }, nodeData));
            }

            var tuples = await Task.WhenAll(tasks);
            var reports = tuples;

            // leaveOpen is true so disposing the archive writes its final records without closing
            // the memory stream that is read afterwards.
            using (var outStream = new MemoryStream())

            using (var archive = new ZipArchive(outStream, ZipArchiveMode.Create, true))
            {
                foreach (var (data, nName) in reports)
                {
                    // Nodes whose download failed are left out of the archive without any error
                    // entry.
                    if (data == null)
                        continue;
                    // Each node's bytes are stored as an entry named after the node, for example
                    // node "web1" becomes "web1.zip" inside the outer archive.
                    var fileInArchive =
                        archive.CreateEntry(string.Concat(nName, ".zip"));

                    using (var entryStream = fileInArchive.Open())
                    using (var fileToCompressStream = new MemoryStream(data))
                    {
                        fileToCompressStream.CopyTo(entryStream);
                    }
                }

                // The central directory is written when the archive is disposed.
                archive.Dispose();
                outStream.Seek(0, SeekOrigin.Begin);
                outStream.Position = 0;
                return new Result<byte[]>()
                {
                    Success = true,
                    Data = outStream.ToArray()
                };
            }
        }

        /// <summary>
        /// Builds a fresh message per node so each request carries its own agent id and node data;
        /// the node name is returned alongside the bytes for naming the archive entry, and the
        /// bytes are null when the download failed.
        /// </summary>
        private async Task<(byte[], string)> GetLogByNode(GetLogs getLogs, NodeData node)
        {
            var result = await GetFileCore(new GetLogs()
            {
                AgentId = node.Id,
                Modules = getLogs.Modules,
                Pattern = getLogs.Pattern,
                IsDownSystemConf = getLogs.IsDownSystemConf,
                IsDownSystemInfo = getLogs.IsDownSystemInfo,
                NodeData = node
            });


            return (result?.Data, node.Name);
        }

        /// <summary>
        /// Shared by file and log downloads. It waits up to 3600 seconds for the agent manager to
        /// answer with a stream reference plus a description, and any missing piece turns into a
        /// failed Result carrying the remote errors. The whole stream is then drained into memory,
        /// so very large files are held entirely in RAM.
        /// </summary>
        private async Task<Result<byte[]>> GetFileCore<T>(T getBytes) where T : BaseMessage
        {
            var mtaData = await AskAgentManager<T, Pushed<ISourceRef<Akka.IO.ByteString>>>(getBytes, 3600);
            if (mtaData == null || !mtaData.Success
                                || mtaData.Data == null
                                || mtaData.Data.SourceRef == null ||
                                mtaData.Data.Description == null)
                return new Result<byte[]>()
                {
                    Success = false,
                    Errors = mtaData?.Errors
                };

            using (var stream = new MemoryStream())
            {
                var log = mtaData.Data;

                var logStreamSource = log.SourceRef.Source;

                // Each ByteString chunk is appended to the memory stream in arrival order;
                // awaiting RunForeach ensures the stream has completed before the buffer is read.
                await logStreamSource.RunForeach(bytes => { bytes.WriteTo(stream); },
                    _actorSystemService.GetActorSystem().Materializer());

                return new Result<byte[]>()
                {
                    Data = stream.ToArray()
                };
            }
        }

        #endregion

        #endregion

        public async Task<Result<List<SharedMessages.Actors.SerializationData.ServiceInfo>>> GetInstalledServices(string agentId)
        {
            // Asks the module manager of one node for what is installed there; a null return means
            // the request itself failed.
            var result =
                await AskServiceLifeManager<GetInstalledServiceInfo, List<SharedMessages.Actors.SerializationData.ServiceInfo>>(
                    new GetInstalledServiceInfo() { AgentId = agentId });
            return result;
        }

        public async Task<Result<NodeData>> GetPrimaryNode()
        {
            var result = await GetAllNodes();
            // A failed or missing node list becomes a failed Result carrying the list's errors.
            if (result == null || !result.Success)
                return new Result<NodeData>()
                {
                    Success = false,
                    Errors = result?.Errors
                };
            // Picks the first node whose role is exactly "primary"; the comparison is
            // case-sensitive, and when no node matches the result is unsuccessful with no errors.
            var resultData = result.Data?.Where(n => n.Role == "primary").Select(n => n).FirstOrDefault();
            return new Result<NodeData>()
            {
                Success = resultData != null,
                Data = resultData,
            };
        }

        public async Task<Result<IList<NodeData>>> GetNodesByRoles(IList<string> roles)
        {
            // Role filtering is done by the agent manager, not locally as GetPrimaryNode does.
            var result = await AskAgentManager<GetAgentsByRoles, IList<NodeData>>(
                new GetAgentsByRoles()
                {
                    Roles = roles
                });
            return result;
        }

        public async Task<Result<Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>>>>
            GetNodesMetrics(string id, MetricHistogramType timeRange)
        {
            // The id is normalized through Guid parsing, so "0123456789ABCDEF0123456789ABCDEF" is
            // sent as "01234567-89ab-cdef-0123-456789abcdef"; a null or unparsable id is sent as a
            // null agent id.
            var result =
                await AskAgentManager<GetAgentsMetrics, Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>>>(
                    new GetAgentsMetrics() { AgentId = Guid.TryParse(id, out var guid) ? guid.ToString() : null, TimeRange = timeRange });
            return result;
        }
    }
}
