/*
 * Fills a function compiler registry for semantic model expressions by registering one compiler
 * per function descriptor as soon as an instance is constructed. Each function is paired with a
 * compiler class chosen by its kind. Most aggregates share AggregateFunctionCompiler, while
 * Average, the conditional functions, date arithmetic, arithmetic, comparison and the
 * not-null-first-argument functions each use their dedicated classes. The rest use the plain
 * FunctionCompiler. Every compiler receives this manager itself as its first argument.
 */
namespace GrapeCity.DataModel.SemanticProvider.Compilation;

public class SemanticModelFunctionCompilerManager : FunctionCompilerManager
{
    public SemanticModelFunctionCompilerManager()
    {
        // Registration runs inside the constructor, so the registry is fully populated before the
        // instance can be used, for example by SemanticModelCompiler.DefaultInstance.
        RegisterFunctionCompilers();
    }

    private void RegisterFunctionCompilers()
    {
        //Aggregate functions
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Count));
        // Apart from Average, every aggregate descriptor in this group is handled by the same
        // AggregateFunctionCompiler class, differing only by descriptor.
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.CountDistinct));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Max));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Min));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.SqSum));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Sum));
        // Average is the one aggregate given its own compiler class, AverageFunctionCompiler.
        AddFunctionCompiler(new AverageFunctionCompiler(this, FunctionDescriptors.Average));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.StDev));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.StDevP));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Var));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.VarP));
        AddFunctionCompiler(new AggregateFunctionCompiler(this, FunctionDescriptors.Aggregate));

        //Conditional functions
        AddFunctionCompiler(new IfFunctionCompiler(this, FunctionDescriptors.If));
        // In, NotIn and Switch, like If on the preceding line, each have a dedicated compiler
        // class, unlike most other groups.
        AddFunctionCompiler(new InFunctionCompiler(this, FunctionDescriptors.In));
        AddFunctionCompiler(new NotInFunctionCompiler(this, FunctionDescriptors.NotIn));
        AddFunctionCompiler(new SwitchFunctionCompiler(this, FunctionDescriptors.Switch));

        //Data type conversion functions
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Binary16));
        // The conversion functions all use the plain FunctionCompiler, with only the descriptor
        // varying.
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Decimal));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Float));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Int));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Text));

        //Date/time functions
        AddFunctionCompiler(new DateArithmeticFunctionCompiler(this, FunctionDescriptors.DateAdd));
        // DateDiff shares DateArithmeticFunctionCompiler with DateAdd. The remaining date and time
        // functions below use the plain FunctionCompiler.
        AddFunctionCompiler(new DateArithmeticFunctionCompiler(this, FunctionDescriptors.DateDiff));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Date));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DateOnly));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DateTime));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Now));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Today));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Day));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DayOfWeek));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DayOfYear));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Hour));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Minute));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Month));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Quarter));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Second));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Week));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Year));

        //Logical operator functions
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.And));
        // The logical functions And, Or and Not all use the plain FunctionCompiler.
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Or));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Not));

        //Mathematical functions
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Mod));
        // Mod, just above, uses the plain FunctionCompiler, while Trunc, Round and the four basic
        // operations use ArithmeticFunctionCompiler.
        AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Trunc));
        AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Round));
        AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Add));
        AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Subtract));
        AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Multiply));
        AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Divide));

        //Comparison Operator functions
        AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.EqualTo));
        // The comparison functions, including EqualTo before this line, share
        // ComparisonFunctionCompiler.
        AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.GreaterThan));
        AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.GreaterThanOrEqualTo));
        AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.LessThan));
        AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.LessThanOrEqualTo));
        AddFunctionCompiler(new ComparisonFunctionCompiler(this, FunctionDescriptors.NotEqualTo));
        // Exponential sits in the comparison group but is registered with
        // ArithmeticFunctionCompiler. Negate and Between use the plain FunctionCompiler.
        AddFunctionCompiler(new ArithmeticFunctionCompiler(this, FunctionDescriptors.Exponential));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Negate));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Between));

        //Text functions
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.BeginsWith));
        // Substring uses NotNullFirstArgumentFunctionCompiler, while the neighbouring text
        // functions use the plain FunctionCompiler.
        AddFunctionCompiler(new NotNullFirstArgumentFunctionCompiler(this, FunctionDescriptors.Substring));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Left));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Right));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Upper));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Lower));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.LeftTrim));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.RightTrim));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Concat));
        // Find is the other text function registered with NotNullFirstArgumentFunctionCompiler.
        AddFunctionCompiler(new NotNullFirstArgumentFunctionCompiler(this, FunctionDescriptors.Find));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Length));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Replace));

        //Rich text (html) functions
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.Contains));
        // The rich text functions, including Contains on the line before, use the plain
        // FunctionCompiler.
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DoesNotContain));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.DoesNotBeginWith));

        //User symbol functions
        AddFunctionCompiler(new NotNullFirstArgumentFunctionCompiler(this, FunctionDescriptors.Filter));
        // Filter, registered just above, uses NotNullFirstArgumentFunctionCompiler, while
        // GetUserValue and GetUserValues use the plain FunctionCompiler.
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.GetUserValue));
        AddFunctionCompiler(new FunctionCompiler(this, FunctionDescriptors.GetUserValues));
    }
}
