using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Services
{
    /// <summary>
    /// 数据监控服务
    /// </summary>
    public interface IDataMonitoringService
    {
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="dataMonitoringModel"></param>
        /// <returns></returns>
        Task AddDataMonitoring(IStorageSession storageSession, DataMonitoringRequestModel dataMonitoringModel);
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <param name="dataMonitoringModel"></param>
        /// <returns></returns>
        Task UpdateDataMonitoring(IStorageSession storageSession, string id, DataMonitoringRequestModel dataMonitoringModel);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="idList"></param>
        /// <returns></returns>
        Task DeleteDataMonitoring(IStorageSession storageSession, List<string> idList);
        /// <summary>
        /// 启用
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="idList"></param>
        /// <returns></returns>

        Task EnableDataMonitoring(IStorageSession storageSession, List<string> idList);
        /// <summary>
        /// 停用
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="idList"></param>
        /// <param name="isRevokeViewPermission"></param>
        /// <returns></returns>
        Task DisableDataMonitoring(IStorageSession storageSession, List<string> idList, bool isRevokeViewPermission = false);
        /// <summary>
        /// 更名
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        Task Rename(IStorageSession storageSession, string id, string newName);
        /// <summary>
        /// 更新描述
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <param name="newDescription"></param>
        /// <returns></returns>
        Task UpdateDescription(IStorageSession storageSession, string id, string newDescription);
        /// <summary>
        /// 获取调度详情
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<DataMonitoringDetailModel> GetDataMonitoringDetail(IStorageSession storageSession, string id);
        /// <summary>
        /// 获取调度信息
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<DataMonitoringInfoModel> GetDataMonitoringInfo(IStorageSession storageSession, string id);
        /// <summary>
        /// 获取所有数据监控
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="orderby"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        Task<List<Envelope<Models.DataMonitoring>>> GetDataMonitoringList(IStorageSession storageSession, string orderby, int limit, int offset);
        /// <summary>
        /// 获取调度列表
        /// </summary>
        /// <param name="storageSession"></param>
        /// <param name="orderby"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        Task<List<DataMonitoringListModel>> GetDataMonitoringModelList(IStorageSession storageSession, string orderby, int limit, int offset);
        /// <summary>
        /// 获取调度数量
        /// </summary>
        /// <param name="storageSession"></param>
        /// <returns></returns>
        Task<int> GetDataMonitoringCount(IStorageSession storageSession);
        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="dashboardId"></param>
        /// <param name="queryInfo"></param>
        /// <param name="executeSession"></param>
        /// <param name="claims"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        Task<object> QueryData(string dashboardId, QueryInfo queryInfo, IExecuteSession executeSession, IEnumerable<Claim> claims, string accessToken);
    }
}
