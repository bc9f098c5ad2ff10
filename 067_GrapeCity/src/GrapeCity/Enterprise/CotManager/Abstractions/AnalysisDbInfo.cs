namespace GrapeCity.Enterprise.CotManager.Abstractions
{
    /// <summary>
    /// OD 持久化数据库信息
    /// </summary>
    public struct AnalysisDbInfo
    {
        /// <summary>
        /// 数据库类型
        /// </summary>
        public AnalysisDatabaseType DatabaseType { get; }

        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString { get; }

        /// <summary>
        /// MonetDB Cluster下会存在此属性返回当前数据库节点ID
        /// </summary>
        public string NodeId { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AnalysisDbInfo(AnalysisDatabaseType databaseType, string connectionString, string nodeId)
        {
            // The struct stores the three values exactly as passed; nothing here validates them,
            // so NodeId may be null outside a cluster.
            this.DatabaseType = databaseType;
            this.ConnectionString = connectionString;
            this.NodeId = nodeId;
        }
    }
}
