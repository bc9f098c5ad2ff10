/*
 * Defines a tree of query nodes: each IDaxElement has a kind, a parent link, child elements and an
 * untyped value, and can clone itself. The enums give node kinds and finer sub-kinds for names,
 * group-by columns, filters, expressions and table sources.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public enum JsonDaxType
    {
        Table,
        GroupByColumnName,
        Name,
        Expression,
        FilterExpression,   // 本节点的子节点全部为过滤表达式(内容)
        OrderBy,
        Constant,

    }

    public enum JsonDaxNameType
    {
        None,
        Column,
        Table_Column,
        Table_Column_Exact,
        Dimension_Order,
        Value_CalcType,

    }
    /// <summary>
    /// Repeats the first four members of JsonDaxNameType in the same order, so their numeric values
    /// match; the last two name kinds have no group-by counterpart.
    /// </summary>
    public enum JsonDaxGroupByColumnNameType
    {
        None,
        Column,
        Table_Column,
        Table_Column_Exact
    }

    public enum JsonDaxFilterExpressionType
    {
        Condition,
    }
    public enum JsonDaxExpressionType
    {
        None,
        /// <summary>
        /// 列
        /// </summary>
        Column,
        /// <summary>
        /// 表名.列名
        /// </summary>
        Table_Column,
        /// <summary>
        /// 函数(非聚合函数)
        /// </summary>
        Function,
        /// <summary>
        /// 聚合函数
        /// </summary>
        FunctionX,
        /// <summary>
        /// 计算表达式，由列，上下文改变，函数，聚合函数，计算字段，常量构成
        /// </summary>
        Complex,
        /// <summary>
        /// 常量
        /// </summary>
        Constant,
        /// <summary>
        /// null
        /// </summary>
        Null,
        /// <summary>
        /// 二元运算
        /// </summary>
        BinaryOperator,
        /// <summary>
        /// 自定义函数
        /// </summary>
        UserDefined
    }

    public enum JsonTableType
    {
        None,
        TableName,
        Expression
    }

    public interface IDaxElement
    {
        JsonDaxType DaxType { get; set; }
        /// <summary>
        /// Parent and Elements can both be set, so placing a child under a node means setting both
        /// sides, because nothing here links them.
        /// </summary>
        IDaxElement Parent { get; set; }
        List<IDaxElement> Elements { get; set; }
        /// <summary>
        /// Typed as object, so readers must cast it to whatever the node holds.
        /// </summary>
        object Value { get; set; }
        /// <summary>
        /// Whether child elements are copied or shared is left to each implementation.
        /// </summary>
        IDaxElement Clone();
    }
}
