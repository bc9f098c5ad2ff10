/*
 * Compiles Trim as RightTrim applied to the result of LeftTrim, using two helper builders held by
 * each instance.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    internal class TrimFunctionBuilder : BaseTextFunctionBuilder
    {
        public TrimFunctionBuilder() : base("Trim", 1)
        {
        }

        LeftTrimFunctionBuilder _leftTrim = new LeftTrimFunctionBuilder();
        RightTrimFunctionBuilder _rightTrim = new RightTrimFunctionBuilder();

        public override CompileNode Build(IBuildContext buildContext, System.Collections.Generic.IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            var values = _leftTrim.Build(buildContext, arguments, bFilter);
            // The left-trimmed node becomes the sole argument of the right-trim build, which gives
            // RightTrim(LeftTrim(x)).
            return _rightTrim.Build(buildContext, new System.Collections.Generic.List<CompileNode>() { values }, bFilter);
        }
    }
}
