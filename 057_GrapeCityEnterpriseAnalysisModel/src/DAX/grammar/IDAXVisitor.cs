// ANTLR GENERATED CODE: DO NOT EDIT

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX.grammar
{
	using System;
	using System.CodeDom.Compiler;
	using Antlr4.Runtime.Misc;
	using Antlr4.Runtime.Tree;

	/// <summary>
	/// This interface defines a complete generic visitor for a parse tree produced
	/// by <see cref="DAXParser"/>.
	/// </summary>
	/// <typeparam name="Result">The return type of the visit operation.</typeparam>
	[GeneratedCode("ANTLR", "4.6.6")]
	[CLSCompliant(false)]
	public interface IDAXVisitor<Result> : IParseTreeVisitor<Result> {
		Result VisitDaxquery([NotNull] DAXParser.DaxqueryContext context);
		Result VisitEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context);
		Result VisitDefine_statements([NotNull] DAXParser.Define_statementsContext context);
		Result VisitDefine_statement([NotNull] DAXParser.Define_statementContext context);
		Result VisitVar_define_statement([NotNull] DAXParser.Var_define_statementContext context);
		Result VisitOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context);
		Result VisitOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context);
		Result VisitAscdescOption([NotNull] DAXParser.AscdescOptionContext context);
		Result VisitStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context);
		Result VisitExpression([NotNull] DAXParser.ExpressionContext context);
		Result VisitReturn_expression([NotNull] DAXParser.Return_expressionContext context);
		Result VisitConditional_expression([NotNull] DAXParser.Conditional_expressionContext context);
		Result VisitComparison_expression([NotNull] DAXParser.Comparison_expressionContext context);
		Result VisitComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context);
		Result VisitComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context);
		Result VisitBoolean_value([NotNull] DAXParser.Boolean_valueContext context);
		Result VisitOperation_expression([NotNull] DAXParser.Operation_expressionContext context);
		Result VisitFunction([NotNull] DAXParser.FunctionContext context);
		Result VisitOperand([NotNull] DAXParser.OperandContext context);
		Result VisitWindow_expression([NotNull] DAXParser.Window_expressionContext context);
		Result VisitOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context);
		Result VisitOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context);
		Result VisitOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context);
		Result VisitOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context);
		Result VisitOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context);
		Result VisitOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context);
		Result VisitTable([NotNull] DAXParser.TableContext context);
		Result VisitAttribute([NotNull] DAXParser.AttributeContext context);
		Result VisitSigned_number([NotNull] DAXParser.Signed_numberContext context);
		Result VisitEnum_value([NotNull] DAXParser.Enum_valueContext context);
		Result VisitConst_value([NotNull] DAXParser.Const_valueContext context);
		Result VisitVariable_name([NotNull] DAXParser.Variable_nameContext context);
		Result VisitFunction_name([NotNull] DAXParser.Function_nameContext context);
		Result VisitAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context);
		Result VisitTable_name([NotNull] DAXParser.Table_nameContext context);
		Result VisitColumn_name([NotNull] DAXParser.Column_nameContext context);
	}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX.grammar
