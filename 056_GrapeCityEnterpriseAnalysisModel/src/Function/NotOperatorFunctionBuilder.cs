/*
 * Declares the Not logical operator builder with symbol "!" and name "Not", inheriting the Boolean
 * result type.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    /// <summary>
    /// “非”
    /// </summary>
    class NotOperatorFunctionBuilder : LogicalOperatorFunctionBuilder
    {
        #region 构造函数
        public NotOperatorFunctionBuilder()
            : base("!", "Not")
        { }
        #endregion
    }
}
