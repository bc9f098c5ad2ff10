using System;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client;

/// <summary>
/// Cluster client contract; commands take a node picked by SelectOneAvailableNodeAsync so they run
/// where the schema or table lives.
/// </summary>
public interface IMonetDbClusterClient : IApplicationEvent
{
    /// <summary>
    /// 執行DDL語法，此方法保證操作成功，直至timeout為止！
    /// 若遇到網路不穩的情形，會重試timeout - elapse這麼久
    /// </summary>
    /// <param name="command">DDL語法</param>
    /// <param name="node">請使用<see cref="IMonetDbClusterClient.SelectOneAvailableNodeAsync(string)"/></param>
    /// <param name="waitingForLock">是否要等獨佔鎖。若不等的話，如果遇到獨佔鎖，則會馬上失敗退出！</param>
    /// <param name="token"></param>
    Task RunDDLCommandAsync(string command, MonetDbNode node, bool waitingForLock = false, CancellationToken token = default);

    /// <summary>
    /// 執行寫入語法，此方法保證寫入成功，直至timeout為止！
    /// 若遇到網路不穩的情形，會重試timeout - elapse這麼久
    /// </summary>
    /// <param name="command">INSERT/UPDATE/DELETE語法</param>
    /// <param name="node">請使用<see cref="IMonetDbClusterClient.SelectOneAvailableNodeAsync(string)"/></param>
    /// <param name="schemaName">schemaName，只用來更新該目標資訊</param>
    /// <param name="tableName">tableName，只用來更新該目標資訊</param>
    /// <param name="addStatistics">是否在<see cref="TransactionCompleteRequest"/>中申請統計，會影響該節點的<see cref="TransactionCompleteRequest.SendComplete"/>的統計的資料</param>
    /// <param name="waitingForLock">是否要等獨佔鎖。若不等的話，如果遇到獨佔鎖，則會馬上失敗退出！</param>
    /// <param name="token"></param>
    Task RunWriteCommandAsync(string command, MonetDbNode node, string schemaName, string tableName, bool addStatistics, bool waitingForLock = false, CancellationToken token = default);

    /// <summary>
    /// 讀取檔案，將檔案傳送到所有活著的節點上，包含leader
    /// 檔案會在該節點產生，因此命令中不要include那個路徑，只要有檔名即可！
    /// </summary>
    /// <param name="filePaths"></param>
    /// <param name="node">請使用<see cref="IMonetDbClusterClient.SelectOneAvailableNodeAsync(string)"/></param>
    /// <param name="token"></param>
    Task<TransportResult> TransportFiles(string[] filePaths, MonetDbNode node, CancellationToken token = default);

    /// <param name="transportId"><see cref="TransportResult.TransportId"/></param>
    /// <param name="node">請使用<see cref="IMonetDbClusterClient.SelectOneAvailableNodeAsync(string)"/></param>
    Task CleanupTransportFiles(string transportId, MonetDbNode node, CancellationToken token = default);

    /// <summary>
    /// 拿到所有的MonetDB列表
    /// </summary>
    /// <param name="token"></param>
    Task<MonetDbNode[]> GetAllMonetDbNodesAsync(CancellationToken token = default);

    /// <summary>
    /// 在orchestra上搜尋指定的schema落在哪裡
    /// </summary>
    /// <param name="schemaName"></param>
    /// <param name="token"></param>
    /// <returns>若不存在，則回傳null</returns>
    Task<MonetDbNode> FindMonetDbNodeAsync(string schemaName, CancellationToken token = default);

    /// <summary>
    /// 在orchestra上搜尋指定的schema、table落在哪裡
    /// </summary>
    /// <param name="schemaName"></param>
    /// <param name="tableName"></param>
    /// <param name="token"></param>
    /// <returns>若不存在，則回傳null</returns>
    Task<MonetDbNode> FindMonetDbNodeAsync(string schemaName, string tableName, CancellationToken token = default);

