//$M Generated from '../ANTLR4/DAX.g4' by ANTLR 4.6.1 NON-COMMERCIAL
// ANTLR GENERATED CODE: DO NOT EDIT

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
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
	[GeneratedCode("ANTLR", "4.6.1")]
	[CLSCompliant(false)]
	public interface IDAXVisitor<Result> : IParseTreeVisitor<Result> {
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.daxquery"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitDaxquery([NotNull] DAXParser.DaxqueryContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.evaluate_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.define_statements"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitDefine_statements([NotNull] DAXParser.Define_statementsContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.define_statement"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitDefine_statement([NotNull] DAXParser.Define_statementContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.var_define_statement"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitVar_define_statement([NotNull] DAXParser.Var_define_statementContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.orderByOptional"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.orderbyExpression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.ascdescOption"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitAscdescOption([NotNull] DAXParser.AscdescOptionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.startAtOptional"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitExpression([NotNull] DAXParser.ExpressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.return_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitReturn_expression([NotNull] DAXParser.Return_expressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.conditional_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitConditional_expression([NotNull] DAXParser.Conditional_expressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.comparison_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitComparison_expression([NotNull] DAXParser.Comparison_expressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.comparison_boolean_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.comparison_boolean_expression_element"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.boolean_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitBoolean_value([NotNull] DAXParser.Boolean_valueContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.operation_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOperation_expression([NotNull] DAXParser.Operation_expressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.function"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitFunction([NotNull] DAXParser.FunctionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.operand"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOperand([NotNull] DAXParser.OperandContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.window_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitWindow_expression([NotNull] DAXParser.Window_expressionContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_partitionby_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_orderby_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_orderby_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context);		
		
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_frame_clause"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_frame_type"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_frame_expression"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context);		
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.table"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitTable([NotNull] DAXParser.TableContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.attribute"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitAttribute([NotNull] DAXParser.AttributeContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.signed_number"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitSigned_number([NotNull] DAXParser.Signed_numberContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.enum_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitEnum_value([NotNull] DAXParser.Enum_valueContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.const_value"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitConst_value([NotNull] DAXParser.Const_valueContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.variable_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitVariable_name([NotNull] DAXParser.Variable_nameContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.function_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitFunction_name([NotNull] DAXParser.Function_nameContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.attribute_full_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.table_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitTable_name([NotNull] DAXParser.Table_nameContext context);
		/// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.column_name"/>.
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		Result VisitColumn_name([NotNull] DAXParser.Column_nameContext context);
	}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
