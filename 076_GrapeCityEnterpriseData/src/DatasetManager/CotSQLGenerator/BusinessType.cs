namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    /// <summary>
    /// Roles of the intermediate steps in generated SQL; Before and After pairs mark the two sides
    /// of one step, Tmp the temporary form.
    /// </summary>
    internal enum BusinessType
    {
        Extened,
        Sort,
        Order,
        First,
        Filter,
        FilterOffset,
        FilterJoin,
        Context,
        ContextOffset,
        FirstJoin,
        TmpOrderJoin,
        OrderJoin,
        GroupJoin_Before,
        GroupJoin_After,
        TmpGroupJoin_Before,
        TmpGroupJoin_After,
        OffsetLeftJoin,
        TmpOffsetLeftJoin,
        GroupFilterJoin,
        TmpGroupFilterJoin,
        AppendCalcValue_Before_Original,
        AppendCalcValue_Before_Avg,
        AppendCalcValue_Before_Union,
        AppendCalcValue_After_Original,
        AppendCalcValue_After_Avg,
        AppendCalcValue_After_Union,
        AppendCalcValue_Before_Done,
        AppendCalcValue_After_Done,
        TmpAppendCalcValue_Before_Done,
        TmpAppendCalcValue_After_Done,
        PartitionUnionTable,
        GroupUnionTable,
        GroupAggregation,
        GroupAggregation_Before,
        GroupAggregation_After,
        GroupValue,
        GroupValue_Before,
        GroupValue_After,
        GroupValue_Before_AVG,
        GroupValue_After_AVG,
        GroupFilter,
        ContextReduce,
        ContextHandle
    }
}
