using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL
{
    /// <summary>
    /// Read-only summary of a parsed query: the secured entities it touches, the security filter as
    /// a syntax tree, and the DISTINCT flag. Implementations supply all values, since no member has
    /// a setter.
    /// </summary>
    public interface IQueryInfor
    {
        /// <summary>
        /// 查询中包含的安全实体，如果安全实体是数据集，只输出数据集名称
        /// </summary>
        IReadOnlyList<string> SecurityEntities { get; }

        /// <summary>
        /// 查询中的安全控制条件，输出抽象语法树
        /// </summary>
        ExpressionItem SecurityFilter { get; }

        /// <summary>
        /// 基于安全实体(表/视图)、GroupBy、Union、Intersect等属性计算基础实体，可以比较如果两个查询中基础实体是否属于同一个（暂未实现）
        /// </summary>
        string BaseEntity { get; }

        /// <summary>
        /// 是否使用DISTINCT限定符
        /// </summary>
        bool Distinct { get; }

        IEnumerable<string> IntersectionNodes { get; }
    }

    /// <summary>
    /// SELECT列中属性表达方式
    /// <para>（所有列均使用完整路径，实施数据模型应用范围限定 ）设置选项为[完整路径模式]；</para>
    /// <para>（所有列均使用ColumnAlias.TableAlias方式，实体范围限定 ）设置选项为[表属性模式]；</para>
    /// </summary>
    public enum AttributeMode
    {
        /// <summary>
        /// 所有列均使用A.B...C.D的完整路径形式，实施数据模型应用范围限定
        /// </summary>
        FullPath,
        /// <summary>
        /// 属性名使用[AS]ColumnAlias.TableAlias形式输出
        /// </summary>
        TableAttribute,
        Default = FullPath,
    }

    /// <summary>
    /// DQL Join类型
    /// </summary>
    public enum JoinType
    {
        /// <summary>
        /// Members number from 0 in declaration order, so inserting or reordering them changes the
        /// stored numeric values.
        /// </summary>
        Inner,
        Left,
        Right,
        Outer,
        Cross,
    }

}
