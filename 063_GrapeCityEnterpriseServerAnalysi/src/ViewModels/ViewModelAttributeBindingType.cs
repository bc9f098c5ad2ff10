namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// Enum order sets the numeric values; inserting members in the middle shifts them.
    /// </summary>
    public enum ViewModelAttributeBindingType
    {
        /// <summary>
        /// 通过列映射
        /// </summary>
        DatabaseTableColumn,
        /// <summary>
        /// 通过公式计算
        /// </summary>
        PrimitiveSQLExpression,
    }
}