    /// <summary>
    /// 如果該schema有多個node存放
    /// 將隨機選一個
    /// </summary>
    /// <param name="schemaName"></param>
    /// <param name="timeout">搜尋超時</param>
    /// <param name="token"></param>
    /// <returns>若不存在，則回傳null</returns>
    Task<MonetDbNode> SelectOneAvailableNodeAsync(string schemaName, TimeSpan? timeout = null, CancellationToken token = default);

    /// <summary>
    /// 如果該schema.table有多個node存放
    /// 將隨機選一個
    /// </summary>
    /// <param name="schemaName"></param>
    /// <param name="tableName"></param>
    /// <param name="timeout">搜尋超時</param>
    /// <param name="token"></param>
    /// <returns>若不存在，則回傳null</returns>
    Task<MonetDbNode> SelectOneAvailableNodeAsync(string schemaName, string tableName, TimeSpan? timeout = null, CancellationToken token = default);

    /// <summary>
    /// 會等到鎖拿到或退出
    /// </summary>
    /// <param name="key">獨佔鎖</param>
    /// <param name="node">請使用<see cref="IMonetDbClusterClient.SelectOneAvailableNodeAsync(string)"/></param>
    /// <param name="waitingForLock">等鎖解開</param>
    /// <param name="lockNo">鎖編號</param>
    /// <param name="expireTime">超時時間，超過這個時間表示該ID沒有更新，表示已不再有效</param>
    /// <param name="token"></param>
    Task<LockResult> TryGetExclusiveLock(string key, MonetDbNode node, bool waitingForLock, string lockNo = null, TimeSpan? expireTime = null, CancellationToken token = default);

    /// <summary>
    /// 可以每一段時間就再呼叫一次，防止expire
    /// </summary>
    /// <param name="key"></param>
    /// <param name="node">請使用<see cref="IMonetDbClusterClient.SelectOneAvailableNodeAsync(string)"/></param>
    /// <param name="lockNo"></param>
    /// <param name="timeout"></param>
    /// <param name="expireTime"></param>
    /// <param name="token"></param>
    Task<LockResult> TryGetExclusiveLock(string key, MonetDbNode node, string lockNo = null, TimeSpan? timeout = null, TimeSpan? expireTime = null, CancellationToken token = default);

    /// <param name="key"></param>
    /// <param name="lockNo"></param>
    /// <param name="node">請使用<see cref="IMonetDbClusterClient.SelectOneAvailableNodeAsync(string)"/></param>
    /// <param name="token"></param>
    Task<ReleaseLockResult> ReleaseExclusiveLock(string key, string lockNo, MonetDbNode node, CancellationToken token = default);

    /// <param name="key"></param>
    /// <param name="lockNo"></param>
    /// <param name="node">請使用<see cref="IMonetDbClusterClient.SelectOneAvailableNodeAsync(string)"/></param>
    /// <param name="refreshExpireTimeIfExist">檢查是否還在掌控鎖，並看是否需要延展expireTime</param>
    /// <param name="token"></param>
    /// <returns>該lockNo是否還在其掌控中</returns>
    Task<bool> CheckExclusiveLock(string key, string lockNo, MonetDbNode node, bool refreshExpireTimeIfExist = false, CancellationToken token = default);

    /// <param name="node"></param>
    /// <param name="token"></param>
    Task<MonetDbMeta> GetMonetDbMeta(MonetDbNode node, CancellationToken token = default);

    /// <summary>
    /// Unlike GetMonetDbMeta, this takes no node, so the schema is located by name rather than on a
    /// caller-chosen node.
    /// </summary>
    Task<MonetDbSchemaMeta> GetMonetDbSchemaMeta(string schemaName, CancellationToken token = default);

    /// <summary>
    /// Use to enter or leave the Node(s) to Maintenance. It can prevent from Command is ongoing during the Node is downing.
    ///
    /// <example><code>
    /// var invoker = new MaintenanceInvoker();
    ///
    /// client.EnterMaintenanceCallback += (token) => invoker.DoSomething(token);
    ///
    /// // enter
    /// client.EnterMaintenance();
    ///
    /// // do maintenance
    ///
    /// // Leave
    /// client.EnterMaintenance(false);
    /// </code></example>
    /// </summary>
    event Action<CancellationToken> EnterMaintenanceCallback;
}
