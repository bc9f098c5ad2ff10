namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL.grammar {
using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public class DQLBaseListener : IDQLListener {
	public virtual void EnterDql([NotNull] DQLParser.DqlContext context) { }
	public virtual void ExitDql([NotNull] DQLParser.DqlContext context) { }
	public virtual void EnterStatement([NotNull] DQLParser.StatementContext context) { }
	public virtual void ExitStatement([NotNull] DQLParser.StatementContext context) { }
	public virtual void EnterSelect_statement([NotNull] DQLParser.Select_statementContext context) { }
	public virtual void ExitSelect_statement([NotNull] DQLParser.Select_statementContext context) { }
	public virtual void EnterDataset_define_statement([NotNull] DQLParser.Dataset_define_statementContext context) { }
	public virtual void ExitDataset_define_statement([NotNull] DQLParser.Dataset_define_statementContext context) { }
	public virtual void EnterCommon_table_expression([NotNull] DQLParser.Common_table_expressionContext context) { }
	public virtual void ExitCommon_table_expression([NotNull] DQLParser.Common_table_expressionContext context) { }
	public virtual void EnterQuery_specification([NotNull] DQLParser.Query_specificationContext context) { }
	public virtual void ExitQuery_specification([NotNull] DQLParser.Query_specificationContext context) { }
	public virtual void EnterLimit_clause([NotNull] DQLParser.Limit_clauseContext context) { }
	public virtual void ExitLimit_clause([NotNull] DQLParser.Limit_clauseContext context) { }
	public virtual void EnterSelect_list([NotNull] DQLParser.Select_listContext context) { }
	public virtual void ExitSelect_list([NotNull] DQLParser.Select_listContext context) { }
	public virtual void EnterSelect_list_elem([NotNull] DQLParser.Select_list_elemContext context) { }
	public virtual void ExitSelect_list_elem([NotNull] DQLParser.Select_list_elemContext context) { }
	public virtual void EnterAs_column_alias([NotNull] DQLParser.As_column_aliasContext context) { }
	public virtual void ExitAs_column_alias([NotNull] DQLParser.As_column_aliasContext context) { }
	public virtual void EnterColumn_name_list([NotNull] DQLParser.Column_name_listContext context) { }
	public virtual void ExitColumn_name_list([NotNull] DQLParser.Column_name_listContext context) { }
	public virtual void EnterJoin_expression([NotNull] DQLParser.Join_expressionContext context) { }
	public virtual void ExitJoin_expression([NotNull] DQLParser.Join_expressionContext context) { }
	public virtual void EnterJoin_entity_name([NotNull] DQLParser.Join_entity_nameContext context) { }
	public virtual void ExitJoin_entity_name([NotNull] DQLParser.Join_entity_nameContext context) { }
	public virtual void EnterJoin_type([NotNull] DQLParser.Join_typeContext context) { }
	public virtual void ExitJoin_type([NotNull] DQLParser.Join_typeContext context) { }
	public virtual void EnterColumn_name([NotNull] DQLParser.Column_nameContext context) { }
	public virtual void ExitColumn_name([NotNull] DQLParser.Column_nameContext context) { }
	public virtual void EnterTable_name([NotNull] DQLParser.Table_nameContext context) { }
	public virtual void ExitTable_name([NotNull] DQLParser.Table_nameContext context) { }
	public virtual void EnterDataset_name([NotNull] DQLParser.Dataset_nameContext context) { }
	public virtual void ExitDataset_name([NotNull] DQLParser.Dataset_nameContext context) { }
	public virtual void EnterExpression([NotNull] DQLParser.ExpressionContext context) { }
	public virtual void ExitExpression([NotNull] DQLParser.ExpressionContext context) { }
	public virtual void EnterOperand([NotNull] DQLParser.OperandContext context) { }
	public virtual void ExitOperand([NotNull] DQLParser.OperandContext context) { }
	public virtual void EnterAttribute([NotNull] DQLParser.AttributeContext context) { }
	public virtual void ExitAttribute([NotNull] DQLParser.AttributeContext context) { }
	public virtual void EnterParameter([NotNull] DQLParser.ParameterContext context) { }
	public virtual void ExitParameter([NotNull] DQLParser.ParameterContext context) { }
	public virtual void EnterSigned_number([NotNull] DQLParser.Signed_numberContext context) { }
	public virtual void ExitSigned_number([NotNull] DQLParser.Signed_numberContext context) { }
	public virtual void EnterEnum_value([NotNull] DQLParser.Enum_valueContext context) { }
	public virtual void ExitEnum_value([NotNull] DQLParser.Enum_valueContext context) { }
	public virtual void EnterConst_value([NotNull] DQLParser.Const_valueContext context) { }
	public virtual void ExitConst_value([NotNull] DQLParser.Const_valueContext context) { }
	public virtual void EnterFunction([NotNull] DQLParser.FunctionContext context) { }
	public virtual void ExitFunction([NotNull] DQLParser.FunctionContext context) { }
	public virtual void EnterFunction_name([NotNull] DQLParser.Function_nameContext context) { }
	public virtual void ExitFunction_name([NotNull] DQLParser.Function_nameContext context) { }
	public virtual void EnterPartitionbyOptional([NotNull] DQLParser.PartitionbyOptionalContext context) { }
	public virtual void ExitPartitionbyOptional([NotNull] DQLParser.PartitionbyOptionalContext context) { }
	public virtual void EnterOrderByOptional([NotNull] DQLParser.OrderByOptionalContext context) { }
	public virtual void ExitOrderByOptional([NotNull] DQLParser.OrderByOptionalContext context) { }
	public virtual void EnterOrderbyExpression([NotNull] DQLParser.OrderbyExpressionContext context) { }
	public virtual void ExitOrderbyExpression([NotNull] DQLParser.OrderbyExpressionContext context) { }
	public virtual void EnterAscdescOption([NotNull] DQLParser.AscdescOptionContext context) { }
	public virtual void ExitAscdescOption([NotNull] DQLParser.AscdescOptionContext context) { }
	public virtual void EnterFrameclauseOptional([NotNull] DQLParser.FrameclauseOptionalContext context) { }
	public virtual void ExitFrameclauseOptional([NotNull] DQLParser.FrameclauseOptionalContext context) { }
	public virtual void EnterFrame_start([NotNull] DQLParser.Frame_startContext context) { }
	public virtual void ExitFrame_start([NotNull] DQLParser.Frame_startContext context) { }
	public virtual void EnterFrame_end([NotNull] DQLParser.Frame_endContext context) { }
	public virtual void ExitFrame_end([NotNull] DQLParser.Frame_endContext context) { }

	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public class DQLBaseVisitor<Result> : AbstractParseTreeVisitor<Result>, IDQLVisitor<Result> {
	public virtual Result VisitDql([NotNull] DQLParser.DqlContext context) { return VisitChildren(context); }
	public virtual Result VisitStatement([NotNull] DQLParser.StatementContext context) { return VisitChildren(context); }
	public virtual Result VisitSelect_statement([NotNull] DQLParser.Select_statementContext context) { return VisitChildren(context); }
	public virtual Result VisitDataset_define_statement([NotNull] DQLParser.Dataset_define_statementContext context) { return VisitChildren(context); }
	public virtual Result VisitCommon_table_expression([NotNull] DQLParser.Common_table_expressionContext context) { return VisitChildren(context); }
	public virtual Result VisitQuery_specification([NotNull] DQLParser.Query_specificationContext context) { return VisitChildren(context); }
	public virtual Result VisitLimit_clause([NotNull] DQLParser.Limit_clauseContext context) { return VisitChildren(context); }
	public virtual Result VisitSelect_list([NotNull] DQLParser.Select_listContext context) { return VisitChildren(context); }
	public virtual Result VisitSelect_list_elem([NotNull] DQLParser.Select_list_elemContext context) { return VisitChildren(context); }
	public virtual Result VisitAs_column_alias([NotNull] DQLParser.As_column_aliasContext context) { return VisitChildren(context); }
	public virtual Result VisitColumn_name_list([NotNull] DQLParser.Column_name_listContext context) { return VisitChildren(context); }
	public virtual Result VisitJoin_expression([NotNull] DQLParser.Join_expressionContext context) { return VisitChildren(context); }
	public virtual Result VisitJoin_entity_name([NotNull] DQLParser.Join_entity_nameContext context) { return VisitChildren(context); }
	public virtual Result VisitJoin_type([NotNull] DQLParser.Join_typeContext context) { return VisitChildren(context); }
	public virtual Result VisitColumn_name([NotNull] DQLParser.Column_nameContext context) { return VisitChildren(context); }
	public virtual Result VisitTable_name([NotNull] DQLParser.Table_nameContext context) { return VisitChildren(context); }
	public virtual Result VisitDataset_name([NotNull] DQLParser.Dataset_nameContext context) { return VisitChildren(context); }
	public virtual Result VisitExpression([NotNull] DQLParser.ExpressionContext context) { return VisitChildren(context); }
	public virtual Result VisitOperand([NotNull] DQLParser.OperandContext context) { return VisitChildren(context); }
	public virtual Result VisitAttribute([NotNull] DQLParser.AttributeContext context) { return VisitChildren(context); }
	public virtual Result VisitParameter([NotNull] DQLParser.ParameterContext context) { return VisitChildren(context); }
	public virtual Result VisitSigned_number([NotNull] DQLParser.Signed_numberContext context) { return VisitChildren(context); }
	public virtual Result VisitEnum_value([NotNull] DQLParser.Enum_valueContext context) { return VisitChildren(context); }
	public virtual Result VisitConst_value([NotNull] DQLParser.Const_valueContext context) { return VisitChildren(context); }
	public virtual Result VisitFunction([NotNull] DQLParser.FunctionContext context) { return VisitChildren(context); }
	public virtual Result VisitFunction_name([NotNull] DQLParser.Function_nameContext context) { return VisitChildren(context); }
	public virtual Result VisitPartitionbyOptional([NotNull] DQLParser.PartitionbyOptionalContext context) { return VisitChildren(context); }
	public virtual Result VisitOrderByOptional([NotNull] DQLParser.OrderByOptionalContext context) { return VisitChildren(context); }
	public virtual Result VisitOrderbyExpression([NotNull] DQLParser.OrderbyExpressionContext context) { return VisitChildren(context); }
	public virtual Result VisitAscdescOption([NotNull] DQLParser.AscdescOptionContext context) { return VisitChildren(context); }
	public virtual Result VisitFrameclauseOptional([NotNull] DQLParser.FrameclauseOptionalContext context) { return VisitChildren(context); }
	public virtual Result VisitFrame_start([NotNull] DQLParser.Frame_startContext context) { return VisitChildren(context); }
	public virtual Result VisitFrame_end([NotNull] DQLParser.Frame_endContext context) { return VisitChildren(context); }
}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL.grammar
