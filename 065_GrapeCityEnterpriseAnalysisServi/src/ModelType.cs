namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// 表示进行查询的模式。
    /// </summary>
    /// <seealso cref="IQuery.Type"/>
    public enum ModelType
    {
        /// <summary>直接查询模式。</summary>
        DirectQuery,

        /// <summary>缓存模式。</summary>
        CacheMode,
    }
}
