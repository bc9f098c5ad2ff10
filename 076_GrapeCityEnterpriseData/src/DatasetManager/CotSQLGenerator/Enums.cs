/*
 * Enumerations that label the columns and items of the generated SQL: the kind of calculated value
 * a column holds, the role of a dimension or aggregation, the item kind, a column's logical data
 * type, and operator and attribute kinds. No member of a first block has an explicit value, so
 * members count up from 0 in declaration order. The alias blocks refer to their targets by name
 * and so follow any renumbering, but inserting a member mid-block shifts every later number.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    #region CalcValueType

    /// <summary>
    /// Identity, aggregation, moving and running accumulation, rank, percent and date offset
    /// values, each split into partition and group forms and some into filtered forms. The
    /// SumForAvgOnAvg and CountForAvgOnAvg members are paired parts of an average of averages.
    /// </summary>
    internal enum CalcValueType
    {
        None,
        IdentityValue_Partition,
        IdentityValue_Group,
        IdentityValue_Partition_Filter,
        IdentityValue_Group_Filter,
        AggregationValue_Partition,
        AggregationValue_Partition_SumForAvgOnAvg,
        AggregationValue_Partition_CountForAvgOnAvg,
        AggregationValue_Group,
        AggregationValue_Group_SumForAvgOnAvg,
        AggregationValue_Group_CountForAvgOnAvg,
        AccumulationValue_Moving_Group,
        AccumulationValue_Moving_Partition,
        AccumulationValue_Moving_Group_SumForAvgOnAvg,
        AccumulationValue_Moving_Group_CountForAvgOnAvg,
        AccumulationValue_Moving_Partition_SumForAvgOnAvg,
        AccumulationValue_Moving_Partition_CountForAvgOnAvg,
        AccumulationValue_Running_Partition,
        AccumulationValue_Running_Group,
        AccumulationValue_Running_Partition_SumForAvgOnAvg,
        AccumulationValue_Running_Partition_CountForAvgOnAvg,
        AccumulationValue_Running_Group_SumForAvgOnAvg,
        AccumulationValue_Running_Group_CountForAvgOnAvg,
        RankValue_Group,
        RankValue_Partition,
        RankValue_Group_Filter,
        RankValue_Partition_Filter,
        PercentValue_Group,
        PercentValue_Partition,
        DateOffsetValue,
        Order,
        OrderDST,

        // The names the window builders tag their columns with. "WithoutDivideColumn", "OverSeries"
        // and "TotalRows" are the partition kinds, the others the group kinds ("WithDivideColumn" is
        // picked for DivideTypeEnum.Column, a group); the "Average" forms are the count parts of an
        // average of averages.
        AggregationOverSeries = AggregationValue_Partition,
        AggregationOverXAxis = AggregationValue_Group,
        AggregationAvgOnAvgWithDivideColumn = AggregationValue_Group_SumForAvgOnAvg,
        AggregationAvgOnAvgWithoutDivideColumn = AggregationValue_Partition_SumForAvgOnAvg,
        CountForAvgOnAvg = AggregationValue_Partition_CountForAvgOnAvg,
        CountForAvgOnAvgOverXAxis = AggregationValue_Group_CountForAvgOnAvg,
        AccumulationWithDivideColumn = AccumulationValue_Running_Group,
        AccumulationWithoutDivideColumn = AccumulationValue_Running_Partition,
        AccumulationAvgOnAvgWithDivideColumn = AccumulationValue_Running_Group_SumForAvgOnAvg,
        AccumulationAvgOnAvgWithoutDivideColumn = AccumulationValue_Running_Partition_SumForAvgOnAvg,
        AccumulationAvgOnAvgWithDivideColumnAverage = AccumulationValue_Running_Group_CountForAvgOnAvg,
        AccumulationAvgOnAvgWithoutDivideColumnAverage = AccumulationValue_Running_Partition_CountForAvgOnAvg,
        /// <summary>
        /// SumTotalRows and MovingAccumulationAvgWithoutDivideColumn are one value,
        /// AccumulationValue_Moving_Partition, so a switch cannot give them separate cases.
        /// SumTotalColumns and MovingAccumulationAvgWithDivideColumn are likewise one value.
        /// </summary>
        SumTotalRows = AccumulationValue_Moving_Partition,
        SumTotalColumns = AccumulationValue_Moving_Group,
        MovingAccumulationAvgWithDivideColumn = AccumulationValue_Moving_Group,
        MovingAccumulationAvgWithoutDivideColumn = AccumulationValue_Moving_Partition,
        MovingAvgOnAvgWithDivideColumn = AccumulationValue_Moving_Group_SumForAvgOnAvg,
        MovingAvgOnAvgWithoutDivideColumn = AccumulationValue_Moving_Partition_SumForAvgOnAvg,
        MovingAvgOnAvgWithDivideColumnAverage = AccumulationValue_Moving_Group_CountForAvgOnAvg,
        MovingAvgOnAvgWithoutDivideColumnAverage = AccumulationValue_Moving_Partition_CountForAvgOnAvg,
        RankTotalRows = RankValue_Partition,
        RankTotalColumns = RankValue_Group,
        RankAfterFiltersTotalRows = RankValue_Partition_Filter,
        RankAfterFiltersTotalColumns = RankValue_Group_Filter,
        PercentTotalRows = PercentValue_Partition,
        PercentTotalColumns = PercentValue_Group,
        IdentityValueOverSeries = IdentityValue_Partition,
        IdentityValueOverXAxis = IdentityValue_Group
    }

    #endregion

    #region DimensionType

    /// <summary>
    /// None is declared last, so a default or unset DimensionType is Dimension (0), not None,
    /// unlike CalcValueType, where None is 0.
    /// </summary>
    internal enum DimensionType
    {
        Dimension,
        Offset,
        Order,
        First,
        Sort,
        GroupBy,
        OrderBy,
        ComplexField,
        None
    }

    #endregion

    #region AggregationValueType
    /// <summary>
    /// Here too None is last, so default(AggregationValueType) is Value.
    /// </summary>
    internal enum AggregationValueType
    {
        Value,
        ValueForCalcValue,
        ValueForCalcFilter,
        Inner,
        First,
        Sort,
        Order,
        SumForAvgOnAvg,
        CountForAvgOnAvg,
        IdentityValue,
        RankValue,
        None
    }
    #endregion

    #region  ItemType
    internal enum ItemType
    {
        Item,
        Function,
        Window,
        Order
    }
    #endregion

    #region  ColumnLogicalDataType
    public enum ColumnLogicalDataType
    {
        Number,
        Text,
        DateTime,
        Date,
        Boolean,
        GUID,
        Binary,
        DateTimeOffset,
        DateOffset,

        // Other spellings of the same types.
        String = Text,
        Bool = Boolean,
        Guid = GUID,
        /// <summary>
        /// Datetimeoffset differs from DateTimeOffset only in case, so case-sensitive Enum.Parse
        /// accepts both spellings, and they give the same value as OlapDateTime.
        /// </summary>
        Datetimeoffset = DateTimeOffset,
        OlapDateTime = DateTimeOffset
    }
    #endregion

    #region LogicOperator
    /// <summary>
    /// Logical operators whose names are written into generated conditions.
    /// </summary>
    internal enum LogicOperator
    {
        /// <summary>
        /// AND is the only member, so it is the only operator name this enum can supply.
        /// </summary>
        AND
    }
    #endregion

    #region AttributeType
    internal enum AttributeType
    {
        Function,
        UnaryOperator,
        BinaryOperator,
        Other,
    }
    #endregion
}
