/*
 * Turns a textual filter such as [Amount] > 10 and @p = "x" into a tree of WhereItem nodes using
 * Sprache parser combinators. ParseFilter is the entry point; it runs FilterExpression, which
 * wraps Filter and requires the whole input to be consumed. The grammar is a precedence ladder:
 * Filter (and/or) over Condition (comparisons) over Expr (+, -) over Term (*, /, %) over InnerTerm
 * (^) over Operand. Factor includes parenthesized filters and function arguments, so nesting
 * recurses back to Filter. Each binary level builds nodes through WhereItem.CreateBinaryOperator,
 * and most pieces skip surrounding whitespace.
 */
using SemanticModelDataProvider.Parsers.Bases;
using SemanticModelDataProvider.Parsers.Models;
using Sprache;
using System;
using System.Linq;
using SemanticModelDataProviderResources = SemanticModelDataProvider.Resources.SemanticModelDataProvider;

namespace SemanticModelDataProvider.Parsers
{
    /// <summary>
    /// Each grammar property builds a fresh parser on every access. Recursion such as Factor
    /// reaching Filter still terminates, because every query begins with a whitespace parser and
    /// later sources are only built inside query lambdas once input has matched.
    /// </summary>
    internal class FilterParser : AttributeParser
    {
        /// <summary>
        /// Keyword and operator texts are matched with Parse.IgnoreCase, so TRUE, Null or AND are
        /// accepted as well.
        /// </summary>
        private const string TrueString = "true";
        private const string FalseString = "false";
        private const string NullString = "null";
        private const string Not = "not";
        private const string AddOperator = "+";
        private const string SubtractOperator = "-";
        private const string MultiplyOperator = "*";
        private const string DivideOperator = "/";
        private const string ModuloOperator = "%";
        private const string EqualToOperator = "=";
        private const string ExponentialOperator = "^";
        private const string GreaterThanOperator = ">";
        private const string GreaterThanOrEqualToOperator = ">=";
        private const string LessThanOperator = "<";
        private const string LessThanOrEqualToOperator = "<=";
        private const string NotEqualToOperator = "<>";
        private const string AndOperator = "and";
        private const string OrOperator = "or";
        private const char CommaSymbol = ',';
        private const char LeftBracketSymbol = '(';
        private const char RightBracketSymbol = ')';
        private const char AtSignSymbol = '@';
        private const char DoubleQuoteSymbol = '"';
        private const char BackslashSymbol = '\\';
        private const char MinusSymbol = '-';
        private const char UnderscoreSymbol = '_';

        /// <summary>
        /// Null and empty input throw ArgumentNullException before any parsing is attempted.
        /// </summary>
        public WhereItem ParseFilter(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentNullException(nameof(input));
            }

            try
            {
                return FilterExpression.Parse(input);
            }
            catch (ParseException e)
            {
                // Any Sprache ParseException, including leftover text rejected by End, is rethrown
                // as ArgumentException with the parse error kept as the inner exception.
                throw new ArgumentException(SemanticModelDataProviderResources.FilterIsInvalidMessage, e);
            }
        }

