/*
 * Administrator-only REST endpoints under api/node that manage cluster nodes by forwarding each
 * request to an injected INodeService and returning its result as JSON. Most actions are a single
 * pass-through call. The node info action merges three service results into one. The per-node and
 * global config updates first require that any given primary host resolve to this machine, via
 * IsLocalMachine, which compares DNS results with local interface addresses. The anonymous
 * download action checks a node id and secret against the stored node list and then serves the
 * primary node's performance monitor package.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SharedMessages.Actors.SerializationData;
using SharedMessages.Metrics;

namespace Grapecity.Enterprise.Server.Controllers.Node
{
    /// <summary>
    /// The administrator role applies to every action here except DownloadMonitorDll, which
    /// overrides it with AllowAnonymous.
    /// </summary>
    [Route("api/node")]
    [Authorize(Roles = "administrator")]
    public class NodeController : BaseController<NodeController>
    {
        /// <summary>
        /// 创建集群节点
        /// </summary>
        [HttpPost]/*: api/node */
        [ProducesResponseType(typeof(Result<NodeData>), 200)]
        public async Task<ActionResult> CreateNode([FromServices] INodeService clusterService, [FromBody] ClusterNodeForm form)
        {
            // The service result is returned as JSON whether or not it succeeded, so callers must
            // read its Success flag.
            var node= await clusterService.CreateNode(new NodeData
            {
                Name = form.Name,
                Description = form.Description,
                Host = form.Host,
                Port = form.Port,
            });
            return Json(node);
        }
        /// <summary>
        /// 更新集群节点
        /// </summary>
        [HttpPut("{nodeId}")]/*: api/node/{nodeId} */
        [ProducesResponseType(typeof(Result<NodeData>), 200)]
        public async Task<ActionResult> UpdateNode(string nodeId, [FromBody] ClusterNodeForm form, [FromServices] INodeService clusterService)
        {
            // Only Id, Name and Description are sent, so any Host or Port in the form is ignored.
            // Changing a node's address goes through the config endpoint instead.
            var node = await clusterService.UpdateNode(new NodeData
            {
                Id = nodeId,
                Name = form.Name,
                Description = form.Description
            });
            return Json(node);
        }
        /// <summary>
        /// 移除集群节点
        /// </summary>
        [HttpDelete("{nodeId}")]/*: api/node/{nodeId} */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<ActionResult> RemoveNode(string nodeId, [FromServices] INodeService clusterService)
        {
            return Json(await clusterService.RemoveNode(nodeId));
        }
        /// <summary>
        /// 获取所有集群节点
        /// </summary>
        [HttpGet("list")]/*: api/node/list */
        [ProducesResponseType(typeof(Result<IEnumerable<NodeData>>), 200)]
        public async Task<ActionResult> GetNodes([FromServices] INodeService clusterService)
        {
            return Json(await clusterService.GetAllNodes());
        }
        /// <summary>
        /// 获取特定集群节点信息
        /// </summary>
        /// <param name="id">分节点id</param>
        [HttpGet("{id}/info")]/*: api/node/{id}/info */
        [ProducesResponseType(typeof(Result<NodeData>), 200)]
        public async Task<ActionResult> GetSpecNodeInfo(string id, [FromServices] INodeService clusterService)
        { 
            // The node, its services and its configuration are fetched in three separate calls,
            // and all three calls always run. Services and configuration are attached only when
            // their own call succeeded and the node result carries data. A failed sub-call
            // therefore just leaves that property unset, and a failed node lookup is returned
            // unchanged.
            var agent = await clusterService.GetNode(id); 
            var servicesResult = await clusterService.GetInstalledServices(id);
            if (servicesResult != null && servicesResult.Success && agent != null && agent.Data != null)
            {
                agent.Data.Services = servicesResult.Data;
            }
            var confResult = await clusterService.GetNodeConfiguration(id);
            if (confResult != null && confResult.Success && agent != null && agent.Data != null)
            {
                agent.Data.Configuration = confResult.Data;
            }
            return Json(agent); 
        }
        /// <summary>
        /// 安装或更新
        /// </summary>
        [HttpGet("{id}/install/{moduleName}")]/*: api/node/{id}/install/{moduleName} */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<IActionResult> InstallModule(string id, DownloadableModuleName moduleName, [FromServices] INodeService clusterService)
        {
            // The module actions from here on share one shape: the route segment is bound to
            // DownloadableModuleName and forwarded with the node id.
            return Json(await clusterService.InstallService(id, moduleName));
        }
        /// <summary>
        /// 卸载
        /// </summary>
        [HttpGet("{id}/uninstall/{moduleName}")]/*: api/node/{id}/uninstall/{moduleName} */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<IActionResult> UninstallModule(string id, DownloadableModuleName moduleName, [FromServices] INodeService clusterService)
        {
            return Json(await clusterService.UninstallService(id, moduleName));
        }
        /// <summary>
        /// 启动
        /// </summary>
        [HttpGet("{id}/start/{moduleName}")]/*: api/node/{id}/start/{moduleName} */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<IActionResult> StartModuleService(string id, DownloadableModuleName moduleName, [FromServices] INodeService clusterService)
        {
            return Json(await clusterService.StartService(id, moduleName));
        }
        /// <summary>
        /// 停止
        /// </summary>
        [HttpGet("{id}/stop/{moduleName}")]/*: api/node/{id}/stop/{moduleName} */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<IActionResult> StopModuleService(string id, DownloadableModuleName moduleName, [FromServices] INodeService clusterService)
        {
            return Json(await clusterService.StopService(id, moduleName));
        }
        /// <summary>
        /// 启用
        /// </summary>
        [HttpGet("{id}/enable/{moduleName}")]/*: api/node/{id}/enable/{moduleName} */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<IActionResult> EnableModuleService(string id, DownloadableModuleName moduleName, [FromServices] INodeService clusterService)
        {
            return Json(await clusterService.EnableService(id, moduleName));
        }
        /// <summary>
        /// 禁用
        /// </summary>
        [HttpGet("{id}/disable/{moduleName}")]/*: api/node/{id}/disable/{moduleName} */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<IActionResult> DisableModuleService(string id, DownloadableModuleName moduleName, [FromServices] INodeService clusterService)
        {
            return Json(await clusterService.DisableService(id, moduleName));
        }
        /// <summary>
        /// 获取特定集群安装的所有服务
        /// </summary>
        [HttpGet("{id}/installed/services")]/*: api/node/{id}/installed/services */
        [ProducesResponseType(typeof(Result<Result<IEnumerable<SharedMessages.Actors.SerializationData.ServiceInfo>>>), 200)]
        public async Task<IActionResult> GetInstalledModules(string id, [FromServices] INodeService clusterService)
        {
            // The raw service result is returned, including failures.
            var moduleResult = await clusterService.GetInstalledServices(id);
            return Json(moduleResult);
        }
        /// <summary>
        /// 获取特定节点下的配置文件
        /// </summary>
        [HttpGet("{id}/config")]/*: api/node/{id}/config */
        [ProducesResponseType(typeof(Result<Dictionary<string, object>>), 200)]
        public async Task<ActionResult> GetSpecNodeConfig(string id, [FromServices] INodeService clusterService)
        {
            return Json(await clusterService.GetNodeConfiguration(id));
        }
        /// <summary>
        /// 更新特定节点下的配置文件
        /// </summary>
        [HttpPut("{id}/config")]/*: api/node/{id}/config */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<ActionResult> ApplySpecNodeConfig(string id, [FromBody] Dictionary<string, object> confs,
            [FromServices] INodeService clusterService)
        {
            // The result starts as failed so that the early return below reports failure without
            // touching any node.
            var result = new Result<bool> { Success =  false};
            // A missing key leaves host or port null. Keys are matched with the dictionary's
            // default comparer, so the body must use exactly this casing.
            confs.TryGetValue("Cluster:Host", out var host);
            confs.TryGetValue("Cluster:Port", out var port);
            // The values are read as text, so a port sent as a number is accepted too.
            if (!IsLocalMachine(host?.ToString()))
            {
                // A host that does not resolve to this machine is rejected with this error code.
                // Neither the configuration nor the node record is changed.
                result.Errors = new List<ResultError>
                {
                    new ResultError
                    {
                        ErrorCode = "Error_Node_50000",
                        ErrorMessage = "The primary node IP is unavailable."
                    }
                };
                return Json(result);
            }
            // The whole dictionary is written to the node's configuration, including the host and
            // port keys, and the service result replaces the local one.
            result = await clusterService.SetNodeConfiguration(id, confs);
            if (result != null && !result.Success)
            {
                result.Success = false;
            }
            // The node record is updated only when a host or port was supplied. For example, a
            // body containing only "Cluster:Port" passes the host check, because an absent host
            // counts as local. It then updates the node with Host null and Port set to the given
            // text.
            if (!string.IsNullOrEmpty(port?.ToString()) || !string.IsNullOrEmpty(host?.ToString()))
            {
                var resultNode = await clusterService.UpdateNode(new NodeData
                {
                    Id = id,
                    Host = host?.ToString(),
                    Port = port?.ToString()
                });
                // A failed node update marks the combined result failed even if the configuration
                // write succeeded. A successful update never clears an earlier failure.
                if (resultNode != null && !resultNode.Success)
                {
                    result.Success = false;
                }
            }
            return Json(result);
        }
        /// <summary>
        /// 更新全局下的配置文件
        /// </summary>
        [HttpPut("global/config")]/*: api/node/global/config */
        [ProducesResponseType(typeof(Result<bool>), 200)]
        public async Task<ActionResult> ApplyGlobalConfig([FromBody] Dictionary<string, object> confs,
            [FromServices] INodeService clusterService)
        {
            // The host check runs only when the primary host key is present. Unlike the per-node
            // update, no node record is changed here, only the configuration of all nodes.
            if (confs.TryGetValue("Cluster:PrimaryNode:Host", out var host) && !IsLocalMachine((string)host))
            {
                var result1 = new Result<bool> { Success = false, Errors = new List<ResultError>
                    {
                        new ResultError
                        {
                            ErrorCode = "Error_Node_50000",
                            ErrorMessage = "The primary node IP is unavailable."
                        }
                    } };
                return Json(result1);
            }

            var result = await clusterService.SetAllNodesConfiguration(confs);
            return Json(result);
        }
        /// <summary>
        /// 分节点下载性能监控安装包
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{id}/download")]/*: api/node/{id}/download */
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<ActionResult> DownloadMonitorDll(string id, [FromQuery] string secret,
            [FromServices] INodeService clusterService)
        {
            // When the node list cannot be read, the response is JSON null rather than an error
            // result.
            var nodesResult = await clusterService.GetAllNodes();
            if (nodesResult == null || !nodesResult.Success)
            {
                return Json(null);
            }

            NodeData primaryNode = null;
            NodeData agentNode = null;
            // In one pass, primaryNode ends as the last node whose Role is "primary". agentNode is
            // a non-primary node whose Id and Secret both match the request. For example, with
            // nodes P (primary) and A (secret s), a request for A with secret s selects both. A
            // wrong secret leaves agentNode null and yields JSON null.
            foreach (var tmp in nodesResult.Data)
            {
                if ("primary" == tmp.Role)
                {
                    primaryNode = tmp;
                }
                else if (id == tmp.Id && tmp.Secret == secret)
                {
                    agentNode = tmp;
                }
            }

            if (agentNode == null || primaryNode == null)
            {
                return Json(null);
            }

            // The package is requested from the primary node's id, with the matched agent node
            // passed along as its data.
            var result = await clusterService.GetFileBytes(new GetBytes()
            {
                AgentId = primaryNode.Id,
                Module = DownloadableModuleName.PerformanceMonit,
                NodeData = agentNode
            });
            if (result != null && result.Success)
            {
                // The download is named after the enum member plus ".zip" and served as a generic
                // binary stream.
                return File(result.Data, "application/octet-stream", $"{DownloadableModuleName.PerformanceMonit}.zip");
            }

            return Json(result);
        }
        /// <summary>
        /// 根据日志的类型筛选，下载主节点和分节点的日志，以压缩包的形式返回
        /// </summary>
        [HttpGet("download/logs")]/*: api/node/download/logs */
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<ActionResult> DownloadLogs([FromQuery] IList<string> nodeIds, [FromQuery] IList<DownloadableModuleName> modules, [FromQuery] string pattern,
            [FromQuery]bool isDownSystemConf, [FromQuery]bool isDownSystemInfo, [FromServices] INodeService clusterService)
        {
            var result = await clusterService.GetLogs(nodeIds, modules, pattern, isDownSystemInfo, isDownSystemConf);
            if (result != null && result.Success)
            {
                // The name uses the server's local time to the second, so two downloads within the
                // same second share a name.
                var dataName = $"log-{System.DateTime.Now.ToString("yyyyMMddHHmmss")}.zip";
               // TryAdd leaves any existing content-disposition header untouched.
               this.Response.Headers.TryAdd("content-disposition", "attachment;filename=" + dataName);
                return File(result.Data, "application/zip", dataName);
            }
            return Json(result);
        }

        [HttpGet("metrics")]/*: api/node/metrics */
        [ProducesResponseType(typeof(Result<Dictionary<string, Dictionary<string, IEnumerable<ServiceMetricsItem>>>>), 200)]
        public async Task<ActionResult> GetNodesMetrics([FromQuery] string nodeId,
            [FromQuery] MetricHistogramType timeRange,
            [FromServices] INodeService clusterService)
        {
            // nodeId is null when omitted from the query string, and how the service treats that
            // is not decided here.
            var result = await clusterService.GetNodesMetrics(nodeId, timeRange);
            return Json(result);
        }

        /// <summary>
        /// 根据域名判断是否是本机IP
        /// </summary>
        private static bool IsLocalMachine(string hostname)
        {
            // A null, empty or "." host counts as local without any lookup. This is why omitting
            // the host in the config endpoints passes the check.
            if (string.IsNullOrEmpty(hostname) || hostname == ".")
            {
                return true;
            }

            // The name is trimmed and lower-cased before both the DNS lookup and the text
            // comparisons.
            hostname = hostname.Trim().ToLower();
            IPAddress[] hostIPs = null;
            try
            {
                // Any resolution failure, such as an unknown name, makes the host non-local, so
                // the calling endpoint rejects the request.
                hostIPs = System.Net.Dns.GetHostAddresses(hostname);
            }
            catch (System.Exception)
            {
                return false;
            }
            // Collects the unicast addresses of all network interfaces the operating system
            // reports for this machine.
            var localMachineIPs = from nw in NetworkInterface.GetAllNetworkInterfaces()
                from ip in nw.GetIPProperties().UnicastAddresses
                select ip;
            foreach (var ip in localMachineIPs)
            {
                if (System.StringComparer.OrdinalIgnoreCase.Equals(hostname, ip.ToString()))
                    return true;
                // Each resolved address is compared as text with the local address. The first
                // match makes the host local.
                foreach (var hostIP in hostIPs)
                    if (System.StringComparer.OrdinalIgnoreCase.Equals(hostIP.ToString(), ip.Address.ToString()))
                        return true;
            }
            // None of the resolved addresses is bound locally, so the host is treated as a
            // different machine.
            return false;
        }
    }
 }
