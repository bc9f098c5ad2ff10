/*
 * One filter condition on a table column: expression, operator, value data type, value, filter
 * type and a multi-value flag. DataSetFilterTree derives from it and copies these same members in
 * its own Clone.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;

    [Serializable]
    public class DataSetFilter : ICloneable
    {
        public string FilterExpression
        { get; set; }

        public string Operator { get; set; }
        public string FilterValueDataType { get; set; }
        public FilterValue FilterValue { get; set; }

        /// <summary>过滤器对应的。table名称</summary>
        public string Table { get; set; }

        /// <summary>过滤器对应的列的名称</summary>
        public string Column { get; set; }

        public FilterType FilterType { get; set; }
        public bool Multivalue { get; set; }

        /// <summary>
        /// Only FilterValue has its own Clone call, and a null value stays null; the rest are
        /// strings, an enum and a bool assigned directly.
        /// </summary>
        public virtual object Clone()
        {
            var result = new DataSetFilter()
            {
                FilterExpression = FilterExpression,
                Operator = Operator,
                FilterValueDataType = FilterValueDataType,
                FilterValue = FilterValue?.Clone() as FilterValue,
                Table = Table,
                Column = Column,
                FilterType = FilterType,
                Multivalue = Multivalue,
            };
            return result;
        }
    }
}
