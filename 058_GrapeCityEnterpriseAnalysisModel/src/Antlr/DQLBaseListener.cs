namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
{
using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

/// <summary>
/// This class defines a complete listener for a parse tree produced by
/// <see cref="DQLParser"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.1")]
[System.CLSCompliant(false)]
public class DQLBaseListener : IDQLListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.dql"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDql([NotNull] DQLParser.DqlContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.dql"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDql([NotNull] DQLParser.DqlContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStatement([NotNull] DQLParser.StatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStatement([NotNull] DQLParser.StatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.select_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelect_statement([NotNull] DQLParser.Select_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.select_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelect_statement([NotNull] DQLParser.Select_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.dataset_define_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDataset_define_statement([NotNull] DQLParser.Dataset_define_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.dataset_define_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDataset_define_statement([NotNull] DQLParser.Dataset_define_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.common_table_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCommon_table_expression([NotNull] DQLParser.Common_table_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.common_table_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCommon_table_expression([NotNull] DQLParser.Common_table_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.query_specification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterQuery_specification([NotNull] DQLParser.Query_specificationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.query_specification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitQuery_specification([NotNull] DQLParser.Query_specificationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.limit_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLimit_clause([NotNull] DQLParser.Limit_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.limit_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLimit_clause([NotNull] DQLParser.Limit_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.select_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelect_list([NotNull] DQLParser.Select_listContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.select_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelect_list([NotNull] DQLParser.Select_listContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.select_list_elem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelect_list_elem([NotNull] DQLParser.Select_list_elemContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.select_list_elem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelect_list_elem([NotNull] DQLParser.Select_list_elemContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.as_column_alias"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAs_column_alias([NotNull] DQLParser.As_column_aliasContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.as_column_alias"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAs_column_alias([NotNull] DQLParser.As_column_aliasContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.column_name_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_name_list([NotNull] DQLParser.Column_name_listContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.column_name_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_name_list([NotNull] DQLParser.Column_name_listContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.join_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterJoin_expression([NotNull] DQLParser.Join_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.join_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitJoin_expression([NotNull] DQLParser.Join_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.join_entity_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterJoin_entity_name([NotNull] DQLParser.Join_entity_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.join_entity_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitJoin_entity_name([NotNull] DQLParser.Join_entity_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.join_type"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterJoin_type([NotNull] DQLParser.Join_typeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.join_type"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitJoin_type([NotNull] DQLParser.Join_typeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_name([NotNull] DQLParser.Column_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_name([NotNull] DQLParser.Column_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.table_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_name([NotNull] DQLParser.Table_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.table_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_name([NotNull] DQLParser.Table_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.dataset_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDataset_name([NotNull] DQLParser.Dataset_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.dataset_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDataset_name([NotNull] DQLParser.Dataset_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpression([NotNull] DQLParser.ExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpression([NotNull] DQLParser.ExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOperand([NotNull] DQLParser.OperandContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.operand"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOperand([NotNull] DQLParser.OperandContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.attribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAttribute([NotNull] DQLParser.AttributeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.attribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAttribute([NotNull] DQLParser.AttributeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.parameter"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParameter([NotNull] DQLParser.ParameterContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.parameter"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParameter([NotNull] DQLParser.ParameterContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.signed_number"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSigned_number([NotNull] DQLParser.Signed_numberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.signed_number"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSigned_number([NotNull] DQLParser.Signed_numberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.enum_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnum_value([NotNull] DQLParser.Enum_valueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.enum_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnum_value([NotNull] DQLParser.Enum_valueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.const_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConst_value([NotNull] DQLParser.Const_valueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.const_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConst_value([NotNull] DQLParser.Const_valueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunction([NotNull] DQLParser.FunctionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunction([NotNull] DQLParser.FunctionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.function_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunction_name([NotNull] DQLParser.Function_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.function_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunction_name([NotNull] DQLParser.Function_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.partitionbyOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPartitionbyOptional([NotNull] DQLParser.PartitionbyOptionalContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.partitionbyOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPartitionbyOptional([NotNull] DQLParser.PartitionbyOptionalContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.orderByOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrderByOptional([NotNull] DQLParser.OrderByOptionalContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.orderByOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrderByOptional([NotNull] DQLParser.OrderByOptionalContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.orderbyExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrderbyExpression([NotNull] DQLParser.OrderbyExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.orderbyExpression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrderbyExpression([NotNull] DQLParser.OrderbyExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.ascdescOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAscdescOption([NotNull] DQLParser.AscdescOptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.ascdescOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAscdescOption([NotNull] DQLParser.AscdescOptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.frameclauseOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFrameclauseOptional([NotNull] DQLParser.FrameclauseOptionalContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.frameclauseOptional"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFrameclauseOptional([NotNull] DQLParser.FrameclauseOptionalContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.frame_start"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFrame_start([NotNull] DQLParser.Frame_startContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.frame_start"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFrame_start([NotNull] DQLParser.Frame_startContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="DQLParser.frame_end"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFrame_end([NotNull] DQLParser.Frame_endContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="DQLParser.frame_end"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFrame_end([NotNull] DQLParser.Frame_endContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
