namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// A parameter of a data-source entity, with its default given as a literal value.
    /// </summary>
    public interface IEntityParameter
    {
        string ParameterName { get; }

        string LiteralValue { get; }

        EntityParameterDataType ValueType { get; }

        bool IsMultivalued { get; }
    }
}
