namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// ViewModel中Entity处理方式
    /// </summary>
    public enum ViewModelEntityBindingType
    {
        /// <summary>
        /// 物理表
        /// </summary>
        DatabaseTable,
        /// <summary>
        /// Sql转换
        /// </summary>
        CustomSQLTable,
        /// <summary>
        /// 本地表
        /// </summary>
        LocalEntity,
        /// <summary>
        /// 任意（缓存模式中的实体不区分绑定方式）
        /// </summary>
        Any,

        PhysicalTable = DatabaseTable,
        TableOrView = DatabaseTable,
    }
}
