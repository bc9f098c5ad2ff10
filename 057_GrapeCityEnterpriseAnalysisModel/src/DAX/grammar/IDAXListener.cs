// ANTLR GENERATED CODE: DO NOT EDIT

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX.grammar
{
	using System;
	using System.CodeDom.Compiler;
	using Antlr4.Runtime.Misc;
	using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;

	/// <summary>
	/// This interface defines a complete listener for a parse tree produced by
	/// <see cref="DAXParser"/>.
	/// </summary>
	[GeneratedCode("ANTLR", "4.6.6")]
	[CLSCompliant(false)]
	public interface IDAXListener : IParseTreeListener {
		void EnterDaxquery([NotNull] DAXParser.DaxqueryContext context);
		void ExitDaxquery([NotNull] DAXParser.DaxqueryContext context);
		void EnterEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context);
		void ExitEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context);
		void EnterDefine_statements([NotNull] DAXParser.Define_statementsContext context);
		void ExitDefine_statements([NotNull] DAXParser.Define_statementsContext context);
		void EnterDefine_statement([NotNull] DAXParser.Define_statementContext context);
		void ExitDefine_statement([NotNull] DAXParser.Define_statementContext context);
		void EnterVar_define_statement([NotNull] DAXParser.Var_define_statementContext context);
		void ExitVar_define_statement([NotNull] DAXParser.Var_define_statementContext context);
		void EnterOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context);
		void ExitOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context);
		void EnterOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context);
		void ExitOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context);
		void EnterAscdescOption([NotNull] DAXParser.AscdescOptionContext context);
		void ExitAscdescOption([NotNull] DAXParser.AscdescOptionContext context);
		void EnterStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context);
		void ExitStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context);
		void EnterExpression([NotNull] DAXParser.ExpressionContext context);
		void ExitExpression([NotNull] DAXParser.ExpressionContext context);
		void EnterReturn_expression([NotNull] DAXParser.Return_expressionContext context);
		void ExitReturn_expression([NotNull] DAXParser.Return_expressionContext context);
		void EnterConditional_expression([NotNull] DAXParser.Conditional_expressionContext context);
		void ExitConditional_expression([NotNull] DAXParser.Conditional_expressionContext context);
		void EnterComparison_expression([NotNull] DAXParser.Comparison_expressionContext context);
		void ExitComparison_expression([NotNull] DAXParser.Comparison_expressionContext context);
		void EnterComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context);
		void ExitComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context);
		void EnterComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context);
		void ExitComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context);
		void EnterBoolean_value([NotNull] DAXParser.Boolean_valueContext context);
		void ExitBoolean_value([NotNull] DAXParser.Boolean_valueContext context);
		void EnterOperation_expression([NotNull] DAXParser.Operation_expressionContext context);
		void ExitOperation_expression([NotNull] DAXParser.Operation_expressionContext context);
		void EnterFunction([NotNull] DAXParser.FunctionContext context);
		void ExitFunction([NotNull] DAXParser.FunctionContext context);
		void EnterOperand([NotNull] DAXParser.OperandContext context);
		void ExitOperand([NotNull] DAXParser.OperandContext context);
		void EnterWindow_expression([NotNull] DAXParser.Window_expressionContext context);
		void ExitWindow_expression([NotNull] DAXParser.Window_expressionContext context);
		void EnterOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context);
		void ExitOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context);
		void EnterOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context);
		void ExitOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context);
		void EnterOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context);
		void ExitOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context);
		void EnterOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context);
		void ExitOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context);
		void EnterOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context);
		void ExitOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context);
		void EnterOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context);
		void ExitOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context);
		void EnterTable([NotNull] DAXParser.TableContext context);
		void ExitTable([NotNull] DAXParser.TableContext context);
		void EnterAttribute([NotNull] DAXParser.AttributeContext context);
		void ExitAttribute([NotNull] DAXParser.AttributeContext context);
		void EnterSigned_number([NotNull] DAXParser.Signed_numberContext context);
		void ExitSigned_number([NotNull] DAXParser.Signed_numberContext context);
		void EnterEnum_value([NotNull] DAXParser.Enum_valueContext context);
		void ExitEnum_value([NotNull] DAXParser.Enum_valueContext context);
		void EnterConst_value([NotNull] DAXParser.Const_valueContext context);
		void ExitConst_value([NotNull] DAXParser.Const_valueContext context);
		void EnterVariable_name([NotNull] DAXParser.Variable_nameContext context);
		void ExitVariable_name([NotNull] DAXParser.Variable_nameContext context);
		void EnterFunction_name([NotNull] DAXParser.Function_nameContext context);
		void ExitFunction_name([NotNull] DAXParser.Function_nameContext context);
		void EnterAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context);
		void ExitAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context);
		void EnterTable_name([NotNull] DAXParser.Table_nameContext context);
		void ExitTable_name([NotNull] DAXParser.Table_nameContext context);
		void EnterColumn_name([NotNull] DAXParser.Column_nameContext context);
		void ExitColumn_name([NotNull] DAXParser.Column_nameContext context);
	}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX.grammar
