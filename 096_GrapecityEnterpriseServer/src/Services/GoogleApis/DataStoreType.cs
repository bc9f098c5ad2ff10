namespace Grapecity.Enterprise.Server.Services.GoogleApis
{
    /// <summary>
    /// Null accepts writes but keeps nothing, so anything stored through it cannot be read back.
    /// </summary>
    public enum DataStoreType
    {
        /// <summary> 云系统的配置库 </summary>
        Configuration,

        /// <summary> 云系统的临时库，用于保存应用程序的临时数据 </summary>
        Temp,

        /// <summary> 一个丢弃所有上传数据的dataStore </summary>
        Null
    }
}
