/*
 * Contract for reading cluster membership: the current process's own node and the living nodes,
 * which a caller may narrow with an optional Node predicate.
 */
namespace Grapecity.Enterprise.Scheduler.Facade
{
    using System.Collections.Generic;
    using Grapecity.Enterprise.Scheduler.Facade.Models;

    public interface IClusterNodeManager
    {
        /// <summary>
        /// 获取当前节点信息
        /// </summary>
        Node GetSelf();

        /// <summary>
        /// 获取集群中的所有存活节点
        /// </summary>
        /// <param name="predicate">额外的过滤条件</param>
        IEnumerable<Node> GetAllLivingNodes(System.Predicate<Node>? predicate = null);
    }
}
