using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
    /// <summary>
    /// 本地实体接口
    /// </summary>
    public interface ILocalEntity
    {
        /// <summary>
        /// 唯一性标识
        /// </summary>
        string Id { get; }
        /// <summary>
        /// 物理媒介（网络，文件位置 ，内存对象等）
        /// </summary>
        string Binding { get; }

        /// <summary>
        /// Column order here sets both the CREATE column order and the positional meaning of each
        /// data row.
        /// </summary>
        IReadOnlyList<ILocalAttribute> Attributes { get; }
    }
}
