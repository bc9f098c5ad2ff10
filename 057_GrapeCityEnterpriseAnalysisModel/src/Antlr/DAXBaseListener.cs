namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr {
using Antlr4.Runtime.Misc;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;

/// <summary>
/// This class provides an empty implementation of <see cref="IDAXListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.1")]
[System.CLSCompliant(false)]
public class DAXBaseListener : IDAXListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.daxquery"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDaxquery([NotNull] DAXParser.DaxqueryContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.daxquery"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDaxquery([NotNull] DAXParser.DaxqueryContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.evaluate_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.evaluate_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.define_statements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDefine_statements([NotNull] DAXParser.Define_statementsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.define_statements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDefine_statements([NotNull] DAXParser.Define_statementsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.define_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDefine_statement([NotNull] DAXParser.Define_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.define_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDefine_statement([NotNull] DAXParser.Define_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.var_define_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVar_define_statement([NotNull] DAXParser.Var_define_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.var_define_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVar_define_statement([NotNull] DAXParser.Var_define_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.orderByOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.orderByOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.orderbyExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.orderbyExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.ascdescOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAscdescOption([NotNull] DAXParser.AscdescOptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.ascdescOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAscdescOption([NotNull] DAXParser.AscdescOptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.startAtOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.startAtOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpression([NotNull] DAXParser.ExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpression([NotNull] DAXParser.ExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.return_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterReturn_expression([NotNull] DAXParser.Return_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.return_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitReturn_expression([NotNull] DAXParser.Return_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.conditional_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConditional_expression([NotNull] DAXParser.Conditional_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.conditional_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConditional_expression([NotNull] DAXParser.Conditional_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.comparison_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterComparison_expression([NotNull] DAXParser.Comparison_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.comparison_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitComparison_expression([NotNull] DAXParser.Comparison_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.comparison_boolean_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.comparison_boolean_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.comparison_boolean_expression_element"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.comparison_boolean_expression_element"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.boolean_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBoolean_value([NotNull] DAXParser.Boolean_valueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.boolean_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBoolean_value([NotNull] DAXParser.Boolean_valueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.operation_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOperation_expression([NotNull] DAXParser.Operation_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.operation_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOperation_expression([NotNull] DAXParser.Operation_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunction([NotNull] DAXParser.FunctionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunction([NotNull] DAXParser.FunctionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOperand([NotNull] DAXParser.OperandContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOperand([NotNull] DAXParser.OperandContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.window_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWindow_expression([NotNull] DAXParser.Window_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.window_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWindow_expression([NotNull] DAXParser.Window_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.over_partitionby_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.over_partitionby_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.over_orderby_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.over_orderby_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.over_orderby_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.over_orderby_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.over_frame_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.over_frame_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.over_frame_type"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.over_frame_type"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.over_frame_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.over_frame_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable([NotNull] DAXParser.TableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable([NotNull] DAXParser.TableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.attribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAttribute([NotNull] DAXParser.AttributeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.attribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAttribute([NotNull] DAXParser.AttributeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.signed_number"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSigned_number([NotNull] DAXParser.Signed_numberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.signed_number"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSigned_number([NotNull] DAXParser.Signed_numberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.enum_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnum_value([NotNull] DAXParser.Enum_valueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.enum_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnum_value([NotNull] DAXParser.Enum_valueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.const_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConst_value([NotNull] DAXParser.Const_valueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.const_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConst_value([NotNull] DAXParser.Const_valueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.variable_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariable_name([NotNull] DAXParser.Variable_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.variable_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariable_name([NotNull] DAXParser.Variable_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.function_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunction_name([NotNull] DAXParser.Function_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.function_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunction_name([NotNull] DAXParser.Function_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.attribute_full_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.attribute_full_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.table_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_name([NotNull] DAXParser.Table_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.table_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_name([NotNull] DAXParser.Table_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DAXParser.column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_name([NotNull] DAXParser.Column_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DAXParser.column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_name([NotNull] DAXParser.Column_nameContext context) { }

	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
