/*
 * Turns DQL text into parsed results. Each call builds a fresh lexer, token stream and parser over
 * the string, asks the parser for one grammar rule, and hands that subtree to a new visitor.
 * Constants, operands and expressions go through QueryExpressionVisitor to a single
 * ExpressionItem, while whole queries go through QueryVisitor to a sequence of statements. Nothing
 * is shared between calls.
 */
using antlr = GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL
{
    public class QueryParser
    {
        public static ExpressionItem ParseConst(string strDSL)
        {
            var parser = CreateDslParser(strDSL);
            var const_value_context = parser.const_value();
            var visitor = new QueryExpressionVisitor();
            ExpressionItem constItem = visitor.VisitConst_value(const_value_context);
            return constItem;
        }

        /// <summary>
        /// No error listener or strategy is set, so ANTLR's defaults apply to syntax errors. The
        /// visitor methods can still throw on shapes they do not handle.
        /// </summary>
        private static antlr.DQLParser CreateDslParser(string strDSL)
        {
            var antlrInput = new Antlr4.Runtime.AntlrInputStream(strDSL);
            var lexer = new antlr.DQLLexer(antlrInput);
            var commonTokenStream = new Antlr4.Runtime.CommonTokenStream(lexer);
            var parser = new antlr.DQLParser(commonTokenStream);
            return parser;
        }

        public static ExpressionItem ParseOperand(string strDSL)
        {
            var parser = CreateDslParser(strDSL);
            var operandContext = parser.operand();
            var visitor = new QueryExpressionVisitor();
            ExpressionItem operandItem = visitor.VisitOperand(operandContext);
            return operandItem;
        }

        /// <summary>
        /// The operation, comparison and conditional variants all use the same expression rule, so
        /// they accept the same input and return the same item.
        /// </summary>
        public static ExpressionItem ParseOperationExpression(string strDSL)
        {
            return ParseExpression(strDSL);
        }

        public static ExpressionItem ParseComparisonExpression(string strDSL)
        {
            return ParseExpression(strDSL);
        }

        public static ExpressionItem ParseConditionalExpression(string strDSL)
        {
            return ParseExpression(strDSL);
        }

        public static ExpressionItem ParseExpression(string strDSL)
        {
            var parser = CreateDslParser(strDSL);
            var expressionContext = parser.expression();
            var visitor = new QueryExpressionVisitor();
            ExpressionItem expressionItem = visitor.VisitExpression(expressionContext);
            return expressionItem;
        }
        public static IEnumerable<QueryStatement> ParseQuery(string strDSL, AttributeMode attMode = AttributeMode.FullPath)
        {
            var parser = CreateDslParser(strDSL);
            var dqlContext = parser.dql();
            var visitor = new QueryVisitor();

            // Select is deferred, so AttributeModel is set to attMode only as the caller
            // enumerates the result, and each enumeration repeats the assignment.
            var statements = ((IEnumerable<QueryStatement>)visitor.Visit(dqlContext))
                .Select(seq => {
                    seq.AttributeModel = attMode;
                    return seq;
                });
            return statements;
        }
    }
}
