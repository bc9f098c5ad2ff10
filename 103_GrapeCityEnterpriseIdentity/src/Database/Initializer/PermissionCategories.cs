namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    /// <summary>
    /// permission categories. 
    /// </summary>
    public static class PermissionCategories
    {
        /// <summary>
        /// data analytics magic string; 
        /// </summary>
        public const string DATA = "data";

        /// <summary>
        /// dashboard magic string
        /// </summary>
        public const string DASHBOARD = "dashboards";

        /// <summary>
        /// report magic string
        /// </summary>
        public const string REPORT = "reports";

        /// <summary>
        /// 系统门户
        /// </summary>
        public const string PORTAL = "portal";

        /// <summary>
        /// 系统管理
        /// </summary>
        public const string MANAGEMENT = "management";

        /// <summary>
        /// 异常数据监控
        /// </summary>
        public const string DATAMONITORING = "datamonitoring";

        /// <summary>
        /// 其它
        /// </summary>
        public const string OTHERS = "others";
    }
}
