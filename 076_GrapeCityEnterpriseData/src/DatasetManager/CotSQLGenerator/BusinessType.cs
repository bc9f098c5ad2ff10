/*
 * Keys for the steps of the SQL generator pipeline. The first block has no explicit values, so its
 * members count up from 0 in declaration order. The second block gives other names to those same
 * numbers, so an alias and its target are one value to any comparison, switch or dictionary.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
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
        ContextHandle,

        // The names the pipeline steps register and look up. Dimension and Value are the sources
        // of the group tables before and after the calc filter: the filter table, and the filter
        // table joined to the reduced context.
        Dimension = Filter,
        Value = FilterJoin,
        ContextBeforeFilter = GroupAggregation_Before,
        ContextAfterFilter = GroupAggregation_After,
        ValueBeforeFilter = GroupValue_Before,
        ValueAfterFilter = GroupValue_After,
        ValueBeforeFilterAndOnAvg = GroupValue_Before_AVG,
        ValueAfterFilterAndOnAvg = GroupValue_After_AVG,
        ContextCalcField_Before = AppendCalcValue_Before_Original,
        ContextCalcField_After = AppendCalcValue_After_Original,
        ContextCalcField_Before_AVG = AppendCalcValue_Before_Avg,
        ContextCalcField_After_AVG = AppendCalcValue_After_Avg,
        ContextCalcField_Before_JoinCalcValues = AppendCalcValue_Before_Union,
        ContextCalcField_After_JoinCalcValues = AppendCalcValue_After_Union,
        /// <summary>
        /// AppendTableMoving and ContextCalcField_Before_JoinCalcValues both equal
        /// AppendCalcValue_Before_Union, so they cannot be told apart at run time, and ToString may
        /// print any of the three names. The same holds for AppendTableMovingFilter and
        /// ContextCalcField_After_JoinCalcValues.
        /// </summary>
        AppendTableMoving = AppendCalcValue_Before_Union,
        AppendTableMovingFilter = AppendCalcValue_After_Union,
        /// <summary>
        /// GroupAppendTableMoving and ValueBeforeFilter are both GroupValue_Before, and
        /// GroupAppendTableMovingFilter and ValueAfterFilter are both GroupValue_After.
        /// </summary>
        GroupAppendTableMoving = GroupValue_Before,
        GroupAppendTableMovingFilter = GroupValue_After,
        ExcludingMoving = PartitionUnionTable,
        ExcludingMovingGroup = GroupUnionTable
    }
}
