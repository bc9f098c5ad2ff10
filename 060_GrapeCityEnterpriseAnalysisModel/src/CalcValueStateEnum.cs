namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine
{
    /// <summary>
    /// States of a calculated value relative to partitioning and grouping; the numeric values are
    /// fixed explicitly.
    /// </summary>
    public enum CalcValueStateEnum
    {
        PartitionBefore = 0,
        PartitionAfter = 1,
        GroupBefore = 2,
        GroupAfter = 3,
        Group = 4,
        Partition = 5,
        Before = 6,
        After = 7,
        None = 8,
        // A date-offset value computed after, or before, the calculated filters.
        DateOffsetCalcOverFilter = 9,
        DateOffsetCalcOverValue = 10
    }
}
