/*
 * Resolves function names to SQL expression builders and hands each call's argument descriptors to
 * the matching builder. The constructor takes a literal formatter and a function formatter, then
 * registers one builder per supported name: GetFunctionBuilder creates the builder, and
 * RegisterFunctionBuilder stores it under the name the builder itself reports. Build later looks a
 * name up in that table and returns whatever the builder produces. The builders for BeginsWith,
 * EndsWith, Contains, DoesNotContain and DoesNotBeginWith are given this manager and the literal
 * formatter, so they hold a reference to the same table that the constructor is still filling when
 * they are created.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Aggregates;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Conditional;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Conversion;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Logical;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Math;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Miscellaneous;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Text;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Window;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    internal class ExpressionBuilderManager
    {
        /// <summary>
        /// Passed to most builders that GetFunctionBuilder creates; the Switch, Filter and
        /// Aggregate builders get no formatter, and BeginsWith and EndsWith get the literal
        /// formatter instead.
        /// </summary>
        private readonly FunctionFormatter _functionFormatter;
        /// <summary>
        /// Read by GetFunctionBuilder for the BeginsWith, EndsWith, Contains, DoesNotContain and
        /// DoesNotBeginWith builders, so it must be assigned before the first
        /// RegisterFunctionBuilder call.
        /// </summary>
        private readonly LiteralFormatter _literalFormatter;
        /// <summary>
        /// Keyed by each builder's FunctionName with the default case-sensitive string comparer, so
        /// a lookup must match that name exactly, letter case included; the table is filled only in
        /// the constructor.
        /// </summary>
        private readonly Dictionary<string, FunctionBuilder> _functionBuilders = new Dictionary<string, FunctionBuilder>();
        
        /// <summary>
        /// Both formatters are required, and functionFormatter is checked first, so when both are
        /// null the exception names functionFormatter. Both fields are set before registration
        /// starts because GetFunctionBuilder reads them.
        /// </summary>
        public ExpressionBuilderManager(LiteralFormatter literalFormatter, FunctionFormatter functionFormatter)
        {
            if (functionFormatter == null )
                throw new ArgumentNullException(nameof(functionFormatter));

            _functionFormatter = functionFormatter;

            if (literalFormatter == null)
                throw new ArgumentNullException(nameof(literalFormatter));

            _literalFormatter = literalFormatter;


            // Registration happens inside the constructor, one call per name, so the table grows
            // in this order and any builder created here sees only the entries registered before
            // it.
            RegisterFunctionBuilder("If");
            RegisterFunctionBuilder("In");
            RegisterFunctionBuilder("NotIn");
            RegisterFunctionBuilder("Switch");

            // Conversion
            RegisterFunctionBuilder("Binary16");
            RegisterFunctionBuilder("Decimal");
            RegisterFunctionBuilder("Int");
            RegisterFunctionBuilder("Float");
            RegisterFunctionBuilder("Text");
            RegisterFunctionBuilder("Guid");

            // Date/Time
            RegisterFunctionBuilder("DateAdd");
            RegisterFunctionBuilder("DateDiff");
            RegisterFunctionBuilder("Date");
            RegisterFunctionBuilder("DateOnly");
            RegisterFunctionBuilder("DateTime");
            RegisterFunctionBuilder("Now");
            RegisterFunctionBuilder("Today");
            RegisterFunctionBuilder("Day");
            RegisterFunctionBuilder("DayOfWeek");
            RegisterFunctionBuilder("DayOfYear");
            RegisterFunctionBuilder("Hour");
            RegisterFunctionBuilder("Minute");
            RegisterFunctionBuilder("Month");
            RegisterFunctionBuilder("Quarter");
            RegisterFunctionBuilder("Second");
            RegisterFunctionBuilder("Week");
            RegisterFunctionBuilder("Year");

            // Logical
            RegisterFunctionBuilder("And");
            RegisterFunctionBuilder("Or");
            RegisterFunctionBuilder("Not");

            // Mathematical
            RegisterFunctionBuilder("Mod");
            RegisterFunctionBuilder("Trunc");
            RegisterFunctionBuilder("Round");

            // Operator
            RegisterFunctionBuilder("Add");
            RegisterFunctionBuilder("Subtract");
            RegisterFunctionBuilder("Multiply");
            RegisterFunctionBuilder("Divide");
            RegisterFunctionBuilder("EqualTo");
            RegisterFunctionBuilder("GreaterThan");
            RegisterFunctionBuilder("GreaterThanOrEqualTo");
            RegisterFunctionBuilder("LessThan");
            RegisterFunctionBuilder("LessThanOrEqualTo");
            RegisterFunctionBuilder("NotEqualTo");
            RegisterFunctionBuilder("Exponential");
            RegisterFunctionBuilder("Negate");
            RegisterFunctionBuilder("Between");
            // BeginsWith and EndsWith are created with a reference to this manager, whose table at
            // this moment holds only the builders registered above.
            RegisterFunctionBuilder("BeginsWith");
            RegisterFunctionBuilder("EndsWith");

            // String
            RegisterFunctionBuilder("Concat");
            RegisterFunctionBuilder("Length");
            RegisterFunctionBuilder("Substring");
            RegisterFunctionBuilder("Left");
            RegisterFunctionBuilder("Right");
            RegisterFunctionBuilder("Upper");
            RegisterFunctionBuilder("Lower");
            RegisterFunctionBuilder("LeftTrim");
            RegisterFunctionBuilder("RightTrim");
            RegisterFunctionBuilder("Find");
            RegisterFunctionBuilder("Replace");
            
            // Contains, DoesNotContain and DoesNotBeginWith also receive this manager while
            // Filter, the aggregates and the window functions are not yet registered.
            RegisterFunctionBuilder("Contains");
            RegisterFunctionBuilder("DoesNotContain");
            RegisterFunctionBuilder("DoesNotBeginWith");
            
            // miscellaneous
            RegisterFunctionBuilder("Filter");


            // aggregate
            RegisterFunctionBuilder("Count");
            RegisterFunctionBuilder("CountDistinct");
            RegisterFunctionBuilder("Max");
            RegisterFunctionBuilder("Min");
            RegisterFunctionBuilder("SqSum");
            RegisterFunctionBuilder("Sum");
            RegisterFunctionBuilder("SumDistinct");
            RegisterFunctionBuilder("Avg");
            RegisterFunctionBuilder("StDev");
            RegisterFunctionBuilder("StDevP");
            RegisterFunctionBuilder("Var");
            RegisterFunctionBuilder("VarP");
            // Aggregate's builder, like those for Switch and Filter, is created without any
            // formatter.
            RegisterFunctionBuilder("Aggregate");

            // window
            RegisterFunctionBuilder("Over");
            // The window names from Over to FirstValue all map to WindowFunctionBuilder instances
            // that differ only in the name passed to them.
            RegisterFunctionBuilder("PartitionBy");
            RegisterFunctionBuilder("OrderBy");
            RegisterFunctionBuilder("Rows");
            RegisterFunctionBuilder("WindowFrame");
            RegisterFunctionBuilder("Range");
            RegisterFunctionBuilder("RowNumber");
            RegisterFunctionBuilder("Rank");
            RegisterFunctionBuilder("DenseRank");
            RegisterFunctionBuilder("FirstValue");
        }

        /// <summary>
        /// Looks up the builder by exact name and forwards the arguments. Example: Build(name, a,
        /// b) hands a two-element array to the builder stored under name, and Build(name) with no
        /// arguments hands it an empty array. A null functionName makes TryGetValue throw
        /// ArgumentNullException before this check.
        /// </summary>
        public SqlExpressionDescriptor Build(string functionName, params SqlExpressionDescriptor[] arguments)
        {
            if (!_functionBuilders.TryGetValue(functionName, out var functionBuilder))
            {
                // Unknown names, including names that differ only in letter case, end here, and
                // the requested name is carried as the exception's actual value.
                throw new ArgumentOutOfRangeException(nameof(functionName), functionName, "The given function is not available for the current instance.");
            }

            return functionBuilder.Build(arguments);
        }

        /// <summary>
        /// Factory for one builder per name. RegisterFunctionBuilder passes _functionFormatter as
        /// formatter, while _literalFormatter and this are read from the instance. Where several
        /// names share a builder class, functionName is passed along so each instance knows which
        /// operation it stands for.
        /// </summary>
        private FunctionBuilder GetFunctionBuilder(string functionName, FunctionFormatter formatter)
        {
            switch (functionName)
            {
                // conditional
                case "If":
                    return new IfFunctionBuilder(formatter);
                case "In":
                    return new InFunctionBuilder(formatter);
                case "NotIn":
                    return new NotInFunctionBuilder(formatter);
                case "Switch":
                    // Switch is the only conditional builder created without the formatter.
                    return new SwitchFunctionBuilder();
                    
                // conversion
                case "Binary16":
                    return new Binary16FunctionBuilder(formatter);
                case "Int":
                    return new IntFunctionBuilder(formatter);
                case "Decimal":
                    return new DecimalFunctionBuilder(formatter);
                case "Float":
                    return new FloatFunctionBuilder(formatter);
                case "Text":
                    return new TextFunctionBuilder(formatter);
                case "Guid":
                    return new GuidFunctionBuilder(formatter);

                // date time
                case "DateAdd":
                    // DateAdd, DateDiff, Date, DateOnly, DateTime, Now and Today each have a
                    // dedicated builder class.
                    return new DateAddFunctionBuilder(formatter);
                case "DateDiff":
                    return new DateDiffFunctionBuilder(formatter);
                case "Date":
                    return new DateFunctionBuilder(formatter);
                case "DateOnly":
                    return new DateOnlyFunctionBuilder(formatter);
                case "DateTime":
                    return new DateTimeFunctionBuilder(formatter);
                case "Now":
                    return new NowFunctionBuilder(formatter);
                case "Today":
                    return new TodayFunctionBuilder(formatter);
                case "Day":
                    // Day through Year all share DatepartFunctionBuilder and differ only in the
                    // functionName handed to it.
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "DayOfWeek":
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "DayOfYear":
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "Hour":
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "Minute":
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "Month":
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "Quarter":
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "Second":
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "Week":
                    return new DatepartFunctionBuilder(functionName, formatter);
                case "Year":
                    return new DatepartFunctionBuilder(functionName, formatter);

                // logical
                case "And":
                    // And and Or share the binary logical builder, while Not uses the unary one.
                    return new BinaryLogicalFunctionBuilder(functionName, formatter);
                case "Or":
                    return new BinaryLogicalFunctionBuilder(functionName, formatter);
                case "Not":
                    return new UnaryLogicalFunctionBuilder(functionName, formatter);

                // math
                case "Mod":
                    return new ModFunctionBuilder(formatter);
                case "Trunc":
                    return new TruncFunctionBuilder(formatter);
                case "Round":
                    return new RoundFunctionBuilder(formatter);
                // operators
                case "Add":
                    // Add, Subtract and Multiply share ArithmeticFunctionBuilder, but Divide has
                    // its own builder class.
                    return new ArithmeticFunctionBuilder(functionName, formatter);
                case "Subtract":
                    return new ArithmeticFunctionBuilder(functionName, formatter);
                case "Multiply":
                    return new ArithmeticFunctionBuilder(functionName, formatter);
                case "Divide":
                    return new DivideFunctionBuilder(formatter);
                case "EqualTo":
                    // EqualTo and NotEqualTo have dedicated builders, while the four ordering
                    // comparisons share ComparisonFunctionBuilder.
                    return new EqualToFunctionBuilder(formatter);
                case "GreaterThan":
                    return new ComparisonFunctionBuilder(functionName, formatter);
                case "GreaterThanOrEqualTo":
                    return new ComparisonFunctionBuilder(functionName, formatter);
                case "LessThan":
                    return new ComparisonFunctionBuilder(functionName, formatter);
                case "LessThanOrEqualTo":
                    return new ComparisonFunctionBuilder(functionName, formatter);
                case "NotEqualTo":
                    return new NotEqualToFunctionBuilder(formatter);
                case "Exponential":
                    return new ExponentialFunctionBuilder(formatter);
                case "Negate":
                    return new NegateFunctionBuilder(formatter);
                case "Between":
                    return new BetweenFunctionBuilder(formatter);
                case "BeginsWith":
                    // These two receive the literal formatter and the manager instead of the
                    // function formatter.
                    return new BeginsWithFunctionBuilder(_literalFormatter, this);
                case "EndsWith":
                    return new EndsWithFunctionBuilder(_literalFormatter, this);
                // text
                case "Concat":
                    return new ConcatFunctionBuilder(formatter);
                case "Length":
                    return new LengthFunctionBuilder(formatter);
                case "Substring":
                    return new SubstringFunctionBuilder(formatter);
                case "Left":
                    // Left and Right share SideSubstringFunctionBuilder, and Upper, Lower,
                    // LeftTrim and RightTrim share StringProcessingFunctionBuilder; in each case
                    // functionName tells them apart.
                    return new SideSubstringFunctionBuilder(functionName, formatter);
                case "Right":
                    return new SideSubstringFunctionBuilder(functionName, formatter);
                case "Upper":
                    return new StringProcessingFunctionBuilder(functionName, formatter);
                case "Lower":
                    return new StringProcessingFunctionBuilder(functionName, formatter);
                case "LeftTrim":
                    return new StringProcessingFunctionBuilder(functionName, formatter);
                case "RightTrim":
                    return new StringProcessingFunctionBuilder(functionName, formatter);
                case "Find":
                    return new FindFunctionBuilder(formatter);
                case "Replace":
                    return new ReplaceFunctionBuilder(formatter);
                case "Contains":
                    // The constructor argument order for these three is manager, function
                    // formatter, literal formatter, which differs from the BeginsWith pair.
                    return new ContainsFunctionBuilder(this, formatter, _literalFormatter);
                case "DoesNotContain":
                    return new DoesNotContainFunctionBuilder(this, formatter, _literalFormatter);
                case "DoesNotBeginWith":
                    return new DoesNotBeginWithFunctionBuilder(this, formatter, _literalFormatter);
                // miscellaneous
                case "Filter":
                    // Filter, like Switch and Aggregate, is created without a formatter or the
                    // manager.
                    return new FilterFunctionBuilder();
                // aggregate
                case "Count":
                    // Count and CountDistinct share one builder class, and the ten numeric
                    // aggregates from Max to VarP share NumericAggregateFunctionBuilder.
                    return new CountFunctionBuilder(functionName,formatter);
                case "CountDistinct":
                    return new CountFunctionBuilder(functionName, formatter);
                case "Max":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "Min":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "SqSum":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "Sum":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "SumDistinct":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "Avg":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "StDev":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "StDevP":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "Var":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "VarP":
                    return new NumericAggregateFunctionBuilder(functionName, formatter);
                case "Aggregate":
                    return new AggregateFunctionBuilder();
                // window
                case "Over":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "PartitionBy":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "OrderBy":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "Rows":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "WindowFrame":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "Range":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "RowNumber":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "Rank":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "DenseRank":
                    return new WindowFunctionBuilder(functionName, formatter);
                case "FirstValue":
                    return new WindowFunctionBuilder(functionName, formatter);
            }

            // Reached for any name without a case. RegisterFunctionBuilder then reads FunctionName
            // from this null result and throws NullReferenceException, so a new name needs both a
            // case here and a registration call.
            return null;
        }
        
        /// <summary>
        /// Creates the builder for functionName and stores it under the builder's own FunctionName,
        /// not under the string passed in. A null or empty name throws ArgumentException whose
        /// message is the parameter name.
        /// </summary>
        private void RegisterFunctionBuilder(string functionName)
        {
            if (string.IsNullOrEmpty(functionName))
            {
                throw new ArgumentException(nameof(functionName));
            }

            var functionBuilder = GetFunctionBuilder(functionName, _functionFormatter);

            // Dictionary.Add throws ArgumentException if two builders report the same
            // FunctionName, which aborts construction of the manager.
            _functionBuilders.Add(functionBuilder.FunctionName, functionBuilder);
        }
    }
}
