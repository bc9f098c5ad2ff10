/*
 * Turns DAX text into the model's statement and expression objects by running one ANTLR grammar
 * rule over the input and passing the resulting parse tree to a visitor. Each public parse method
 * builds a fresh parser through CreateDslParser and calls the rule matching its name. Whole
 * statements go to a new DaxStatementVisitor, and expression fragments go to a new
 * DaxExpressionVisitor. Nothing is kept between calls, so the methods can be called in any order.
 * Exceptions supplies a helper that raises a DaxParserException carrying a fixed error code.
 */
using System.Collections.Generic;
using Antlr4.Runtime;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr;
using GrapeCity.Enterprise.AnalysisService.Facade;


namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
    public class DaxParser
    {
        /// <summary>
        /// Parses a full query with the daxquery rule. The visitor returns object, and
        /// VisitDaxquery produces a DaxQueryStatement by way of VisitEvaluate_expression, which is
        /// what the cast expects.
        /// </summary>
        public static DaxQueryStatement ParseQueryStatement(string strDSL)
        {
            var context = CreateDslParser(strDSL).daxquery();
            return (DaxQueryStatement)new DaxStatementVisitor().VisitDaxquery(context);
        }

        public static DaxVarDefineStatement ParseVarDefineStatement(string strDSL)
        {
            var context = CreateDslParser(strDSL).var_define_statement();
            return (DaxVarDefineStatement)new DaxStatementVisitor().VisitVar_define_statement(context);
        }
        
        /// <summary>
        /// Fragment parsers build the expression visitor with true as its flag; only
        /// ParseOperationExpression and ParseExpression let the caller choose that value.
        /// </summary>
        public static DaxExpressionItem ParseSignednumber(string strDSL)
        {
            DAXParser.Signed_numberContext context = CreateDslParser(strDSL).signed_number();
            return new DaxExpressionVisitor(true).VisitSigned_number(context);
        }
        
        public static DaxExpressionItem ParseFunctionName(string strDSL)
        {
            DAXParser.Function_nameContext context = CreateDslParser(strDSL).function_name();
            return new DaxExpressionVisitor(true).VisitFunction_name(context);
        }
        
        public static DaxExpressionItem ParseAttributr(string strDSL)
        {
            DAXParser.AttributeContext context = CreateDslParser(strDSL).attribute();
            return new DaxExpressionVisitor(true).VisitAttribute(context);
        }
        
        public static DaxExpressionItem ParseConst(string strDSL)
        {
            DAXParser.Const_valueContext context = CreateDslParser(strDSL).const_value();
            return new DaxExpressionVisitor(true).VisitConst_value(context);
        }

        /// <summary>
        /// Chains character stream, lexer, token stream and parser. Each call gets its own chain,
        /// so no token or parser state is shared between parses.
        /// </summary>
        private static DAXParser CreateDslParser(string strDSL)
        {
            var parser = new DAXParser(new CommonTokenStream(new DAXLexer(new AntlrInputStream(strDSL))));
            return parser;
        }
        
        public static DaxExpressionItem ParseOperand(string strDSL)
        {
            var context = CreateDslParser(strDSL).operand();
            return new DaxExpressionVisitor(true).VisitOperand(context);
        }
        
        public static DaxExpressionItem ParseOperationExpression(string strDSL,bool unlimited=true)
        {
            var context = CreateDslParser(strDSL).operation_expression();
            return new DaxExpressionVisitor(unlimited).VisitOperation_expression(context);
        }
        
        public static DaxExpressionItem ParseComparisonExpression(string strDSL)
        {
            var context = CreateDslParser(strDSL).comparison_expression();
            return new DaxExpressionVisitor(true).VisitComparison_expression(context);
        }
        
        public static DaxExpressionItem ParseConditionalExpression(string strDSL)
        {
            var context = CreateDslParser(strDSL).conditional_expression();
            return new DaxExpressionVisitor(true).VisitConditional_expression(context);
        }
        
        /// <summary>
        /// customAttributes defaults to null and is passed to the visitor as given, together with
        /// the unlimited flag.
        /// </summary>
        public static DaxExpressionItem ParseExpression(string strDSL, bool unlimited = true, List<CustomAttribute> customAttributes = null)
        {
            var context = CreateDslParser(strDSL).expression();
            return new DaxExpressionVisitor(unlimited, customAttributes).VisitExpression(context);
        }
    }

    public static class Exceptions
    {
        /// <summary>
        /// Never returns normally: it builds the exception with ErrorCode 78301 and a message
        /// naming the keyword, then throws it at once.
        /// </summary>
        public static DaxParserException InputOrParseDenied(string name)
        {
            throw new DaxParserException($"Input or parse denied. Keyword is {name}")
            {
                ErrorCode = 78301
            };
        }
    }
}
