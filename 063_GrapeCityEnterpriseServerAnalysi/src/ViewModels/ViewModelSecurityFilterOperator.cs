namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// In and NotIn compare against a set of values; Equal and NotEqual compare against a single
    /// value.
    /// </summary>
    public enum ViewModelSecurityFilterOperator
    {
        /// <summary>
        /// 等于
        /// </summary>
        Equal,
        /// <summary>
        /// 包含于
        /// </summary>
        In,
        /// <summary>
        /// 不等于
        /// </summary>
        NotEqual,
        /// <summary>
        /// 排除于
        /// </summary>
        NotIn
    }
}
