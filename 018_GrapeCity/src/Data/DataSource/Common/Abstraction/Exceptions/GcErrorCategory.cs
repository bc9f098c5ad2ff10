namespace GrapeCity.Data.DataSource.Common.Abstraction.Exceptions
{
    /// <summary>
    /// The component that raised a GcErrorCode; set on each code through ErrorCodeExt.
    /// </summary>
    public enum GcErrorCategory
    {
        DataProvider,
        SqlExecutor,
        SqlParser,
        SqlOptimizer,
        SourceLoader,
        NetAuthentication,
        Proxy
    }
}
