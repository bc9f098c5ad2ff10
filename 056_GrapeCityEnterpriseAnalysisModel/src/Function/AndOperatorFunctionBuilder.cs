/*
 * Declares the And logical operator builder with symbol "&&" and name "And", inheriting the
 * Boolean result type.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// “与”
    /// </summary>
    class AndOperatorFunctionBuilder : LogicalOperatorFunctionBuilder
    {
        #region 构造函数
        public AndOperatorFunctionBuilder()
            : base("&&", "And")
        { }
        #endregion
    }
}
