/*
 * Contract for managing cluster nodes asynchronously. It covers creating, reading, updating and
 * removing node data, reading and setting configuration on one or all nodes, and starting,
 * stopping, enabling, disabling, installing and uninstalling service modules on a node. It also
 * fetches files, logs and metrics. Every method returns a Task of Result<T>, so outcomes arrive
 * wrapped in a Result, and commands yield Result<bool>.
 */
using SharedMessages.Actors.SerializationData;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedMessages.Metrics;

namespace Grapecity.Enterprise.Server.Services
{
    public interface INodeService
    {
        Task<Result<NodeData>> CreateNode(NodeData nodeData);
        Task<Result<NodeData>> UpdateNode(NodeData nodeData);
        Task<Result<bool>> RemoveNode(string nodeId);
        Task<Result<NodeData>> GetNode(string nodeId);
        Task<Result<IList<NodeData>>> GetAllNodes();
        Task<Result<IList<NodeData>>> GetNodesByRoles(IList<string> roles);
        Task<Result<NodeData>> GetPrimaryNode();
        Task<Result<bool>> SetNodeConfiguration(string nodeId, Dictionary<string, object> confs);
        Task<Result<bool>> SetAllNodesConfiguration(Dictionary<string, object> confs);
        Task<Result<Dictionary<string, object>>> GetNodeConfiguration(string nodeId, IList<string> confNames);
        Task<Result<Dictionary<string, object>>> GetNodeConfiguration(string nodeId);
        Task<Result<bool>> StartService(string nodeId, DownloadableModuleName module);
        Task<Result<bool>> StopService(string nodeId, DownloadableModuleName module);
        Task<Result<bool>> EnableService(string nodeId, DownloadableModuleName module);
        Task<Result<bool>> DisableService(string nodeId, DownloadableModuleName module);
        Task<Result<bool>> InstallService(string nodeId, DownloadableModuleName module);
        Task<Result<bool>> UninstallService(string nodeId, DownloadableModuleName module);
        Task<Result<bool>> StartAllService(string nodeId);
        Task<Result<bool>> StopAllService(string nodeId);
        Task<Result<bool>> InstallAllService(string nodeId);
        Task<Result<bool>> UninstallAllService(string nodeId);
        Task<Result<byte[]>> GetFileBytes(GetBytes getBytes);
        /// <summary>
        /// Takes node ids, modules, a Pattern string and two flags for system information and
        /// configuration, and returns a single byte array.
        /// </summary>
        Task<Result<byte[]>> GetLogs(IList<string> ids, IList<DownloadableModuleName> modules, 
                                                string Pattern, bool IsDownSystemInfo, bool IsDownSystemConf);
        Task<Result<List<SharedMessages.Actors.SerializationData.ServiceInfo>>> GetInstalledServices(string nodeId);
        /// <summary>
        /// Metrics come back as dictionaries nested two string keys deep that end in lists of
        /// ServiceMetricsItem, over the given MetricHistogramType range.
        /// </summary>
        Task<Result<Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>>>> GetNodesMetrics(string id, MetricHistogramType timeRange);
    }
}
