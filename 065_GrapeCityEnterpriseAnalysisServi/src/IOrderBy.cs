namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// 封装了排序方式和额外排序条件
    /// </summary>
    public interface IOrderBy
    {
        /// <summary>
        /// 排序方式
        /// </summary>
        OrderByTypeEnum Type { get; set; }

        /// <summary>
        /// 额外排序条件
        /// </summary>
        ExtraInformation ExtraInformation { get; set; }
    }  
}
