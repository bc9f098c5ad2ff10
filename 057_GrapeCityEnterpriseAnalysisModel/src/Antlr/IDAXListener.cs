//$M Generated from '../ANTLR4/DAX.g4' by ANTLR 4.6.1 NON-COMMERCIAL
// ANTLR GENERATED CODE: DO NOT EDIT

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
{
	using System;
	using System.CodeDom.Compiler;
	using Antlr4.Runtime.Misc;
	using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
	using IToken = Antlr4.Runtime.IToken;

	/// <summary>
	/// This interface defines a complete listener for a parse tree produced by
	/// <see cref="DAXParser"/>.
	/// </summary>
	[GeneratedCode("ANTLR", "4.6.1")]
	[CLSCompliant(false)]
	public interface IDAXListener : IParseTreeListener {
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.daxquery"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterDaxquery([NotNull] DAXParser.DaxqueryContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.daxquery"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitDaxquery([NotNull] DAXParser.DaxqueryContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.evaluate_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.evaluate_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.define_statements"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterDefine_statements([NotNull] DAXParser.Define_statementsContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.define_statements"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitDefine_statements([NotNull] DAXParser.Define_statementsContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.define_statement"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterDefine_statement([NotNull] DAXParser.Define_statementContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.define_statement"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitDefine_statement([NotNull] DAXParser.Define_statementContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.var_define_statement"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterVar_define_statement([NotNull] DAXParser.Var_define_statementContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.var_define_statement"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitVar_define_statement([NotNull] DAXParser.Var_define_statementContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.orderByOptional"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.orderByOptional"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.orderbyExpression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.orderbyExpression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.ascdescOption"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterAscdescOption([NotNull] DAXParser.AscdescOptionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.ascdescOption"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitAscdescOption([NotNull] DAXParser.AscdescOptionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.startAtOptional"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.startAtOptional"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterExpression([NotNull] DAXParser.ExpressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitExpression([NotNull] DAXParser.ExpressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.return_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterReturn_expression([NotNull] DAXParser.Return_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.return_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitReturn_expression([NotNull] DAXParser.Return_expressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.conditional_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterConditional_expression([NotNull] DAXParser.Conditional_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.conditional_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitConditional_expression([NotNull] DAXParser.Conditional_expressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.comparison_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterComparison_expression([NotNull] DAXParser.Comparison_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.comparison_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitComparison_expression([NotNull] DAXParser.Comparison_expressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.comparison_boolean_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.comparison_boolean_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.comparison_boolean_expression_element"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.comparison_boolean_expression_element"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.boolean_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterBoolean_value([NotNull] DAXParser.Boolean_valueContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.boolean_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitBoolean_value([NotNull] DAXParser.Boolean_valueContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.operation_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOperation_expression([NotNull] DAXParser.Operation_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.operation_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOperation_expression([NotNull] DAXParser.Operation_expressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.function"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterFunction([NotNull] DAXParser.FunctionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.function"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitFunction([NotNull] DAXParser.FunctionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.operand"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOperand([NotNull] DAXParser.OperandContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.operand"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOperand([NotNull] DAXParser.OperandContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.window_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterWindow_expression([NotNull] DAXParser.Window_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.window_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitWindow_expression([NotNull] DAXParser.Window_expressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.over_partitionby_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.over_partitionby_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context);

		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.over_orderby_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.over_orderby_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context);

		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.over_orderby_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.over_orderby_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.over_frame_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.over_frame_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.over_frame_type"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.over_frame_type"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.over_frame_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.over_frame_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context);				
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.table"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterTable([NotNull] DAXParser.TableContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.table"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitTable([NotNull] DAXParser.TableContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.attribute"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterAttribute([NotNull] DAXParser.AttributeContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.attribute"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitAttribute([NotNull] DAXParser.AttributeContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.signed_number"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterSigned_number([NotNull] DAXParser.Signed_numberContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.signed_number"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitSigned_number([NotNull] DAXParser.Signed_numberContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.enum_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterEnum_value([NotNull] DAXParser.Enum_valueContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.enum_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitEnum_value([NotNull] DAXParser.Enum_valueContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.const_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterConst_value([NotNull] DAXParser.Const_valueContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.const_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitConst_value([NotNull] DAXParser.Const_valueContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.variable_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterVariable_name([NotNull] DAXParser.Variable_nameContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.variable_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitVariable_name([NotNull] DAXParser.Variable_nameContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.function_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterFunction_name([NotNull] DAXParser.Function_nameContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.function_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitFunction_name([NotNull] DAXParser.Function_nameContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.attribute_full_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.attribute_full_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.table_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterTable_name([NotNull] DAXParser.Table_nameContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.table_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitTable_name([NotNull] DAXParser.Table_nameContext context);
		/// <summary>
		/// Enter a parse tree produced by <see cref="DAXParser.column_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void EnterColumn_name([NotNull] DAXParser.Column_nameContext context);
		/// <summary>
		/// Exit a parse tree produced by <see cref="DAXParser.column_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		void ExitColumn_name([NotNull] DAXParser.Column_nameContext context);
	}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
