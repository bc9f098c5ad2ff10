/*
 * Describes a data set's custom SQL tables, given either as command text or as a stored procedure
 * with parameters, and the filter tree node that data sets use. Each Clone builds a new object:
 * strings, enums and bools are assigned directly, while the parameter collection, each parameter,
 * each child filter node and the filter value are cloned in turn. A cloned table or tree can
 * therefore be edited without reaching back into its source.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>数据集的自定义SQL表</summary>
    [Serializable]
    public class DataSetCustomTable : ICloneable
    {
        /// <summary>自定义表名称</summary>
        public string CustomName { get; set; }

        /// <summary>数据源ID</summary>
        public string DataSourceId { get; set; }

        /// <summary>数据集对应的SQLCommand</summary>
        public string SqlCommand { get; set; }

        /// <summary>自定义表类型</summary>
        public QueryType QueryType { get; set; }


        /// <summary>自定义表存储过程的Schema</summary>
        public string ProcedureSchema { get; set; }

        /// <summary>自定义表存储过程的名称</summary>
        public string ProcedureName { get; set; }

        /// <summary>自定义表存储过程的参数</summary>
        public CustomTableProcedureParameterCollection ProcedureParameters { get; set; }

        /// <summary>
        /// When ProcedureParameters is null here it stays null in the copy; otherwise the
        /// collection's own Clone copies its array element by element.
        /// </summary>
        public virtual object Clone()
        {
            var result = new DataSetCustomTable()
            {
                CustomName = CustomName,
                DataSourceId = DataSourceId,
                SqlCommand = SqlCommand,
                QueryType = QueryType,
                ProcedureSchema = ProcedureSchema,
                ProcedureName = ProcedureName,
                ProcedureParameters = ProcedureParameters?.Clone() as CustomTableProcedureParameterCollection,
            };
            return result;
        }
    }

    [Serializable]
    public class CustomTableProcedureParameterCollection: ICloneable
    {
        public CustomTableProcedureParameter[] Parameters { get; set; }

        /// <summary>
        /// A null Parameters array stays null in the copy, and an empty array yields a new empty
        /// array; each element is copied through its own Clone.
        /// </summary>
        public virtual object Clone()
        {
            var result = new CustomTableProcedureParameterCollection()
            {
                Parameters = Parameters?.Select(p => p.Clone())?.Cast<CustomTableProcedureParameter>().ToArray(),
            };
            return result;
        }
    }

    [Serializable]
    public class CustomTableProcedureParameter: ICloneable
    {
        /// <summary>参数名称</summary>
        public string ParameterName { get; set; }

        /// <summary>参数模式(输入/输出/输入输出)</summary>
        public string ParameterMode { get; set; }

        /// <summary>参数原始类型</summary>
        public string ParameterType { get; set; }

        /// <summary>参数位置(用于获取底层数据库的原始返回值)</summary>
        public string ParameterPosition { get; set; }

        /// <summary>参数类型(界面展示用类型)</summary>
        public string ParameterValueType { get; set; }

        /// <summary>参数默认值</summary>
        public string ParameterDefaultValue { get; set; }

        /// <summary>是否是输出结果集(oracle中结果集的特殊处理)</summary>
        public bool IsOutResultSet { get; set; }

        /// <summary>
        /// Every member is a string or a bool, so plain assignment gives a copy whose properties
        /// can be changed independently.
        /// </summary>
        public virtual object Clone()
        {
            var result = new CustomTableProcedureParameter()
            {
                ParameterName = ParameterName,
                ParameterMode = ParameterMode,
                ParameterType = ParameterType,
                ParameterPosition = ParameterPosition,
                ParameterValueType = ParameterValueType,
                ParameterDefaultValue = ParameterDefaultValue,
                IsOutResultSet = IsOutResultSet,
            };
            return result;
        }
    }

    /// <summary>
    /// A filter node that adds ConditionType and child nodes to the single-condition members it
    /// inherits; DataSetDocument uses one with ConditionType.AndGroup as the root of its filter
    /// tree.
    /// </summary>
    [Serializable]
    public class DataSetFilterTree : DataSetFilter
    {
        public ConditionType ConditionType { get; set; }
        /// <summary>
        /// Child nodes start as an empty list, so a new node can be filled without a null check.
        /// </summary>
        public List<DataSetFilterTree> ConditionItems { get; set; } = new List<DataSetFilterTree>();

        /// <summary>
        /// Clones each child recursively, so a tree three levels deep is copied at all three
        /// levels; a null ConditionItems list becomes a new empty list rather than null. The
        /// inherited members are copied here as in DataSetFilter.Clone, whose result type would be
        /// wrong for a tree node, so members added to DataSetFilter must be added here too.
        /// </summary>
        public override object Clone()
        {
            var result = new DataSetFilterTree()
            {
                ConditionType = ConditionType,
                ConditionItems = ConditionItems?.Select(c => c.Clone()).Cast<DataSetFilterTree>().ToList() ?? new List<DataSetFilterTree>(),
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
