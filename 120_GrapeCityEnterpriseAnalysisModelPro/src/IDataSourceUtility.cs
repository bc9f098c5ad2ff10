namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// SQL helpers in one data-source provider's dialect.
    /// </summary>
    public interface IDataSourceUtility
    {
        /// <summary>
        /// Quotes an identifier the way the provider's SQL expects.
        /// </summary>
        string QuoteName(string name);
    }
}
