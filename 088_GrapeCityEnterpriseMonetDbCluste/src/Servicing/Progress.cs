namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;

/// <summary>
/// Progress steps reported to loggers. The order of these values does not define the order in which
/// they are reported.
/// </summary>
public enum Progress
{
    OpenConnection, // 打开连接
    BeginReadData, // 持续ReadData方法
    BeginTransform, // 持续RowBasedData方法
    BeginWriteToFiles, // 持续WriteFiles方法
    EndReadData, // IDisposable.DisposeAsync，关闭连接
    CloseConnection, // 关闭连接
    EndTransform, // Pipeline完成
    EndWriteToFiles, // WriteFiles方法
    FindMonetDbNode, //每次返回MonetDbNode对象的时候

    BeginTransportFiles, //推送文件开始
    EndTransportFiles, //推送文件完成

    BeginLoadToMonetDb, //Load文件开始
    ApplyCache, // cache 使用
    EndLoadToMonetDb,//Load文件完成

    Failed,
    Succeeded,
}
