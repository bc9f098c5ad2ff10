/*
 * Turns nodes from the ANTLR parse tree for the DQL grammar into ExpressionItem trees. Each Visit
 * method checks which tokens or subrules are present, picks one case and builds an item with a
 * text or value, an ExpressionType and, for compound forms, child items. The methods recurse into
 * each other: VisitExpression dispatches to operands, functions, unary NOT and binary forms, and
 * functions add window parts through the partition, order and frame visitors. The class has no
 * fields, so one instance can visit any number of trees. Most methods throw when no case matches
 * instead of returning null.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime.Misc;
using antlr = GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL
{
    class QueryExpressionVisitor : antlr.DQLBaseVisitor<ExpressionItem>
    {
        /// <summary>
        /// Tests the keyword and literal tokens in the order listed and returns the first match.
        /// Literal text is kept as written, except that string quotes are removed.
        /// </summary>
        public override ExpressionItem VisitConst_value([NotNull] antlr.DQLParser.Const_valueContext context)
        {
            //[boolean]
            //[null]
            //STRING_LITERAL
            //NUMERIC_LITERAL
            //IDENTIFIER

            if (context.K_NULL() != null)
            {
                // NULL is the only case that produces ExpressionType.Null, and its value is
                // DBNull.Value rather than a C# null.
                return new ExpressionItem(
                    DBNull.Value,
                    ExpressionType.Null);
            }
            else if (context.K_TRUE() != null)
            {
                // TRUE and FALSE become boxed bool values, not the keyword text.
                return new ExpressionItem(
                    true,
                    ExpressionType.Const);
            }
            else if (context.K_FALSE() != null)
            {
                return new ExpressionItem(
                   false,
                   ExpressionType.Const);
            }
            else if (context.STRING_LITERAL() != null)
            {
                var text = context.STRING_LITERAL().GetText();
                // The first character decides which quote kind to trim, so 'abc' and "abc" both
                // yield abc. A value quoted one way keeps any quotes of the other kind.
                if (text.First() == '\'')
                {
                    text = text.Trim(new[] { '\'' });
                }
                else if (text.First() == '"')
                {
                    text = text.Trim(new[] { '"' });
                }
                return new ExpressionItem(
                    text,
                    ExpressionType.Const);
            }
            else if (context.NUMERIC_LITERAL() != null)
            {
                var text = context.NUMERIC_LITERAL().GetText();
                // Numeric literals are not converted: token text such as 12.5 is stored as the
                // string constant "12.5".
                return new ExpressionItem(
                    text,
                    ExpressionType.Const);
            }
            else if (context.IDENTIFIER() != null)
            {
                var text = context.IDENTIFIER().GetText();
                // A bare identifier in constant position becomes a Const string here, whereas
                // VisitAttribute gives the same token the Property type.
                return new ExpressionItem(
                    text,
                    ExpressionType.Const);
            }

            // Reached only when none of the tokens above is present, so callers see
            // InvalidCastException for any constant that matches no case.
            throw new InvalidCastException(context.GetText() + " is not a valid const value!");
        }

        /// <summary>
        /// Accepts only a node with exactly one child and returns its whole text, dots included, as
        /// a string constant. Any other child count throws.
        /// </summary>
        public override ExpressionItem VisitEnum_value([NotNull] antlr.DQLParser.Enum_valueContext context)
        {
            //[IDENTIFIER][DOT][IDENTIFIER]
            if (context.ChildCount != 1)
            {
                throw new InvalidCastException(context.GetText() + " is not a valid enum value!");
            }

            var text = context.GetText();
            return new ExpressionItem(
                text,
                ExpressionType.Const);
        }

        /// <summary>
        /// Delegates to the visitor for whichever subrule is present, testing them in the order
        /// below. A parenthesized operand is unwrapped by recursing into the inner operand, so (x)
        /// and x give the same item.
        /// </summary>
        public override ExpressionItem VisitOperand([NotNull] antlr.DQLParser.OperandContext context)
        {
            //attribute
            //parameter
            //signed_number
            //enum_value
            //const_value
            //[OPEN_PAR][operand][CLOSE_PAR]
            //DASH operand

            if (context.attribute() != null)
            {
                return VisitAttribute(context.attribute());
            }
            else if (context.parameter() != null)
            {
                return VisitParameter(context.parameter());
            }
            else if (context.signed_number() != null)
            {
                // The number keeps its text with the sign, so -5 becomes the Const string "-5".
                // This is the same item VisitSigned_number builds.
                var strValue = context.signed_number().GetText();
                return new ExpressionItem(
                    strValue,
                    ExpressionType.Const);
            }
            else if (context.enum_value() != null)
            {
                return VisitEnum_value(context.enum_value());
            }
            else if (context.const_value() != null)
            {
                return VisitConst_value(context.const_value());
            }
            //(<operand)
            else if (context.ChildCount == 3 && context.operand() != null)
            {
                // Three children with an inner operand is the parenthesized form, and the brackets
                // leave no trace in the result.
                return VisitOperand(context.operand());
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// The order of checks matters: single operand and function wrappers first, then two-child
        /// NOT, then three-child forms. Within the three-child forms, parentheses are told apart
        /// from binary operators by the text of the first and last child. For example, a &gt; 1 AND
        /// b &lt; 2 becomes a Binary item named AND whose two children are the Binary items &gt;
        /// and &lt;, following the nesting the parser produced.
        /// </summary>
        public override ExpressionItem VisitExpression([NotNull] antlr.DQLParser.ExpressionContext context)
        {
            //[OPEN_PAR
            //expression umn<op> expression
            //umn<op> expression
            //operand
            //function
            //expression comparing_operator expression
            //[NOT] expression
            //expression KW_AND expression
            //expression KW_OR expression
            //CLOSE_PAR
            //IDENTIFIER [OPEN_PAR][CLOSE_PAR]

            if (context.operand() != null)
            {
                return VisitOperand(context.operand());
            }
            else if (context.function() != null)
            {
                return VisitFunction(context.function());
            }
            else if (context.ChildCount == 2 && context.K_NOT() != null)
            {
                // NOT becomes a Unary item named by the keyword text as written, with the negated
                // expression as its only child.
                var children = new List<ExpressionItem>();
                var childNot = VisitExpression(context.expression(0));
                children.Add(childNot);
                return new ExpressionItem(
                    context.K_NOT().GetText(),
                    ExpressionType.Unary,
                    children
                    );
            }
            else if (context.ChildCount == 3)
            {
                // Parentheses are detected by child text, so (x) returns the inner item directly
                // and adds no node.
                if (context.GetChild(0).GetText() == "(" && context.GetChild(2).GetText() == ")")
                {
                    return VisitExpression(context.expression(0));
                }

                // Every other three-child form is binary. The middle child's text as written (for
                // example +, = or AND) names the item, and the sub-expressions become its children
                // in the order the parser lists them.
                return new ExpressionItem(
                    context.GetChild(1).GetText(),
                    ExpressionType.Binary,
                    context.expression().Select(ctx => VisitExpression(ctx)));
            }

            // The context text is appended so that the failing input appears in the message.
            throw new InvalidOperationException("Invalid expression context" + context.GetText());
        }

        /// <summary>
        /// Normalizes the three attribute spellings to a plain name with ExpressionType.Property:
        /// bare identifiers stay as they are, bracketed names lose their brackets, and bracketed
        /// paths are joined with dots.
        /// </summary>
        public override ExpressionItem VisitAttribute([NotNull] antlr.DQLParser.AttributeContext context)
        {
            //IDENTIFIER: ('a' .. 'z' | 'A' .. 'Z' | '_' | '$')('a' .. 'z' | 'A' .. 'Z' | '_' | '$' | '0' .. '9')*;
            if (context.IDENTIFIER() != null)
            {
                var text = context.IDENTIFIER().GetText();
                return new ExpressionItem(
                    text,
                    ExpressionType.Property
                    );
            }
            //LEFT: '[';
            //RIGHT: ']';
            //SQUARE_BRACKET_ATTRIBUTER: LEFT [0-9a-zA-Z\u4e00-\u9fa5\u0009-\u000d\u0020-\u007e]+ RIGHT;
            else if (context.SQUARE_BRACKET_ATTRIBUTER() != null)
            {
                // Trim drops the brackets at both ends, so [Order Date] becomes Order Date with
                // its inner space kept.
                var text = context.SQUARE_BRACKET_ATTRIBUTER().GetText().Trim(new char[] { '[', ']' });
                return new ExpressionItem(
                    text,
                    ExpressionType.Property
                    );
            }
            //FULL_NAME_ATTRIBURE: (SQUARE_BRACKET_ATTRIBUTER) ('.' SQUARE_BRACKET_ATTRIBUTER)+;
            else if (context.FULL_NAME_ATTRIBURE() != null)
            {
                var text = context.FULL_NAME_ATTRIBURE().GetText();
                // Splitting on brackets and dots with empty entries removed, then joining with
                // dots, turns [Sales].[Amount] into Sales.Amount.
                var split = text.Split(new char[] { '[', ']', '.' }, StringSplitOptions.RemoveEmptyEntries);
                var result = string.Join(".", split);
                return new ExpressionItem(
                    result,
                    ExpressionType.Property
                    );
            }

            throw new InvalidOperationException("attribute");
        }

        /// <summary>
        /// Builds a Function item named by the function text, with one child per argument
        /// expression in argument order. When OVER is present, that item is wrapped in an Over
        /// node.
        /// </summary>
        public override ExpressionItem VisitFunction([NotNull] antlr.DQLParser.FunctionContext context)
        {
            var funcname = context.function_name().GetText();

            List<ExpressionItem> children = new List<ExpressionItem>();
            foreach (var expr in context.expression())
            {
                var item = VisitExpression(expr);
                children.Add(item);
            }

            var funcExp = new ExpressionItem(
                funcname,
                ExpressionType.Function,
                children);

            //partitionbyOptional
            //orderByOptional
            //frameclauseOptional
            if (context.K_OVER() != null)
            {
                // The Over node's children are the function first, then whichever of the
                // PartitionBy, OrderBy and frame nodes are present, in that order. Absent parts
                // leave no placeholder, so positions shift and consumers must identify children by
                // name. For example, SUM(x) OVER (ORDER BY d) gives Over(SUM(x), OrderBy(d)).
                var windowChilds = new List<ExpressionItem>();
                //add function
                windowChilds.Add(funcExp);
                //add partiion by
                if (context.partitionbyOptional() != null)
                {
                    windowChilds.Add(VisitPartitionbyOptional(context.partitionbyOptional()));
                }
                if (context.orderByOptional() != null)
                {
                    windowChilds.Add(VisitOrderByOptional(context.orderByOptional()));
                }
                if (context.frameclauseOptional() != null)
                {
                    windowChilds.Add(VisitFrameclauseOptional(context.frameclauseOptional()));
                }
                return new ExpressionItem(
                    "Over",
                    ExpressionType.Function,
                    windowChilds
                    );
            }

            return funcExp;
        }

        public override ExpressionItem VisitParameter([NotNull] antlr.DQLParser.ParameterContext context)
        {
            string name = context.GetText().TrimStart(new[] { '@' });

            return new ExpressionItem(
                name,
                ExpressionType.Param);
        }

        public override ExpressionItem VisitSigned_number([NotNull] antlr.DQLParser.Signed_numberContext context)
        {
            // Keeps the number's text, sign included, as a Const string, with no numeric parsing.
            var strNumber = context.GetText();
            return new ExpressionItem(
                strNumber,
                ExpressionType.Const);
        }

        //IDENTIFIER
        public override ExpressionItem VisitFunction_name([NotNull] antlr.DQLParser.Function_nameContext context)
        {
            // Surrounding whitespace is trimmed, and an empty or blank name throws. The name is
            // returned as a Const item, not a Function item.
            var funcName = context.GetText()?.Trim();
            if (string.IsNullOrEmpty(funcName))
            {
                throw new ArgumentNullException();
            }
            return new ExpressionItem(
                funcName,
                ExpressionType.Const);
        }

        /// <summary>
        /// Requires both PARTITION and BY and at least one expression, throwing otherwise. The
        /// result is a Function item named PartitionBy whose children are the partition expressions
        /// in order.
        /// </summary>
        public override ExpressionItem VisitPartitionbyOptional([NotNull] antlr.DQLParser.PartitionbyOptionalContext context)
        {
            //<K_PARTITION>[K_BY][expression]+
            if (context.K_PARTITION() == null || context.K_BY() == null)
            {
                throw new ArgumentNullException();
            }

            var exprs = context.expression();
            if (exprs == null || exprs.Length < 1)
            {
                throw new InvalidOperationException();
            }

            return new ExpressionItem(
                "PartitionBy",
                ExpressionType.Function,
                exprs.Select(expr => VisitExpression(expr)));
        }

        //<K_ORDER>[K_BY][expression][ascdescOption]
        public override ExpressionItem VisitOrderByOptional([NotNull] antlr.DQLParser.OrderByOptionalContext context)
        {
            // Applies the same checks as PartitionBy: both keywords and at least one
            // orderbyExpression. Each child comes from VisitOrderbyExpression, so it carries its
            // sort direction in IsASC.
            if (context.K_ORDER() == null || context.K_BY() == null)
            {
                throw new ArgumentNullException();
            }

            var expressions = context.orderbyExpression();
            if (expressions == null || expressions.Length < 1)
            {
                throw new InvalidOperationException();
            }
            return new ExpressionItem(
                "OrderBy",
                ExpressionType.Function,
                expressions.Select(expr => VisitOrderbyExpression(expr)));
        }

        public override ExpressionItem VisitOrderbyExpression([NotNull] antlr.DQLParser.OrderbyExpressionContext context)
        {
            ExpressionItem orderyByExpression = null;
            if (context.expression() == null)
            {
                throw new ArgumentNullException("order by expression");
            }
            orderyByExpression = VisitExpression(context.expression());
            //asc_desc<op><ASC><DESC>
            if (context.ascdescOption() == null)
            {
                // With no ASC or DESC keyword, the item is marked ascending.
                orderyByExpression.IsASC = true;
            }
            else
            {
                var desc = context.ascdescOption().GetText();
                // DESC is matched case-insensitively. Any other option text, such as ASC, leaves
                // IsASC as the visited item already had it.
                if (string.Compare(desc, "desc", true) == 0)
                {
                    orderyByExpression.IsASC = false;
                }
            }
            return orderyByExpression;
        }

        public override ExpressionItem VisitAscdescOption([NotNull] antlr.DQLParser.AscdescOptionContext context)
        {
            // Falls back to the base visitor's default walk over the children. The sort direction
            // itself is read from the option text in VisitOrderbyExpression.
            return VisitChildren(context);
        }

        /// <summary>
        /// Names the frame node by the ROWS or RANGE keyword text. With BETWEEN and AND it holds
        /// the start and end bounds as two children; otherwise it holds only the start bound. For
        /// example, ROWS BETWEEN UNBOUNDED PRECEDING AND CURRENT ROW gives ROWS(WindowFrame(1),
        /// WindowFrame(0)).
        /// </summary>
        public override ExpressionItem VisitFrameclauseOptional([NotNull] antlr.DQLParser.FrameclauseOptionalContext context)
        {
            string FrameName = null;
            var ROWS = context.K_ROWS();
            var RANGE = context.K_RANGE();
            // Exactly one of ROWS and RANGE must be present; both or neither is rejected before
            // anything is built.
            if ((ROWS == null && RANGE == null) || (ROWS != null && RANGE != null))
            {
                throw new InvalidOperationException("Frame Name");
            }
            if (ROWS != null)
            {
                FrameName = ROWS.GetText();
            }
            else
            {
                FrameName = RANGE.GetText();
            }

            //(<K_BETWEEN>K_BETWEEN[frame_start][K_AND][frame_end]
            //[K_ROWS]|<K_ROWS>
            //[frame_start]
            if (context.K_BETWEEN() != null
                && context.K_AND() != null)
            {
                // A BETWEEN form must have both bounds, or it throws instead of building a
                // one-sided frame.
                if (context.frame_start() == null
                    || context.frame_end() == null)
                {
                    throw new InvalidOperationException("Frame Name K_BETWEEN start AND end");
                }
                return new ExpressionItem(
                    FrameName,
                    ExpressionType.Function,
                    new[] { VisitFrame_start(context.frame_start()), VisitFrame_end(context.frame_end()) }
                    );
            }
            else
            {
                if (context.frame_start() == null)
                {
                    throw new InvalidOperationException("Frame Name start");
                }
                return new ExpressionItem(
                    FrameName,
                    ExpressionType.Function,
                    new[] { VisitFrame_start(context.frame_start()) }
                    );
            }
        }

        /// <summary>
        /// Encodes the start bound as a WindowFrame item whose first child is an int code: 0 for
        /// CURRENT ROW, 1 for UNBOUNDED PRECEDING and 3 for a number PRECEDING. Only the numeric
        /// form adds a second child with the number text, so 5 PRECEDING gives WindowFrame(3, "5").
        /// </summary>
        public override ExpressionItem VisitFrame_start([NotNull] antlr.DQLParser.Frame_startContext context)
        {
            //[K_CURRENT]<K_CURRENT>[K_ROW]|
            //[K_UNBOUNDED][K_PRECEDING]|
            //[signed_number][K_PRECEDING]|
            if (context.K_CURRENT() != null && context.K_ROW() != null)
            {
                var zero = default(int); //0
                return new ExpressionItem(
                    "WindowFrame",
                    ExpressionType.Function,
                    new[] { new ExpressionItem(zero, ExpressionType.Const) }
                    );
            }
            else if (context.K_UNBOUNDED() != null && context.K_PRECEDING() != null)
            {
                int one = 1;
                return new ExpressionItem(
                    "WindowFrame",
                    ExpressionType.Function,
                    new[] { new ExpressionItem(one, ExpressionType.Const) }
                    );
            }
            else if (context.signed_number() != null && context.K_PRECEDING() != null)
            {
                int three = 3;
                return new ExpressionItem(
                    "WindowFrame",
                    ExpressionType.Function,
                    new[] {
                        new ExpressionItem(three, ExpressionType.Const),
                        new ExpressionItem(context.signed_number().GetText(), ExpressionType.Const)
                    }
                    );
            }
            throw new InvalidOperationException("VisitFrame_start");
        }

        /// <summary>
        /// Mirrors VisitFrame_start for the end bound with its own codes: 0 for CURRENT ROW, 2 for
        /// UNBOUNDED FOLLOWING and 4 for a number FOLLOWING plus the number text. Start and end
        /// bounds therefore share only code 0.
        /// </summary>
        public override ExpressionItem VisitFrame_end([NotNull] antlr.DQLParser.Frame_endContext context)
        {
            //[K_CURRENT]<K_CURRENT>[K_ROW]|
            //[K_UNBOUNDED][K_FOLLOWING]|
            //[signed_number][K_FOLLOWING]|
            if (context.K_CURRENT() != null && context.K_ROW() != null)
            {
                var zero = default(int); //0
                return new ExpressionItem(
                    "WindowFrame",
                    ExpressionType.Function,
                    new[] { new ExpressionItem(zero, ExpressionType.Const) }
                    );
            }
            else if (context.K_UNBOUNDED() != null && context.K_FOLLOWING() != null)
            {
                var two = 2;
                return new ExpressionItem(
                    "WindowFrame",
                    ExpressionType.Function,
                    new[] { new ExpressionItem(two, ExpressionType.Const) }
                    );
            }
            else if (context.signed_number() != null && context.K_FOLLOWING() != null)
            {
                var four = 4;
                return new ExpressionItem(
                    "WindowFrame",
                    ExpressionType.Function,
                    new[] {
                        new ExpressionItem(four, ExpressionType.Const),
                        new ExpressionItem(context.signed_number().GetText(), ExpressionType.Const)
                    }
                    );
            }
            throw new InvalidOperationException("VisitFrame_start");
        }
    }
}
