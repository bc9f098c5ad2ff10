using System;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Operators
{
    /// <summary>
    /// Performs addition operations with values of the numeric types such as Int32, Int64, or Double. 
    /// The function also can perform concatenation of strings, blob values, and enumerated values. 
    /// </summary>
    /// <remarks>
    /// Add( leftInt32 -> Int32, rightInt32 -> Int32 ) : Int32
    /// Add( leftInt64 -> Int64, rightInt64 -> Int64 ) : Int64
    /// Add( leftDouble -> Double, rightDouble -> Double ) : Double
    /// Add( leftString -> String, rightString -> String ) : String
    /// </remarks>
    internal class ArithmeticFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;

        /// <summary>
        /// No fixed return type is passed to the base; the type is worked out from the arguments in
        /// OnCalculateReturnDataType.
        /// </summary>
        internal ArithmeticFunctionBuilder( string functionName, FunctionFormatter formatter )
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return _functionName;
            }
        }

        /// <summary>
        /// Divide is not handled here; it has its own builder because its result type differs.
        /// </summary>
        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            switch ( _functionName )
            {
                case "Add":
                    return _formatter.FormatAdd( arguments[0].SqlExpression, arguments[1].SqlExpression );
                case "Subtract":
                    return _formatter.FormatSubtract( arguments[0].SqlExpression, arguments[1].SqlExpression );
                case "Multiply":
                    return _formatter.FormatMultiply( arguments[0].SqlExpression, arguments[1].SqlExpression );
                default:
                    throw new NotSupportedException( string.Format( "Function {0} is not supported.", _functionName ) );
            }
        }

        protected override SqlDataType OnCalculateReturnDataType( SqlExpressionDescriptor[] arguments )
        {
            // The result takes the higher-precedence operand type, as ranked by
            // GetHigherPrecedenceType.
            return GetHigherPrecedenceType( arguments[0].ExpressionReturnType, arguments[1].ExpressionReturnType );
        }
    }

    /// <summary>
    /// Performs division operations with values of the numeric types such as Int32, Int64, or Double. 
    /// </summary>
    /// <remarks>
    /// Divide( dividend -> Int32, divisor -> Int32 ) : Decimal
    /// Divide( dividend -> Int64, divisor -> Int64 ) : Decimal
    /// Divide( dividend -> Double, divisor -> Double ) : Double
    /// </remarks>
    internal class DivideFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        internal DivideFunctionBuilder( FunctionFormatter formatter )
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Divide";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            return _formatter.FormatDivide( arguments[0].SqlExpression, arguments[1].SqlExpression );
        }

        /// <summary>
        /// Division never reports an integer type: Double when either operand ranks as Double,
        /// otherwise Decimal, so 7 / 2 is typed Decimal rather than Int32.
        /// </summary>
        protected override SqlDataType OnCalculateReturnDataType( SqlExpressionDescriptor[] arguments )
        {
            if ( GetHigherPrecedenceType( arguments[0].ExpressionReturnType, arguments[1].ExpressionReturnType ) == SqlDataType.Double )
                return SqlDataType.Double;
            return SqlDataType.Decimal;
        }
    }

    /// <summary>
    /// Checks whether the string whose value is represented by the left expression begins with the string that is represented by the right expression.
    /// </summary>
    /// <remarks>
    /// BeginsWith( regularValue -> String, constant -> String ) : Boolean
    /// BeginsWith( regularValue -> String, property_value -> String ) : Boolean
    /// </remarks>
    internal class BeginsWithFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private const string SqlFormatString = "{0} LIKE {1}";

        // Wildcard characters of the LIKE operator
        static readonly char[] LikeWildcards = new char[] {'[', ']', '%', '_'};

        private readonly string _literalPrefix;
        private readonly string _literalSuffix;

        internal BeginsWithFunctionBuilder( LiteralFormatter literalFormatter, ExpressionBuilderManager builderMgr )
            : base( SqlDataType.Boolean )
        {
            if ( builderMgr == null )
                throw new ArgumentNullException( "builderMgr" );

            _builderMgr = builderMgr;

            // determine how the literal '' was converted into an escaped form in the target database
            var escapedLiteralEmptyString = literalFormatter.Format(
                SemanticModeling.Definition.DataType.String, "samplestring")[0].Replace( "samplestring", "" );
            // replace the empty string '' in the converted string with a samplestring '...' to obtain a prefix and suffix 
            _literalPrefix = escapedLiteralEmptyString.Length >= 2
                                 ? escapedLiteralEmptyString.Substring( 0, escapedLiteralEmptyString.Length - 1 )
                                 : string.Empty;
            _literalSuffix = escapedLiteralEmptyString.Length > 0
                                 ? escapedLiteralEmptyString[escapedLiteralEmptyString.Length - 1].ToString()
                                 : string.Empty;
        }

        public override string FunctionName
        {
            get
            {
                return "BeginsWith";
            }
        }

        protected override string FormatString
        {
            get
            {
                return SqlFormatString;
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            var pattern = arguments[1].SqlExpression;

            // The shortcut applies only when the right argument looks like a quoted literal in
            // this database's own format.
            if ( pattern.StartsWith( _literalPrefix ) && pattern.EndsWith( _literalSuffix ) )
            {
                var literalValue = pattern.Substring( _literalPrefix.Length, pattern.Length - _literalPrefix.Length - _literalSuffix.Length );
                // A literal with an embedded quote or a wildcard falls through to the Left/Length
                // comparison, which needs no escaping.
                if ( !literalValue.Contains("'") && literalValue.IndexOfAny( LikeWildcards ) < 0 )
                {
                    // The % goes inside the quotes, so 'ab' becomes 'ab%'.
                    var newPattern = _literalPrefix + literalValue + "%" + _literalSuffix;
                    var cmpResult = string.Format( SqlFormatString, arguments[0].SqlExpression, newPattern );
                    return cmpResult;
                }
            }

            // Determine the number of characters to cut from the left expression to obtain the length of the right expression
            var leftExpression = arguments[0];
            var rightExpression = arguments[1];
            // For a non-literal prefix, compare Left(value, Length(prefix)) with the prefix; for
            // example "abc" and "ab" compare Left("abc", 2) = "ab".
            var leftLengthExpression = _builderMgr.Build("Length", rightExpression);

            // Get the substring from the left expression
            var leftSubstring = _builderMgr.Build("Left", leftExpression, leftLengthExpression);

            // If the substring is equal to the value of the right expression, then the left string contains the right one
            return _builderMgr.Build( "EqualTo", leftSubstring, rightExpression ).SqlExpression;
        }
    }

    /// <summary>
    /// Checks whether the expression is within a range of expressions.
    /// </summary>
    /// <remarks>
    /// Between( regularValue -> Boolean, expression1 -> Boolean, expression2 -> Boolean ) : Boolean
    /// Between( regularValue -> Int32, expression1 -> Int32, expression2 -> Int32 ) : Boolean
    /// Between( regularValue -> Double, expression1 -> Double, expression2 -> Double ) : Boolean
    /// Between( regularValue -> String, expression1 -> String, expression2 -> String ) : Boolean
    /// Between( regularValue -> Guid, expression1 -> Guid, expression2 -> Guid ) : Boolean
    /// Between( regularValue -> Object, expression1 -> Object, expression2 -> Object ) : Boolean
    /// </remarks>
    internal class BetweenFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        /// <summary>
        /// Initializes a new instance of the <see cref="BetweenFunctionBuilder"/> class.
        /// </summary>
        /// <param name="formatter">The function formatter.</param>
        internal BetweenFunctionBuilder( FunctionFormatter formatter )
            : base( SqlDataType.Boolean )
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Between";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            return _formatter.FormatBetween( arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression );
        }
    }

    /// <summary>
    /// Performs a comparison operation of the specified type between two specified values.
    /// </summary>
    /// <remarks>
    /// GreaterThan( regularValue -> Int32, rightValue -> Int32 ) : Boolean
    /// GreaterThanOrEqualTo( regularValue -> Int64, rightValue -> Int64 ) : Boolean
    /// LessThan( regularValue -> Double, rightValue -> Double ) : Boolean
    /// LessThanOrEqualTo( regularValue -> Guid, rightValue -> Guid ) : Boolean
    /// EqualTo( regularValue -> String, rightValue -> String ) : Boolean
    /// EqualTo( regularValue -> Date, rightValue -> Date ) : Boolean
    /// EqualTo( regularValue -> Object, rightValue -> Object ) : Object
    /// EqualTo( regularValue -> Time, rightValue -> Time ) : Boolean
    /// NotEqualTo( regularValue -> Boolean, rightValue -> Boolean ) : Boolean
    /// </remarks>
    internal class ComparisonFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        const SqlDataType _returnType = SqlDataType.Boolean;

        public ComparisonFunctionBuilder( string functionName, FunctionFormatter formatter )
            : base( _returnType )
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return _functionName;
            }
        }

        protected FunctionFormatter Formatter
        {
            get
            {
                return _formatter;
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            // EqualTo and NotEqualTo are not in this switch; their subclasses override this
            // method.
            switch ( _functionName )
            {
                case "GreaterThan":
                    return Formatter.FormatGreaterThan( arguments[0].SqlExpression, arguments[1].SqlExpression );
                case "GreaterThanOrEqualTo":
                    return Formatter.FormatGreaterThanOrEqual( arguments[0].SqlExpression, arguments[1].SqlExpression );
                case "LessThan":
                    return Formatter.FormatLessThan( arguments[0].SqlExpression, arguments[1].SqlExpression );
                case "LessThanOrEqualTo":
                    return Formatter.FormatLessThanOrEqualTo( arguments[0].SqlExpression, arguments[1].SqlExpression );
                default:
                    throw new NotSupportedException( string.Format( "Function {0} is not supported.", _functionName ) );
            }
        }
    }

    /// <summary>
    /// Performs the equal to (=) operation between two specified values.
    /// </summary>
    /// <remarks>
    /// EqualTo( regularValue -> Boolean, rightValue -> Boolean ) : Boolean
    /// EqualTo( regularValue -> Int32, rightValue -> Int32 ) : Boolean
    /// EqualTo( regularValue -> Int64, rightValue -> Int64 ) : Boolean
    /// EqualTo( regularValue -> Double, rightValue -> Double ) : Boolean
    /// EqualTo( regularValue -> Guid, rightValue -> Guid ) : Boolean
    /// EqualTo( regularValue -> String, rightValue -> String ) : Boolean
    /// EqualTo( regularValue -> Date, rightValue -> Date ) : Boolean
    /// EqualTo( regularValue -> Object, rightValue -> Object ) : Object
    /// EqualTo( regularValue -> Time, rightValue -> Time ) : Boolean
    /// </remarks>
    internal class EqualToFunctionBuilder : ComparisonFunctionBuilder
    {
        internal EqualToFunctionBuilder( FunctionFormatter formatter )
            : base( "EqualTo", formatter )
        {
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            SqlExpressionDescriptor nullArgument = null;
            // A Null-typed operand on either side becomes an IS NULL test on the other side,
            // because "x = NULL" is never true in SQL.
            if ( arguments[1].ExpressionReturnType == SqlDataType.Null )
                nullArgument = arguments[0];
            else if ( arguments[0].ExpressionReturnType == SqlDataType.Null )
                nullArgument = arguments[1];

            if ( nullArgument != null )
                return string.Format( "{0} IS NULL", nullArgument.SqlExpression );

            // If the expression is defined by a non-nullable object, 
            // the SQL expression must be generated without the check for NULL.

            // The SQL operator '=' interprets the NULL  value as an unknown value, 
            // although two null objects are the same. So, two NULL values must be explicitly compared to each other.
            if ( arguments.All( d => d.IsNullable ) )
                return
                    string.Format( "({0} is null and {1} is null or {2})", arguments[0].SqlExpression, arguments[1].SqlExpression,
                        Formatter.FormatEqualTo( arguments[0].SqlExpression, arguments[1].SqlExpression ) );

            return Formatter.FormatEqualTo( arguments[0].SqlExpression, arguments[1].SqlExpression );
        }

        /// <summary>
        /// A comparison against a Null constant becomes an IS NULL test, which always yields true
        /// or false, never NULL.
        /// </summary>
        protected override bool OnCalculateIsNullable( SqlExpressionDescriptor[] arguments )
        {
            // If any of the argumetns is null constant, the condition makes two columns comparison to constant null
            // Therefore the result is always false as null = null comparison is false
            if ( arguments[0].ExpressionReturnType == SqlDataType.Null ||
                 arguments[1].ExpressionReturnType == SqlDataType.Null )
                return false;

            return base.OnCalculateIsNullable( arguments );
        }
    }

    /// <summary>
    /// Raises a base value to a specified exponent.
    /// </summary>
    /// <remarks>
    /// Exponential ( baseValue -> Double, exponent -> Double ) : Decimal
    /// </remarks>
    internal class ExponentialFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        /// <summary>
        /// The result is always typed Decimal, whatever the operand types are.
        /// </summary>
        internal ExponentialFunctionBuilder( FunctionFormatter formatter )
            : base( SqlDataType.Decimal )
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Exponential";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            return _formatter.FormatPower( arguments[0].SqlExpression, arguments[1].SqlExpression );
        }
    }

    /// <summary>
    /// Performs a unary minus operation on a specified number.
    /// </summary>
    /// <remarks>
    /// Negate( value -> Int32 ) : Int32
    /// Negate( value -> Int64 ) : Int64
    /// Negate( value -> Double ) : Double
    /// </remarks>
    internal class NegateFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        public NegateFunctionBuilder( FunctionFormatter formatter )
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Negate";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            return _formatter.FormatNegate( arguments[0].SqlExpression );
        }

        /// <summary>
        /// Negation keeps the operand's type, for example an Int64 input gives an Int64 result.
        /// </summary>
        protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            return arguments[0].ExpressionReturnType;
        }
    }

    /// <summary>
    /// Performs a not-equal to (&lt;&gt;) operation between two specified values.
    /// </summary>
    /// <remarks>
    /// NotEqualTo( regularValue -> Boolean, rightValue -> Boolean ) : Boolean
    /// NotEqualTo( regularValue -> Int32, rightValue -> Int32 ) : Boolean
    /// NotEqualTo( regularValue -> Int64, rightValue -> Int64 ) : Boolean
    /// NotEqualTo( regularValue -> Double, rightValue -> Double ) : Boolean
    /// NotEqualTo( regularValue -> Guid, rightValue -> Guid ) : Boolean
    /// NotEqualTo( regularValue -> String, rightValue -> String ) : Boolean
    /// NotEqualTo( regularValue -> Date, rightValue -> Date ) : Boolean
    /// NotEqualTo( regularValue -> Object, rightValue -> Object ) : Object
    /// NotEqualTo( regularValue -> Time, rightValue -> Time ) : Boolean
    /// </remarks>
    internal class NotEqualToFunctionBuilder : ComparisonFunctionBuilder
    {
        public NotEqualToFunctionBuilder( FunctionFormatter formatter )
            : base( "NotEqualTo", formatter )
        {
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            // A Null-typed operand on either side turns the test into IS NOT NULL on the other
            // operand.
            if ( arguments[1].ExpressionReturnType == SqlDataType.Null )
                return string.Format( "{0} IS NOT NULL", arguments[0].SqlExpression );

            if ( arguments[0].ExpressionReturnType == SqlDataType.Null )
                return string.Format( "{0} IS NOT NULL", arguments[1].SqlExpression );

            // Depending on whether the arguments are nullable or not, 
            // the correct number of check expressions must be included to the SQL
            // The correct SQL format strings in the case when:
            // arguments[0] is not nullable and arguments[1] is not nullable - "{0} <>  {1}"
            // arguments[0] is not nullable and arguments[1] is nullable     - {0} <>  {1} or {1} is null and {0} is not null
            // arguments[0] is nullable and arguments[1] is not nullable     - {0} <>  {1} or {0} is null and {1} is not null
            // arguments[0] is nullable and arguments[1] is nullable         - ({0} <>  {1} or {0} is null and {1} is not null or {1} is null and {0} is not null)
            var formatStringList = new[] {Formatter.FormatNotEqualTo( arguments[0].SqlExpression, arguments[1].SqlExpression )};
            // Each nullable side adds one clause, so a NULL against a non-null value counts as
            // "not equal" instead of unknown.
            if ( arguments[0].IsNullable )
                formatStringList = formatStringList.Concat( new[] {"{0} is null and {1} is not null"} ).ToArray();
            if ( arguments[1].IsNullable )
                formatStringList = formatStringList.Concat( new[] {"{1} is null and {0} is not null"} ).ToArray();

            // With both operands non-nullable, only the plain <> fragment is returned, without
            // parentheses.
            if ( formatStringList.Length == 1 ) // When there are no check string in the format string list
                return formatStringList[0];

            // The parentheses keep the OR chain together when it is combined with AND in a larger
            // condition.
            return
                "(" +
                string.Join( " or ",
                    formatStringList.Select( ( s, i ) => i == 0 ? s : string.Format( s, arguments[0].SqlExpression, arguments[1].SqlExpression ) ).ToArray() ) +
                ")";
        }

        /// <summary>
        /// A comparison with a Null constant becomes an IS NOT NULL test, which is never NULL.
        /// </summary>
        protected override bool OnCalculateIsNullable( SqlExpressionDescriptor[] arguments )
        {
            // If any of the argumetns is null constant, the condition makes two columns comparison to constant null
            // Therefore the result is always false as null = null comparison is false
            if ( arguments[0].ExpressionReturnType == SqlDataType.Null ||
                arguments[1].ExpressionReturnType == SqlDataType.Null )
                return false;

            return base.OnCalculateIsNullable( arguments );
        }
    }
}
