namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions
{
    /// <summary>
    /// How many rows one end of a relation may match: Zero (optional one), One, or Multi.
    /// Many is the same as Multi; the compound names describe both ends as seen from the source.
    /// </summary>
    public enum Cardinality
    {
        Zero,
        One,
        Multi,
        Many = Multi,
        ManyMay,
        OneToMany,
        ManyToOne,
        ManyToMany,
        Inverse
    }
}
