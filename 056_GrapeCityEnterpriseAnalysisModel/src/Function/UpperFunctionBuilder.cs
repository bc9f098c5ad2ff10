namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class UpperFunctionBuilder : BaseTextFunctionBuilder
    {
        /// <summary>
        /// Takes a single text argument.
        /// </summary>
        public UpperFunctionBuilder() : base("Upper", 1)
        {
        }
    }
}