        /// <summary>
        /// Matches a name that starts with letters or underscores and continues with letters,
        /// digits or underscores, trimming whitespace on both sides. For example, "_a1 " yields
        /// head "_a" and tail "1", giving "_a1".
        /// </summary>
        private Parser<string> Identifier
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from identifier in Parse.Letter.Or(Parse.Char(UnderscoreSymbol)).AtLeastOnce().Text()
                            .Then(head => Parse.LetterOrDigit.Or(Parse.Char(UnderscoreSymbol)).Many().Text().Select(tail => head + tail)).Text()
                       from trailing in Parse.WhiteSpace.Many()
                       select identifier;
            }
        }

        /// <summary>
        /// A call such as Math.Max(a, b): dotted identifiers are joined with "." into the function
        /// name, and each comma-separated argument is a full Filter. DelimitedBy needs at least one
        /// item, so an empty argument list does not match here.
        /// </summary>
        private Parser<WhereItem> Function
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from names in Identifier.DelimitedBy(Dot)
                       from lparen in Parse.Char(LeftBracketSymbol)
                       from expressions in Filter.DelimitedBy(Parse.Char(CommaSymbol))
                       from rparen in Parse.Char(RightBracketSymbol)
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(string.Join(".", names.ToArray()), ExpressionType.Function, expressions.ToArray());
            }
        }

        /// <summary>
        /// A bracketed reference such as [x] becomes an Attribute node. Its dotted segments, with
        /// or without their own brackets, are combined by the base GetFullName.
        /// </summary>
        private Parser<WhereItem> Attribute
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from open in Parse.Char('[')
                       from fullName in Parse.Or(NameWithBrackets, NameWithoutBrackets).DelimitedBy(Dot)
                       from close in Parse.Char(']')
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(GetFullName(fullName), ExpressionType.Attribute);
            }
        }

        /// <summary>
        /// Puts the square brackets back around a bracketed name segment, so GetFullName receives
        /// segments that still show which of them were bracketed.
        /// </summary>
        protected override Parser<string> NameWithBrackets
        {
            get
            {
                return base.NameWithBrackets.Select(nameInBrackets => "[" + nameInBrackets + "]");
            }
        }

        /// <summary>
        /// An @ followed by an identifier becomes a Parameter node holding the name without the @.
        /// </summary>
        private Parser<WhereItem> Parameter
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from open in Parse.Char(AtSignSymbol)
                       from parameter in Identifier
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(parameter, ExpressionType.Parameter);
            }
        }

        /// <summary>
        /// The null keyword becomes a Null node carrying DBNull.Value.
        /// </summary>
        private Parser<WhereItem> Null
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from nul in Parse.IgnoreCase(NullString)
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(DBNull.Value, ExpressionType.Null);
            }
        }

        /// <summary>
        /// Double-quoted text becomes a Constant node holding the unescaped string. Whether it
        /// denotes a date is left to whoever consumes the node.
        /// </summary>
        private Parser<WhereItem> StringOrDateTimeConstant
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from open in Parse.Char(DoubleQuoteSymbol)
                       from stringOrDateTime in Parse.Text(Parse.Many(Parse.Or(InnerQuotedString, QuotedString)))
                       from close in Parse.Char(DoubleQuoteSymbol)
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(stringOrDateTime, ExpressionType.Constant);
            }
        }

        /// <summary>
        /// Accepts any single character except a double quote, so an unescaped quote ends the
        /// string.
        /// </summary>
        private Parser<char> QuotedString
        {
            get
            {
                return from symbol in Parse.CharExcept(DoubleQuoteSymbol)
                       select symbol;
            }
        }

        /// <summary>
        /// Drops the backslash and keeps the following character literally, whatever it is.
        /// </summary>
        private Parser<char> InnerQuotedString
        {
            get
            {
                return from backslash in Parse.Char(BackslashSymbol)
                       from symbol in Parse.AnyChar
                       select symbol;
            }
        }

        /// <summary>
        /// The number is kept as its matched text, not converted. The sign is not part of it, so -5
        /// is parsed by NegativeNumericFactor as a unary minus applied to 5.
        /// </summary>
        private Parser<WhereItem> NumberConstant
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from number in Parse.Or(Parse.DecimalInvariant, Parse.Decimal)
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(number, ExpressionType.Constant);
            }
        }

        private Parser<WhereItem> BooleanConstant
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from boolean in Parse.Text(Parse.IgnoreCase(TrueString).Or(Parse.IgnoreCase(FalseString)))
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(bool.Parse(boolean), ExpressionType.Constant);
            }
        }

        /// <summary>
        /// A bare identifier becomes a Constant holding its text. The negative lookahead rejects an
        /// identifier followed by '(' so that the text is left as a call. Identifier has already
        /// consumed any whitespace, so "foo (" is rejected too.
        /// </summary>
        private Parser<WhereItem> OtherConstant
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from otherConstant in Identifier
                       from notLeftBracket in Parse.Not(Parse.Char(LeftBracketSymbol))
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(otherConstant, ExpressionType.Constant);
            }
        }

        private Parser<WhereItem> Factor
        {
            // Alternatives are tried in order, and Or backtracks on failure. Function precedes
            // OtherConstant so calls are not read as constants. Null and BooleanConstant precede
            // OtherConstant so null, true and false become typed constants rather than bare names.
            get { return FilterInParentheses.Or(Function).Or(Attribute).Or(Parameter).Or(Null).Or(StringOrDateTimeConstant).Or(NumberConstant).Or(BooleanConstant).Or(OtherConstant); }
        }

        private Parser<WhereItem> NegativeFactor
        {
            get
            {
                // NotEqualToBooleanFactor must come before NegativeBooleanFactor. Otherwise
                // "NotEqualTo(a, b)" would match the keyword "not" followed by a call named
                // "EqualTo".
                return NegativeNumericFactor.Or(NotEqualToBooleanFactor).Or(NegativeBooleanFactor);
            }
        }

        /// <summary>
        /// A leading '-' wraps the following Factor in a unary "-" node. Only a single Factor is
        /// negated, so -a^2 means (-a)^2 because InnerTerm applies ^ to operands.
        /// </summary>
        private Parser<WhereItem> NegativeNumericFactor
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from negative in Parse.Char(MinusSymbol)
                       from factor in Factor
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem("-", ExpressionType.UnaryOperator, new[] { factor });
            }
        }

        /// <summary>
        /// A leading not, in any casing, wraps the following Factor in a unary node whose name is
        /// always the lowercase "not".
        /// </summary>
        private Parser<WhereItem> NegativeBooleanFactor
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from negative in Parse.IgnoreCase(Not)
                       from factor in Factor
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem(Not, ExpressionType.UnaryOperator, new[] { factor });
            }
        }

        /// <summary>
        /// Produces a Function node named "NotEqualTo" with the same argument rules as Function.
        /// </summary>
        private Parser<WhereItem> NotEqualToBooleanFactor
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from hit in Parse.IgnoreCase("NotEqualTo")
                       from lparen in Parse.Char(LeftBracketSymbol)
                       from expressions in Filter.DelimitedBy(Parse.Char(CommaSymbol))
                       from rparen in Parse.Char(RightBracketSymbol)
                       from trailing in Parse.WhiteSpace.Many()
                       select new WhereItem("NotEqualTo", ExpressionType.Function, expressions.ToArray());
            }
        }

        /// <summary>
        /// Prefixed forms are tried first; a plain Factor is the fallback.
        /// </summary>
        private Parser<WhereItem> Operand
        {
            get { return NegativeFactor.Or(Factor); }
        }

        /// <summary>
        /// ChainRightOperator makes ^ right-associative, so 2^3^2 becomes 2^(3^2). It is the
        /// tightest binary level.
        /// </summary>
        private Parser<WhereItem> InnerTerm
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from innerTerm in Parse.ChainRightOperator(Exponential, Operand, WhereItem.CreateBinaryOperator)
                       from trailing in Parse.WhiteSpace.Many()
                       select innerTerm;
            }
        }

        /// <summary>
        /// Matches an operator text case-insensitively and returns the text as written, consuming
        /// whitespace on both sides.
        /// </summary>
        private Parser<string> Operator(string operatorSymbol)
        {
            return from leading in Parse.WhiteSpace.Many()
                   from op in Parse.Text(Parse.IgnoreCase(operatorSymbol))
                   from trailing in Parse.WhiteSpace.Many()
                   select op;
        }

        private Parser<string> Add
        {
            get { return Operator(AddOperator); }
        }

        private Parser<string> Subtract
        {
            get { return Operator(SubtractOperator); }
        }

        private Parser<string> Multiply
        {
            get { return Operator(MultiplyOperator); }
        }

        private Parser<string> Divide
        {
            get { return Operator(DivideOperator); }
        }

        private Parser<string> Modulo
        {
            get { return Operator(ModuloOperator); }
        }

        private Parser<string> EqualTo
        {
            get { return Operator(EqualToOperator); }
        }

        private Parser<string> Exponential
        {
            get { return Operator(ExponentialOperator); }
        }

        private Parser<string> GreaterThan
        {
            get { return Operator(GreaterThanOperator); }
        }

        private Parser<string> GreaterThanOrEqualTo
        {
            get { return Operator(GreaterThanOrEqualToOperator); }
        }

        private Parser<string> LessThan
        {
            get { return Operator(LessThanOperator); }
        }

        private Parser<string> LessThanOrEqualTo
        {
            get { return Operator(LessThanOrEqualToOperator); }
        }

        private Parser<string> NotEqualTo
        {
            get { return Operator(NotEqualToOperator); }
        }

        private Parser<string> And
        {
            get { return Operator(AndOperator); }
        }

        private Parser<string> Or
        {
            get { return Operator(OrOperator); }
        }

        /// <summary>
        /// Multiplication, division and modulo share one level and associate to the left, so a/b*c
        /// becomes (a/b)*c.
        /// </summary>
        private Parser<WhereItem> Term
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from term in Parse.ChainOperator(Multiply.Or(Divide).Or(Modulo), InnerTerm, WhereItem.CreateBinaryOperator)
                       from trailing in Parse.WhiteSpace.Many()
                       select term;
            }
        }

        /// <summary>
        /// Addition and subtraction share one level, bind looser than Term and associate to the
        /// left, so a-b+c becomes (a-b)+c.
        /// </summary>
        private Parser<WhereItem> Expr
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from expr in Parse.ChainOperator(Add.Or(Subtract), Term, WhereItem.CreateBinaryOperator)
                       from trailing in Parse.WhiteSpace.Many()
                       select expr;
            }
        }

        private Parser<WhereItem> Condition
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from condition in Parse.ChainOperator(NotEqualTo.Or(EqualTo).Or(GreaterThanOrEqualTo).Or(LessThanOrEqualTo).Or(GreaterThan).Or(LessThan), Expr,
                            WhereItem.CreateBinaryOperator)
                       from trailing in Parse.WhiteSpace.Many()
                       select condition;
            }
        }

        /// <summary>
        /// Parentheses restart at Filter, which lets them override every precedence level below it.
        /// </summary>
        private Parser<WhereItem> FilterInParentheses
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from lparen in Parse.Char(LeftBracketSymbol)
                       from filter in Filter
                       from rparen in Parse.Char(RightBracketSymbol)
                       from trailing in Parse.WhiteSpace.Many()
                       select filter;
            }
        }

        /// <summary>
        /// and and or share one precedence level and associate to the left, so "a or b and c"
        /// becomes (a or b) and c. Parentheses are needed to group and first.
        /// </summary>
        private Parser<WhereItem> Filter
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from filter in Parse.ChainOperator(And.Or(Or), Condition, WhereItem.CreateBinaryOperator)
                       from trailing in Parse.WhiteSpace.Many()
                       select filter;
            }
        }

        private Parser<WhereItem> FilterExpression
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from filter in Filter
                       from trailing in Parse.WhiteSpace.Many().End()
                       select filter;
            }
        }
    }
}
