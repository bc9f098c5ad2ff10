/*
 * Supplies the next entity and attribute names, the same pair of methods that
 * IDaxExpressionBuilder also declares.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    /// <summary>
    /// 名字生成器，为编译的中间过程建模服务（表，字段名称生成器）
    /// </summary>
    interface IQueryModelNameGenerator
    {
        string GetNextEntityName();

        string GetNextAttributeName();
    }
}
