namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// The value type of an entity parameter a data source declares.
    /// </summary>
    public enum EntityParameterDataType
    {
        Integer,
        Float,
        Bit,
        String,
        DateTime
    }
}
