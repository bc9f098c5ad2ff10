namespace GrapeCity.Enterprise.CotManager.Abstractions
{
    /// <summary>
    /// OD 持久化数据库类型
    /// </summary>
    public enum AnalysisDatabaseType
    {
        /// <summary>
        /// MonetDB
        /// </summary>
        MonetDB
    }
}
