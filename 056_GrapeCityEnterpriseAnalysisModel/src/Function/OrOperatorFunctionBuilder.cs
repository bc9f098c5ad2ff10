/*
 * Declares the Or logical operator builder with symbol "||" and name "Or", inheriting the Boolean
 * result type.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// “或”
    /// </summary>
    class OrOperatorFunctionBuilder : LogicalOperatorFunctionBuilder
    {
        #region 构造函数
        public OrOperatorFunctionBuilder()
            : base("||", "Or")
        { }
        #endregion
    }
}
