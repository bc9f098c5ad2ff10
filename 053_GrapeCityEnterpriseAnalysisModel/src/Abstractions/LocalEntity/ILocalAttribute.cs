namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
    /// <summary>
    /// 本地实体属性
    /// </summary>
    public interface ILocalAttribute
    {
        /// <summary>
        /// 实体属性名称
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 实体属性绑定名称
        /// </summary>
        string Binding { get; }
        /// <summary>
        /// CLR实体属性类型
        /// </summary>
        string CLRDataTypeName { get; }
    }
}
