/*
 * Registers the arithmetic, comparison, logical and text operator builders with the function
 * table.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    class OperatorFunctionLoader : FunctionLoader
    {
        internal override void RegisteredFunctions()
        {
            //算术操作符
            RegisteredOperator<ExponentialOperatorFunctionBuilder>();
            RegisteredOperator<AddOperatorFunctionBuilder>();
            RegisteredOperator<SubtractOperatorFunctionBuilder>();
            RegisteredOperator<MultiplyOperatorFunctionBuilder>();
            RegisteredOperator<ModOperatorFunctionBuilder>();

            // Division is registered through Registered instead of RegisteredOperator, once as an
            // operator builder and once as a function builder.
            Registered<DivideOperatorFunctionBuilder>();
            Registered<DivideFunctionBuilder>();

            //比较操作符
            EqualToOperatorFunctionBuilder equalTo = new EqualToOperatorFunctionBuilder();
            // The equality builder is registered by hand under "==", its FunctionName and its
            // MappedFunctionName, with all three keys pointing at one shared instance.
            Functions.RegisteredFunction("==", equalTo);
            Functions.RegisteredFunction(equalTo.FunctionName, equalTo);
            Functions.RegisteredFunction(equalTo.MappedFunctionName, equalTo);
            RegisteredOperator<GreaterThanOperatorFunctionBuilder>();
            RegisteredOperator<GreaterThanOrEqualToOperatorFunctionBuilder>();
            RegisteredOperator<LessThanOperatorFunctionBuilder>();
            RegisteredOperator<LessThanOrEqualToOperatorFunctionBuilder>();
            // Not-equal uses its own builder, which rewrites comparisons against boolean
            // constants.
            RegisteredOperator<NotEqualToOperatorFunctionBuilder>();

            //逻辑操作符
            RegisteredOperator<NotOperatorFunctionBuilder>();
            RegisteredOperator<AndOperatorFunctionBuilder>();
            RegisteredOperator<OrOperatorFunctionBuilder>();


            //文本操作符
            RegisteredOperator<TextConcatOperatorFunctionBuilder>();
        }

    }
}
