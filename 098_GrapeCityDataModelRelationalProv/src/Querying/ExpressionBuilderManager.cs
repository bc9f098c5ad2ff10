/*
 * Turns a function name and already-built argument descriptors into one SQL expression descriptor
 * by handing the work to a FunctionBuilder chosen for that name. The constructor creates one
 * builder for each supported name through GetFunctionBuilder and stores it in a dictionary. Every
 * later Build call for that name reuses that same instance. The two user-value functions are the
 * exception: Build creates a new builder for them on each call. The formatters and service
 * provider given to the constructor are kept for the manager's lifetime and passed to the
 * builders. A few text builders also receive the manager itself.
 */
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Aggregates;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conditional;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conversion;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.DateTime;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Logical;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Math;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Miscellaneous;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Operators;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Text;
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.UserContext;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using System;
using System.Collections.Generic;
using IServiceProvider = GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal class ExpressionBuilderManager
    { 
        /// <summary>
        /// This is the formatter argument GetFunctionBuilder receives during registration, so every
        /// registered builder that takes a function formatter shares this one instance.
        /// </summary>
        private readonly FunctionFormatter _functionFormatter;
        /// <summary>
        /// Keyed by each builder's own FunctionName property, not by the string passed to
        /// RegisterFunctionBuilder. Build finds a builder only when the requested name equals that
        /// property under the default string comparer, which is case-sensitive, so "sum" does not
        /// find "Sum".
        /// </summary>
        private readonly Dictionary<string, FunctionBuilder> _functionBuilders = new Dictionary<string, FunctionBuilder>();
        /// <summary>
        /// Passed directly to the user-value builders and to the BeginsWith, Contains,
        /// DoesNotContain and DoesNotBeginWith builders.
        /// </summary>
        private readonly LiteralFormatter _literalFormatter;
        /// <summary>
        /// Passed to the date-part builders and the two user-value builders; unlike the two
        /// formatters it is not checked for null and is handed on as given.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        public ExpressionBuilderManager(LiteralFormatter literalFormatter, FunctionFormatter functionFormatter, IServiceProvider serviceProvider)
        {
            
            // The formatters are checked in this order, so when both are null the exception names
            // functionFormatter.
            if (functionFormatter == null)
            {
                throw new ArgumentNullException("functionFormatter");
            }
            _functionFormatter = functionFormatter;
            if (literalFormatter == null)
            {
                throw new ArgumentNullException("literalFormatter");
            }
            _literalFormatter = literalFormatter;
            _serviceProvider = serviceProvider;

            // Registration must follow the field assignments, because RegisterFunctionBuilder and
            // GetFunctionBuilder read _functionFormatter, _literalFormatter and _serviceProvider
            // while creating each builder. Each name registered here needs a case in
            // GetFunctionBuilder; otherwise it returns null, reading FunctionName on it throws
            // NullReferenceException, and construction fails.
            RegisterFunctionBuilder("If");

            // Of the conditional names, only Switch gets a builder created without a formatter.
            RegisterFunctionBuilder("In");
            RegisterFunctionBuilder("NotIn");
            RegisterFunctionBuilder("Switch");

            // Registration order does not affect lookup, since each builder lands in the
            // dictionary under its own key.
            RegisterFunctionBuilder("Binary16");
            RegisterFunctionBuilder("Decimal");
            RegisterFunctionBuilder("Int");
            RegisterFunctionBuilder("Float");
            RegisterFunctionBuilder("Text");
            RegisterFunctionBuilder("Guid");

            // DateAdd through Today have dedicated builders, while the ten part names from Day to
            // Year all map to DatepartFunctionBuilder.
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

            RegisterFunctionBuilder("And");
            RegisterFunctionBuilder("Or");
            RegisterFunctionBuilder("Not");

            RegisterFunctionBuilder("Mod");
            RegisterFunctionBuilder("Trunc");
            RegisterFunctionBuilder("Round");

            // This group mixes arithmetic, comparison and a few predicates; several names share
            // one builder class and differ only by the name they pass in.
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
            RegisterFunctionBuilder("BeginsWith");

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
            RegisterFunctionBuilder("Contains");
            RegisterFunctionBuilder("DoesNotContain");
            RegisterFunctionBuilder("DoesNotBeginWith");

            RegisterFunctionBuilder("Filter");

            // Count and CountDistinct share one class, and Max through VarP share
            // NumericAggregateFunctionBuilder; Aggregate and Filter are built with no arguments.
            RegisterFunctionBuilder("Count");
            RegisterFunctionBuilder("CountDistinct");
            RegisterFunctionBuilder("Max");
            RegisterFunctionBuilder("Min");
            RegisterFunctionBuilder("SqSum");
            RegisterFunctionBuilder("Sum");
            RegisterFunctionBuilder("Avg");
            RegisterFunctionBuilder("StDev");
            RegisterFunctionBuilder("StDevP");
            RegisterFunctionBuilder("Var");
            RegisterFunctionBuilder("VarP");
            RegisterFunctionBuilder("Aggregate");
        }

        /// <summary>
        /// Resolves functionName to a builder and returns that builder's descriptor for the
        /// arguments, which are passed through unchanged.
        /// </summary>
        public SqlExpressionDescriptor Build(string functionName, params SqlExpressionDescriptor[] arguments)
        {
            FunctionBuilder builder;

            switch (functionName)
            {
                // The user-value functions bypass the dictionary. Each call builds a new instance
                // from the literal formatter and service provider, so they work even though the
                // constructor never registers them.
                case "GetUserValue":
                    return new GetUserValueFunctionBuilder(_literalFormatter, _serviceProvider).Build(arguments); 
                case "GetUserValues":
                    return new GetUserValuesFunctionBuilder(_literalFormatter, _serviceProvider).Build(arguments); 
                default:
                    // A null functionName skips both cases and reaches TryGetValue, which throws
                    // ArgumentNullException for a null key. Any other unregistered name, including
                    // a wrong-case one, ends in ArgumentOutOfRangeException carrying the rejected
                    // name.
                    if (!_functionBuilders.TryGetValue(functionName, out builder))
                    {
                        throw new ArgumentOutOfRangeException("functionName", functionName, "The given function is not available for the current instance."); 
                    }
                    break;
            }

            // Only the default branch reaches this line, and only after a successful lookup, so
            // builder is always assigned here.
            return builder.Build(arguments);
        }

        // When you add a new function against a new underlying provider, you can specify the specific formatter in this method.
        private FunctionBuilder GetFunctionBuilder(string functionName, FunctionFormatter formatter)
        {
            // Maps each known name to a new builder instance. Its only caller,
            // RegisterFunctionBuilder, always passes _functionFormatter; _literalFormatter and
            // _serviceProvider are read from the fields directly.
            switch (functionName)
            {
                case "If":
                    return new IfFunctionBuilder(formatter);
                case "In":
                    return new InFunctionBuilder(formatter);
                case "NotIn":
                    return new NotInFunctionBuilder(formatter);
                case "Switch":
                    // Switch, Filter and Aggregate are the only builders here created with no
                    // constructor arguments.
                    return new SwitchFunctionBuilder();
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
                case "DateAdd":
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
                    // All ten date-part names share one class, and the name passed in is what
                    // tells the instances apart. These are the only builders created in this
                    // method that receive the service provider.
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "DayOfWeek":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "DayOfYear":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "Hour":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "Minute":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "Month":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "Quarter":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "Second":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "Week":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "Year":
                    return new DatepartFunctionBuilder(functionName, formatter, _serviceProvider);
                case "And":
                    // And and Or share one class and are told apart by functionName; Not uses a
                    // separate unary class.
                    return new BinaryLogicalFunctionBuilder(functionName, formatter);
                case "Or":
                    return new BinaryLogicalFunctionBuilder(functionName, formatter);
                case "Not":
                    return new UnaryLogicalFunctionBuilder(functionName, formatter);
                case "Mod":
                    return new ModFunctionBuilder(formatter);
                case "Trunc":
                    return new TruncFunctionBuilder(formatter);
                case "Round":
                    return new RoundFunctionBuilder(formatter);
                case "Add":
                    // Add, Subtract and Multiply share ArithmeticFunctionBuilder keyed by name,
                    // whereas Divide has its own class and gets no name.
                    return new ArithmeticFunctionBuilder(functionName, formatter);
                case "Subtract":
                    return new ArithmeticFunctionBuilder(functionName, formatter);
                case "Multiply":
                    return new ArithmeticFunctionBuilder(functionName, formatter);
                case "Divide":
                    return new DivideFunctionBuilder(formatter);
                case "EqualTo":
                    // EqualTo and NotEqualTo have their own classes, while the four ordering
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
                    // BeginsWith receives the literal formatter and the manager itself but not the
                    // function formatter. Because this runs inside the constructor, builders
                    // registered after it, from Concat onward, are not yet in the dictionary when
                    // it receives the manager.
                    return new BeginsWithFunctionBuilder(_literalFormatter, this);
                case "Concat":
                    return new ConcatFunctionBuilder(formatter);
                case "Length":
                    return new LengthFunctionBuilder(formatter);
                case "Substring":
                    return new SubstringFunctionBuilder(formatter);
                case "Left":
                    // Left and Right share SideSubstringFunctionBuilder; Upper, Lower, LeftTrim
                    // and RightTrim share StringProcessingFunctionBuilder. In both cases the name
                    // distinguishes them.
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
                    // Contains, DoesNotContain and DoesNotBeginWith take the manager, the function
                    // formatter and the literal formatter, in that order.
                    return new ContainsFunctionBuilder(this, formatter, _literalFormatter);
                case "DoesNotContain":
                    return new DoesNotContainFunctionBuilder(this, formatter, _literalFormatter);
                case "DoesNotBeginWith":
                    return new DoesNotBeginWithFunctionBuilder(this, formatter, _literalFormatter);
                case "Filter":
                    return new FilterFunctionBuilder();
                case "Count":
                    return new CountFunctionBuilder(functionName, formatter);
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
            }

            // Reached for any name without a case. RegisterFunctionBuilder uses the result without
            // a null test, so the constructor must register only names handled above.
            return null;
        }

        private void RegisterFunctionBuilder(string functionName)
        {
            // Rejects null or empty names with ArgumentException before any builder is created;
            // every call in the constructor passes a non-empty literal.
            if (string.IsNullOrEmpty(functionName))
            {
                throw new ArgumentException("functionName");
            }

            var builder = GetFunctionBuilder(functionName, _functionFormatter);
            // The key comes from the builder rather than from functionName. A builder whose
            // FunctionName differs from the registered string is stored under its own name, and a
            // repeated FunctionName makes Dictionary.Add throw ArgumentException.
            _functionBuilders.Add(builder.FunctionName, builder); ;
        }

    }
}
