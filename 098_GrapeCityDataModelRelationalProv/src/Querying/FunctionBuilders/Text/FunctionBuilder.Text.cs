using System;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Text
{
    internal class ConcatFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConcatFunctionBuilder"/> class.
        /// </summary>
        /// <param name="formatter">The function formatter.</param>
        public ConcatFunctionBuilder(FunctionFormatter formatter)
            : base(SqlDataType.String)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Concat";
            }
        }

        const SqlDataType _returnType = SqlDataType.String;

        /// <summary>
        /// Formats the value.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns></returns>
        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Both arguments are checked because either side of the concatenation may be a Guid.
            CastGuidIfNecessary( arguments[0] );
            CastGuidIfNecessary( arguments[1] );
            return _formatter.FormatConcat(arguments[0].SqlExpression, arguments[1].SqlExpression);
        }

        private void CastGuidIfNecessary(SqlExpressionDescriptor sqlExpressionDescriptor)
        {
            // Only Guid arguments are rewritten; every other type is passed to FormatConcat as it
            // is.
            if ( sqlExpressionDescriptor.ExpressionReturnType != SqlDataType.Guid )
                return;

            // This mutates the caller's descriptor, so the cast stays in its SqlExpression after
            // this call. A Guid has 36 characters in its hyphenated text form, so "36" is the text
            // length passed to FormatText.
            sqlExpressionDescriptor.SqlExpression = _formatter.FormatText(
                sqlExpressionDescriptor.SqlExpression, "36" );
        }

    }

    /// <summary>
    /// Checks whether one string contains a specified substring.
    /// </summary>
    /// <remarks>
    /// Contains( expression -> string, string_value -> string ) : Boolean
    /// Contains( expression -> string, field_expression -> string ) : Boolean
    /// </remarks>
    internal class ContainsFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private readonly FunctionFormatter _formatter;
        private readonly LiteralFormatter _literalFormatter;
        private const SqlDataType ReturnType = SqlDataType.Boolean;

        internal ContainsFunctionBuilder
            (
                ExpressionBuilderManager builderMgr,
                FunctionFormatter formatter,
                LiteralFormatter literalFormatter
            )
            : base( ReturnType )
        {
            _builderMgr = builderMgr;
            _formatter = formatter;
            _literalFormatter = literalFormatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Contains";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            // A literal second argument becomes a LIKE pattern; any other expression goes through
            // Find below.
            var literalExpression = arguments[1] as SqlLiteralExpressionDescriptor;
            if (literalExpression != null)
            {
                string constantStr = literalExpression.LiteralValue;
                // The value is wrapped in % on both sides before quoting, so "abc" becomes the
                // literal '%abc%'. Any % or _ already in the value is not escaped and still acts
                // as a wildcard.
                string pattern = _literalFormatter.Format(
                    SemanticModeling.Definition.DataType.String, 
                    string.Format("%{0}%", constantStr)).FirstOrDefault();
                return _formatter.FormatContains(arguments[0].SqlExpression, pattern);
            }
            // A second argument typed as Null produces an IS NULL test on that argument itself,
            // not a comparison with the first argument.
            if (arguments[1].ExpressionReturnType == SqlDataType.Null)
                return string.Format("{0} IS NULL", arguments[1].SqlExpression);

            // The result should be greater than 0 (i.e. the index of the occurrence of the left substring in the right string)
            SqlExpressionDescriptor findResultExpression = _builderMgr.Build( "Find", arguments[0], arguments[1] );

            // Find returns a 1-based position and 0 when there is no match, so any value above 0
            // means the substring was found.
            return _builderMgr.Build( "GreaterThan", findResultExpression,
                new SqlLiteralExpressionDescriptor( "0", SqlDataType.Int32, false ) ).SqlExpression;
        }
    }

    /// <summary>
    /// Checks whether a specified string does not begin with a specified substring.
    /// </summary>
    /// <remarks>
    /// DoesNotBeginWith ( expression -> string, constant -> string ) : Boolean
    /// DoesNotBeginWith ( expression -> string, property_value -> string ) : Boolean
    /// </remarks>
    internal class DoesNotBeginWithFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private readonly FunctionFormatter _formatter;
        private readonly LiteralFormatter _literalFormatter;
        private const SqlDataType ReturnType = SqlDataType.Boolean;

        internal DoesNotBeginWithFunctionBuilder
            (
                ExpressionBuilderManager builderMgr,
                FunctionFormatter formatter,
                LiteralFormatter literalFormatter
            )
            : base( ReturnType )
        {
            _builderMgr = builderMgr;
            _formatter = formatter;
            _literalFormatter = literalFormatter;
        }

        public override string FunctionName
        {
            get
            {
                return "DoesNotBeginWith";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            var literalExpression = arguments[1] as SqlLiteralExpressionDescriptor;
            if (literalExpression != null)
            {
                // the second argument is a literal 
                string constantStr = literalExpression.LiteralValue;
                // Only a trailing % is added, so "ab" becomes 'ab%' and the test anchors at the
                // start of the string.
                string pattern = _literalFormatter.Format(
                    SemanticModeling.Definition.DataType.String, 
                    string.Format("{0}%", constantStr)).FirstOrDefault();
                return _formatter.FormatDoesNotBeginWith(arguments[0].SqlExpression, pattern);
            }
            // The second argument is an expression that calculates to a literal string
            // Assume that all strings begin with empty strings and therefore the result of DoesNotBeginWith is false
            // If the second arguments is not empty string, then the result of DoesNotBeginWith is true 
            // if the first argument's length is less than the second one's or its substring 
            // (with length equal to that of the second argument) is not equal to the second argument.

            SqlExpressionDescriptor argument1 = arguments[1];

            // The length of the prefix decides how many leading characters of the first argument
            // are compared, for example Length("ab") = 2 compares Left(x, 2).
            SqlExpressionDescriptor leftLengthExpression = _builderMgr.Build( "Length", argument1 );
            SqlExpressionDescriptor leftSubstring = _builderMgr.Build( "Left", arguments[0], leftLengthExpression );

            // The result depends on the NotEqualTo builder, which also handles nullable operands.
            return _builderMgr.Build( "NotEqualTo", leftSubstring, argument1 ).SqlExpression;
        }
    }

    /// <summary>
    /// Checks whether a string does not contain a specified substring.
    /// </summary>
    /// <remarks>
    /// DoesNotContain( expression -> string, constant -> string ) : Boolean
    /// DoesNotContain( expression -> string, property_value -> string ) : Boolean
    /// </remarks>
    internal class DoesNotContainFunctionBuilder : FunctionBuilder
    {
        private readonly ExpressionBuilderManager _builderMgr;
        private readonly FunctionFormatter _formatter;
        private readonly LiteralFormatter _literalFormatter;
        private const SqlDataType ReturnType = SqlDataType.Boolean;

        internal DoesNotContainFunctionBuilder
            (
                ExpressionBuilderManager builderMgr,
                FunctionFormatter formatter,
                LiteralFormatter literalFormatter
            )
            : base( ReturnType )
        {
            _builderMgr = builderMgr;
            _formatter = formatter;
            _literalFormatter = literalFormatter;
        }

        public override string FunctionName
        {
            get
            {
                return "DoesNotContain";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            var literalExpression = arguments[1] as SqlLiteralExpressionDescriptor;
            if (literalExpression != null)
            {
                //the second argument is a literal 
                string constantStr = literalExpression.LiteralValue;
                // Same %value% pattern as Contains, handed to the negating formatter.
                string pattern = _literalFormatter.Format(
                    SemanticModeling.Definition.DataType.String, string.Format("%{0}%", constantStr)).FirstOrDefault();
                return _formatter.FormatDoesNotContain(arguments[0].SqlExpression, pattern);
            }
            // Mirrors Contains: a Null-typed second argument gives an IS NOT NULL test on that
            // argument.
            if (arguments[1].ExpressionReturnType == SqlDataType.Null)
                return string.Format("{0} IS NOT NULL", arguments[1].SqlExpression);

            // Check where the result of Find(h, <string>) is equal to 0 (i.e. Left string does not occur in right string)
            SqlExpressionDescriptor findResultExpression = _builderMgr.Build( "Find", arguments[0], arguments[1] );

            string equalZeroString = _builderMgr.Build
                ( "EqualTo", findResultExpression, new SqlLiteralExpressionDescriptor( "0", SqlDataType.Int32, false ) ).SqlExpression;
            // Account for NULL string expressions in foreign DBs
            string isNullString = string.Format( "{0} IS NULL", findResultExpression.SqlExpression );
            // The IS NULL branch makes a NULL Find result count as "does not contain" instead of
            // dropping the row as unknown.
            return string.Format( "{0} or {1}", equalZeroString, isNullString );
        }
    }

    /// <summary>
    /// Returns the start position of a specified substring within a specified string. 
    /// Position 1 is the first position in the string. 
    /// This function returns 0 if the substring was not found or if the substring has zero length.
    /// </summary>
    /// <remarks>
    /// Find( expression -> String, string_value -> String ) : Int32
    /// Find( expression1 -> String, expression2 -> String ) : Int32
    /// </remarks>
    internal class FindFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const SqlDataType _returnType = SqlDataType.Int32;
        internal FindFunctionBuilder( FunctionFormatter formatter )
            : base( _returnType )
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Find";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            // Argument order passes straight to the formatter; the documented meaning is the
            // position of the second string inside the first.
            return _formatter.FormatFind( arguments[0].SqlExpression, arguments[1].SqlExpression );
        }
    }

    /// <summary>
    /// Returns the number of characters in the specified string expression either including trailing blanks or 
    /// not including trailing blanks, depending on the database used.
    /// </summary>
    internal class LengthFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const SqlDataType _returnType = SqlDataType.Int32;
        /// <summary>
        /// Initializes a new instance of the <see cref="LengthFunctionBuilder"/> class.
        /// </summary>
        /// <param name="formatter">The function formatter.</param>
        internal LengthFunctionBuilder( FunctionFormatter formatter )
            : base( _returnType )
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Length";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            return _formatter.FormatLength( arguments[0].SqlExpression );
        }
    }

    /// <summary>
    /// Replaces string1 within string2 with string3.
    /// </summary>
    /// <remarks>
    /// Replace ( oldString -> string, findString -> string, replaceString -> string ) : Text
    /// </remarks>
    internal class ReplaceFunctionBuilder: FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const SqlDataType _returnType = SqlDataType.String;
        internal ReplaceFunctionBuilder( FunctionFormatter formatter )
            : base( _returnType )
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Replace";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            return _formatter.FormatReplace( arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression );
        }
    }

    /// <summary>
    /// Gets the left or right part of a specified string with the specified length.
    /// </summary>
    /// <remarks>
    /// Left( expression -> string, count -> Int64 ) : Text
    /// Right( expression -> string, int_value -> Int64 ) : Text
    /// </remarks>
    internal class SideSubstringFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const SqlDataType _returnType = SqlDataType.String;
        /// <summary>
        /// The name decides behaviour; only "Left" and "Right" can be formatted, and any other name
        /// fails when OnFormatValue runs, not when the builder is constructed.
        /// </summary>
        internal SideSubstringFunctionBuilder( string functionName, FunctionFormatter formatter )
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

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            // Left and Right share one builder and differ only in which formatter method is
            // called.
            switch ( _functionName )
            {
                case "Left":
                    return _formatter.FormatLeft( arguments[0].SqlExpression, arguments[1].SqlExpression );
                case "Right":
                    return _formatter.FormatRight( arguments[0].SqlExpression, arguments[1].SqlExpression );
                default:
                    throw new NotSupportedException( string.Format( "Function {0} is not supported", _functionName ) );
            }
        }
    }

    /// <summary>
    /// Converts a specified string to uppercase, lowercase, or trimmed of trailing white space.
    /// </summary>
    /// <remarks>
    /// Upper( expression -> String ) : String
    /// Lower( expression -> String ) : String
    /// RightTrim( expression -> String ) : String
    /// LeftTrim( expression -> String ) : String
    /// </remarks>
    internal class StringProcessingFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const SqlDataType _returnType = SqlDataType.String;
        /// <summary>
        /// Only Lower, Upper, RightTrim and LeftTrim are handled; any other name throws when the
        /// value is formatted.
        /// </summary>
        internal StringProcessingFunctionBuilder( string functionName, FunctionFormatter formatter )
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

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            switch ( _functionName )
            {
                case "Lower":
                    return _formatter.FormatLower( arguments[0].SqlExpression );
                case "Upper":
                    return _formatter.FormatUpper( arguments[0].SqlExpression );
                case "RightTrim":
                    return _formatter.FormatRightTrim( arguments[0].SqlExpression );
                case "LeftTrim":
                    return _formatter.FormatLeftTrim( arguments[0].SqlExpression );
                default:
                    throw new NotSupportedException( string.Format( "Function {0} is not supported.", _functionName ) );
            }
        }
    }

    /// <summary>
    /// Returns a substring of the specified text expression.
    /// </summary>
    /// <remarks>
    /// Substring( regularValue -> String, method -> Int64, length -> Int64 ) : String
    /// </remarks>
    internal class SubstringFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const SqlDataType _returnType = SqlDataType.String;
        internal SubstringFunctionBuilder( FunctionFormatter formatter )
            : base( _returnType )
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get
            {
                return "Substring";
            }
        }

        protected override string OnFormatValue( SqlExpressionDescriptor[] arguments )
        {
            return _formatter.FormatSubstring( arguments[0].SqlExpression, arguments[1].SqlExpression, arguments[2].SqlExpression );
        }
    }
}
