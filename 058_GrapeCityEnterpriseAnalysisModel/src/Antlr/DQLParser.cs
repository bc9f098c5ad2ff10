#pragma warning disable 162

using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr {
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.1")]
[System.CLSCompliant(false)]
public class DQLParser : Parser {
	public class DqlContext : ParserRuleContext {
		public ITerminalNode Eof() { return GetToken(DQLParser.Eof, 0); }
		public StatementContext[] statement() {
			return GetRuleContexts<StatementContext>();
		}
		public StatementContext statement(int i) {
			return GetRuleContext<StatementContext>(i);
		}
		public DqlContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_dql; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterDql(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitDql(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitDql(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class StatementContext : ParserRuleContext {
		public Select_statementContext select_statement() {
			return GetRuleContext<Select_statementContext>(0);
		}
		public Dataset_define_statementContext dataset_define_statement() {
			return GetRuleContext<Dataset_define_statementContext>(0);
		}
		public StatementContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_statement; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterStatement(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitStatement(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitStatement(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Select_statementContext : ParserRuleContext {
		public Query_specificationContext query_specification() {
			return GetRuleContext<Query_specificationContext>(0);
		}
		public OrderByOptionalContext orderByOptional() {
			return GetRuleContext<OrderByOptionalContext>(0);
		}
		public Select_statementContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_select_statement; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterSelect_statement(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitSelect_statement(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSelect_statement(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Dataset_define_statementContext : ParserRuleContext {
		public ITerminalNode K_DATASET() { return GetToken(DQLParser.K_DATASET, 0); }
		public Common_table_expressionContext common_table_expression() {
			return GetRuleContext<Common_table_expressionContext>(0);
		}
		public Dataset_define_statementContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_dataset_define_statement; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterDataset_define_statement(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitDataset_define_statement(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitDataset_define_statement(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Common_table_expressionContext : ParserRuleContext {
		public Dataset_nameContext dataset_name() {
			return GetRuleContext<Dataset_nameContext>(0);
		}
		public ITerminalNode K_AS() { return GetToken(DQLParser.K_AS, 0); }
		public Select_statementContext select_statement() {
			return GetRuleContext<Select_statementContext>(0);
		}
		public Column_name_listContext column_name_list() {
			return GetRuleContext<Column_name_listContext>(0);
		}
		public Common_table_expressionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_common_table_expression; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterCommon_table_expression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitCommon_table_expression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitCommon_table_expression(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Query_specificationContext : ParserRuleContext {
		public ITerminalNode K_FROM() { return GetToken(DQLParser.K_FROM, 0); }
		public Table_nameContext table_name() {
			return GetRuleContext<Table_nameContext>(0);
		}
		public ITerminalNode K_SELECT() { return GetToken(DQLParser.K_SELECT, 0); }
		public Select_listContext select_list() {
			return GetRuleContext<Select_listContext>(0);
		}
		public ITerminalNode K_DISTINCT() { return GetToken(DQLParser.K_DISTINCT, 0); }
		public Limit_clauseContext limit_clause() {
			return GetRuleContext<Limit_clauseContext>(0);
		}
		public ITerminalNode K_JOIN() { return GetToken(DQLParser.K_JOIN, 0); }
		public Join_expressionContext[] join_expression() {
			return GetRuleContexts<Join_expressionContext>();
		}
		public Join_expressionContext join_expression(int i) {
			return GetRuleContext<Join_expressionContext>(i);
		}
		public ITerminalNode K_WHERE() { return GetToken(DQLParser.K_WHERE, 0); }
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode K_GROUP() { return GetToken(DQLParser.K_GROUP, 0); }
		public ITerminalNode K_BY() { return GetToken(DQLParser.K_BY, 0); }
		public ITerminalNode K_HAVING() { return GetToken(DQLParser.K_HAVING, 0); }
		public Query_specificationContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_query_specification; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterQuery_specification(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitQuery_specification(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitQuery_specification(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Limit_clauseContext : ParserRuleContext {
		public ITerminalNode K_LIMIT() { return GetToken(DQLParser.K_LIMIT, 0); }
		public ITerminalNode NUMERIC_LITERAL() { return GetToken(DQLParser.NUMERIC_LITERAL, 0); }
		public Limit_clauseContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_limit_clause; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterLimit_clause(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitLimit_clause(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitLimit_clause(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Select_listContext : ParserRuleContext {
		public Select_list_elemContext[] select_list_elem() {
			return GetRuleContexts<Select_list_elemContext>();
		}
		public Select_list_elemContext select_list_elem(int i) {
			return GetRuleContext<Select_list_elemContext>(i);
		}
		public Select_listContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_select_list; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterSelect_list(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitSelect_list(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSelect_list(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Select_list_elemContext : ParserRuleContext {
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public As_column_aliasContext as_column_alias() {
			return GetRuleContext<As_column_aliasContext>(0);
		}
		public Select_list_elemContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_select_list_elem; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterSelect_list_elem(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitSelect_list_elem(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSelect_list_elem(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class As_column_aliasContext : ParserRuleContext {
		public Column_nameContext column_name() {
			return GetRuleContext<Column_nameContext>(0);
		}
		public ITerminalNode K_AS() { return GetToken(DQLParser.K_AS, 0); }
		public As_column_aliasContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_as_column_alias; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterAs_column_alias(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitAs_column_alias(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAs_column_alias(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Column_name_listContext : ParserRuleContext {
		public Column_nameContext[] column_name() {
			return GetRuleContexts<Column_nameContext>();
		}
		public Column_nameContext column_name(int i) {
			return GetRuleContext<Column_nameContext>(i);
		}
		public Column_name_listContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_column_name_list; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterColumn_name_list(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitColumn_name_list(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitColumn_name_list(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Join_expressionContext : ParserRuleContext {
		public Join_entity_nameContext[] join_entity_name() {
			return GetRuleContexts<Join_entity_nameContext>();
		}
		public Join_entity_nameContext join_entity_name(int i) {
			return GetRuleContext<Join_entity_nameContext>(i);
		}
		public Join_typeContext join_type() {
			return GetRuleContext<Join_typeContext>(0);
		}
		public Join_expressionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_join_expression; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterJoin_expression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitJoin_expression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitJoin_expression(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Join_entity_nameContext : ParserRuleContext {
		public Table_nameContext table_name() {
			return GetRuleContext<Table_nameContext>(0);
		}
		public AttributeContext attribute() {
			return GetRuleContext<AttributeContext>(0);
		}
		public Join_entity_nameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_join_entity_name; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterJoin_entity_name(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitJoin_entity_name(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitJoin_entity_name(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Join_typeContext : ParserRuleContext {
		public ITerminalNode K_INNER() { return GetToken(DQLParser.K_INNER, 0); }
		public ITerminalNode K_OUTER() { return GetToken(DQLParser.K_OUTER, 0); }
		public ITerminalNode K_LEFT() { return GetToken(DQLParser.K_LEFT, 0); }
		public ITerminalNode K_RIGHT() { return GetToken(DQLParser.K_RIGHT, 0); }
		public ITerminalNode K_CROSS() { return GetToken(DQLParser.K_CROSS, 0); }
		public Join_typeContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_join_type; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterJoin_type(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitJoin_type(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitJoin_type(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Column_nameContext : ParserRuleContext {
		public ITerminalNode IDENTIFIER() { return GetToken(DQLParser.IDENTIFIER, 0); }
		public Column_nameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_column_name; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterColumn_name(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitColumn_name(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitColumn_name(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Table_nameContext : ParserRuleContext {
		public ITerminalNode IDENTIFIER() { return GetToken(DQLParser.IDENTIFIER, 0); }
		public ITerminalNode SQUARE_BRACKET_ATTRIBUTER() { return GetToken(DQLParser.SQUARE_BRACKET_ATTRIBUTER, 0); }
		public Table_nameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_table_name; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterTable_name(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitTable_name(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitTable_name(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Dataset_nameContext : ParserRuleContext {
		public ITerminalNode IDENTIFIER() { return GetToken(DQLParser.IDENTIFIER, 0); }
		public Dataset_nameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_dataset_name; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterDataset_name(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitDataset_name(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitDataset_name(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ExpressionContext : ParserRuleContext {
		public OperandContext operand() {
			return GetRuleContext<OperandContext>(0);
		}
		public FunctionContext function() {
			return GetRuleContext<FunctionContext>(0);
		}
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode K_AND() { return GetToken(DQLParser.K_AND, 0); }
		public ITerminalNode K_OR() { return GetToken(DQLParser.K_OR, 0); }
		public ITerminalNode K_NOT() { return GetToken(DQLParser.K_NOT, 0); }
		public ExpressionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_expression; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitExpression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitExpression(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class OperandContext : ParserRuleContext {
		public AttributeContext attribute() {
			return GetRuleContext<AttributeContext>(0);
		}
		public ParameterContext parameter() {
			return GetRuleContext<ParameterContext>(0);
		}
		public Signed_numberContext signed_number() {
			return GetRuleContext<Signed_numberContext>(0);
		}
		public Enum_valueContext enum_value() {
			return GetRuleContext<Enum_valueContext>(0);
		}
		public Const_valueContext const_value() {
			return GetRuleContext<Const_valueContext>(0);
		}
		public OperandContext operand() {
			return GetRuleContext<OperandContext>(0);
		}
		public OperandContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_operand; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterOperand(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitOperand(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOperand(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class AttributeContext : ParserRuleContext {
		public ITerminalNode IDENTIFIER() { return GetToken(DQLParser.IDENTIFIER, 0); }
		public ITerminalNode SQUARE_BRACKET_ATTRIBUTER() { return GetToken(DQLParser.SQUARE_BRACKET_ATTRIBUTER, 0); }
		public ITerminalNode FULL_NAME_ATTRIBURE() { return GetToken(DQLParser.FULL_NAME_ATTRIBURE, 0); }
		public AttributeContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_attribute; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterAttribute(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitAttribute(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAttribute(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class ParameterContext : ParserRuleContext {
		public ITerminalNode PARAMETER_NAME() { return GetToken(DQLParser.PARAMETER_NAME, 0); }
		public ParameterContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_parameter; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterParameter(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitParameter(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParameter(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Signed_numberContext : ParserRuleContext {
		public ITerminalNode NUMERIC_LITERAL() { return GetToken(DQLParser.NUMERIC_LITERAL, 0); }
		public Signed_numberContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_signed_number; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterSigned_number(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitSigned_number(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSigned_number(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Enum_valueContext : ParserRuleContext {
		public ITerminalNode K_ASC() { return GetToken(DQLParser.K_ASC, 0); }
		public ITerminalNode K_DESC() { return GetToken(DQLParser.K_DESC, 0); }
		public Enum_valueContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_enum_value; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterEnum_value(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitEnum_value(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitEnum_value(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Const_valueContext : ParserRuleContext {
		public ITerminalNode K_NULL() { return GetToken(DQLParser.K_NULL, 0); }
		public ITerminalNode K_FALSE() { return GetToken(DQLParser.K_FALSE, 0); }
		public ITerminalNode K_TRUE() { return GetToken(DQLParser.K_TRUE, 0); }
		public ITerminalNode STRING_LITERAL() { return GetToken(DQLParser.STRING_LITERAL, 0); }
		public ITerminalNode NUMERIC_LITERAL() { return GetToken(DQLParser.NUMERIC_LITERAL, 0); }
		public ITerminalNode IDENTIFIER() { return GetToken(DQLParser.IDENTIFIER, 0); }
		public Const_valueContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_const_value; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterConst_value(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitConst_value(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitConst_value(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class FunctionContext : ParserRuleContext {
		public Function_nameContext function_name() {
			return GetRuleContext<Function_nameContext>(0);
		}
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode K_OVER() { return GetToken(DQLParser.K_OVER, 0); }
		public PartitionbyOptionalContext partitionbyOptional() {
			return GetRuleContext<PartitionbyOptionalContext>(0);
		}
		public OrderByOptionalContext orderByOptional() {
			return GetRuleContext<OrderByOptionalContext>(0);
		}
		public FrameclauseOptionalContext frameclauseOptional() {
			return GetRuleContext<FrameclauseOptionalContext>(0);
		}
		public FunctionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_function; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterFunction(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitFunction(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFunction(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Function_nameContext : ParserRuleContext {
		public ITerminalNode IDENTIFIER() { return GetToken(DQLParser.IDENTIFIER, 0); }
		public Function_nameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_function_name; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterFunction_name(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitFunction_name(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFunction_name(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class PartitionbyOptionalContext : ParserRuleContext {
		public ITerminalNode K_PARTITION() { return GetToken(DQLParser.K_PARTITION, 0); }
		public ITerminalNode K_BY() { return GetToken(DQLParser.K_BY, 0); }
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public PartitionbyOptionalContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_partitionbyOptional; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterPartitionbyOptional(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitPartitionbyOptional(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitPartitionbyOptional(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class OrderByOptionalContext : ParserRuleContext {
		public ITerminalNode K_ORDER() { return GetToken(DQLParser.K_ORDER, 0); }
		public ITerminalNode K_BY() { return GetToken(DQLParser.K_BY, 0); }
		public OrderbyExpressionContext[] orderbyExpression() {
			return GetRuleContexts<OrderbyExpressionContext>();
		}
		public OrderbyExpressionContext orderbyExpression(int i) {
			return GetRuleContext<OrderbyExpressionContext>(i);
		}
		public OrderByOptionalContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_orderByOptional; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterOrderByOptional(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitOrderByOptional(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOrderByOptional(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class OrderbyExpressionContext : ParserRuleContext {
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public AscdescOptionContext ascdescOption() {
			return GetRuleContext<AscdescOptionContext>(0);
		}
		public OrderbyExpressionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_orderbyExpression; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterOrderbyExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitOrderbyExpression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOrderbyExpression(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class AscdescOptionContext : ParserRuleContext {
		public ITerminalNode K_ASC() { return GetToken(DQLParser.K_ASC, 0); }
		public ITerminalNode K_DESC() { return GetToken(DQLParser.K_DESC, 0); }
		public AscdescOptionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_ascdescOption; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterAscdescOption(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitAscdescOption(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAscdescOption(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class FrameclauseOptionalContext : ParserRuleContext {
		public ITerminalNode K_RANGE() { return GetToken(DQLParser.K_RANGE, 0); }
		public ITerminalNode K_ROWS() { return GetToken(DQLParser.K_ROWS, 0); }
		public Frame_startContext frame_start() {
			return GetRuleContext<Frame_startContext>(0);
		}
		public ITerminalNode K_BETWEEN() { return GetToken(DQLParser.K_BETWEEN, 0); }
		public ITerminalNode K_AND() { return GetToken(DQLParser.K_AND, 0); }
		public Frame_endContext frame_end() {
			return GetRuleContext<Frame_endContext>(0);
		}
		public FrameclauseOptionalContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_frameclauseOptional; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterFrameclauseOptional(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitFrameclauseOptional(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFrameclauseOptional(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Frame_startContext : ParserRuleContext {
		public Signed_numberContext signed_number() {
			return GetRuleContext<Signed_numberContext>(0);
		}
		public ITerminalNode K_PRECEDING() { return GetToken(DQLParser.K_PRECEDING, 0); }
		public ITerminalNode K_UNBOUNDED() { return GetToken(DQLParser.K_UNBOUNDED, 0); }
		public ITerminalNode K_CURRENT() { return GetToken(DQLParser.K_CURRENT, 0); }
		public ITerminalNode K_ROW() { return GetToken(DQLParser.K_ROW, 0); }
		public Frame_startContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_frame_start; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterFrame_start(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitFrame_start(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFrame_start(this);
			else return visitor.VisitChildren(this);
		}
	}

	public class Frame_endContext : ParserRuleContext {
		public ITerminalNode K_CURRENT() { return GetToken(DQLParser.K_CURRENT, 0); }
		public ITerminalNode K_ROW() { return GetToken(DQLParser.K_ROW, 0); }
		public ITerminalNode K_UNBOUNDED() { return GetToken(DQLParser.K_UNBOUNDED, 0); }
		public ITerminalNode K_FOLLOWING() { return GetToken(DQLParser.K_FOLLOWING, 0); }
		public Signed_numberContext signed_number() {
			return GetRuleContext<Signed_numberContext>(0);
		}
		public Frame_endContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_frame_end; } }
		public override void EnterRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.EnterFrame_end(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IDQLListener typedListener = listener as IDQLListener;
			if (typedListener != null) typedListener.ExitFrame_end(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IDQLVisitor<TResult> typedVisitor = visitor as IDQLVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFrame_end(this);
			else return visitor.VisitChildren(this);
		}
	}
	public const int
		T__0=1, T__1=2, T__2=3, T__3=4, T__4=5, T__5=6, T__6=7, T__7=8, T__8=9, 
		T__9=10, T__10=11, T__11=12, T__12=13, T__13=14, T__14=15, T__15=16, T__16=17, 
		K_AND=18, K_AS=19, K_ASC=20, K_DESC=21, K_DATASET=22, K_BY=23, K_DISTINCT=24, 
		K_FROM=25, K_GROUP=26, K_HAVING=27, K_LEFT=28, K_INNER=29, K_RIGHT=30, 
		K_OR=31, K_ORDER=32, K_OUTER=33, K_ROW=34, K_ROWS=35, K_SELECT=36, K_WHERE=37, 
		K_OVER=38, K_LIMIT=39, K_PARTITION=40, K_PRECEDING=41, K_UNBOUNDED=42, 
		K_CURRENT=43, K_FOLLOWING=44, K_NULL=45, K_FALSE=46, K_TRUE=47, K_NOT=48, 
		K_BETWEEN=49, K_CROSS=50, K_RANGE=51, K_JOIN=52, NUMERIC_LITERAL=53, STRING_LITERAL=54, 
		SINGLE_QUOTATION_MARKS_STRING=55, DOUBLE_QUOTATION_MARKS_STRING=56, IDENTIFIER=57, 
		PARAMETER_NAME=58, SQUARE_BRACKET_ATTRIBUTER=59, FULL_NAME_ATTRIBURE=60, 
		SINGLE_LINE_COMMENT=61, MULTILINE_COMMENT=62, SPACES=63, UNEXPECTED_CHAR=64;
	public const int
		RULE_dql = 0, RULE_statement = 1, RULE_select_statement = 2, RULE_dataset_define_statement = 3, 
		RULE_common_table_expression = 4, RULE_query_specification = 5, RULE_limit_clause = 6, 
		RULE_select_list = 7, RULE_select_list_elem = 8, RULE_as_column_alias = 9, 
		RULE_column_name_list = 10, RULE_join_expression = 11, RULE_join_entity_name = 12, 
		RULE_join_type = 13, RULE_column_name = 14, RULE_table_name = 15, RULE_dataset_name = 16, 
		RULE_expression = 17, RULE_operand = 18, RULE_attribute = 19, RULE_parameter = 20, 
		RULE_signed_number = 21, RULE_enum_value = 22, RULE_const_value = 23, 
		RULE_function = 24, RULE_function_name = 25, RULE_partitionbyOptional = 26, 
		RULE_orderByOptional = 27, RULE_orderbyExpression = 28, RULE_ascdescOption = 29, 
		RULE_frameclauseOptional = 30, RULE_frame_start = 31, RULE_frame_end = 32;
	public static readonly string[] ruleNames = {
		"dql", "statement", "select_statement", "dataset_define_statement", "common_table_expression", 
		"query_specification", "limit_clause", "select_list", "select_list_elem", 
		"as_column_alias", "column_name_list", "join_expression", "join_entity_name", 
		"join_type", "column_name", "table_name", "dataset_name", "expression", 
		"operand", "attribute", "parameter", "signed_number", "enum_value", "const_value", 
		"function", "function_name", "partitionbyOptional", "orderByOptional", 
		"orderbyExpression", "ascdescOption", "frameclauseOptional", "frame_start", 
		"frame_end"
	};

	private static readonly string[] _LiteralNames = {
		null, "';'", "'('", "')'", "','", "'->'", "'^'", "'*'", "'/'", "'%'", "'+'", 
		"'-'", "'='", "'>'", "'>='", "'<'", "'<='", "'<>'"
	};
	private static readonly string[] _SymbolicNames = {
		null, null, null, null, null, null, null, null, null, null, null, null, 
		null, null, null, null, null, null, "K_AND", "K_AS", "K_ASC", "K_DESC", 
		"K_DATASET", "K_BY", "K_DISTINCT", "K_FROM", "K_GROUP", "K_HAVING", "K_LEFT", 
		"K_INNER", "K_RIGHT", "K_OR", "K_ORDER", "K_OUTER", "K_ROW", "K_ROWS", 
		"K_SELECT", "K_WHERE", "K_OVER", "K_LIMIT", "K_PARTITION", "K_PRECEDING", 
		"K_UNBOUNDED", "K_CURRENT", "K_FOLLOWING", "K_NULL", "K_FALSE", "K_TRUE", 
		"K_NOT", "K_BETWEEN", "K_CROSS", "K_RANGE", "K_JOIN", "NUMERIC_LITERAL", 
		"STRING_LITERAL", "SINGLE_QUOTATION_MARKS_STRING", "DOUBLE_QUOTATION_MARKS_STRING", 
		"IDENTIFIER", "PARAMETER_NAME", "SQUARE_BRACKET_ATTRIBUTER", "FULL_NAME_ATTRIBURE", 
		"SINGLE_LINE_COMMENT", "MULTILINE_COMMENT", "SPACES", "UNEXPECTED_CHAR"
	};
	static string[] GenerateTokenNames(IVocabulary vocabulary, int length) {
		string[] result = new string[length];
		for (int i = 0; i < result.Length; i++) {
			result[i] = vocabulary.GetLiteralName(i);
			if (result[i] == null) {
				result[i] = vocabulary.GetSymbolicName(i);
			}

			if (result[i] == null) {
				result[i] = "<INVALID>";
			}
		}

		return result;
	}

	public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

	[System.Obsolete("Use Vocabulary instead.")]
	 public static readonly string[] tokenNames = GenerateTokenNames(DefaultVocabulary, _SymbolicNames.Length);

	[System.Obsolete("Use IRecognizer.Vocabulary instead.")]
	public override string[] TokenNames {
		get {
			return tokenNames;
		}
	}

	[NotNull]
	public override IVocabulary Vocabulary
	{
		get
		{
			return DefaultVocabulary;
		}
	}

	public override string GrammarFileName { get { return "DQL.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override string SerializedAtn { get { return _serializedATN; } }

	public DQLParser(ITokenStream input)
		: base(input)
	{
		_interp = new ParserATNSimulator(this,_ATN);
	}

	[RuleVersion(0)]
	public DqlContext dql() {
		DqlContext _localctx = new DqlContext(_ctx, State);
		EnterRule(_localctx, 0, RULE_dql);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 69;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==K_DATASET || _la==K_FROM) {
				{
				{
				State = 66; statement();
				}
				}
				State = 71;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
			}
			State = 72; Match(Eof);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public StatementContext statement() {
		StatementContext _localctx = new StatementContext(_ctx, State);
		EnterRule(_localctx, 2, RULE_statement);
		try {
			State = 76;
			ErrorHandler.Sync(this);
			switch (_input.La(1)) {
			case K_FROM:
				EnterOuterAlt(_localctx, 1);
				{
				State = 74; select_statement();
				}
				break;
			case K_DATASET:
				EnterOuterAlt(_localctx, 2);
				{
				State = 75; dataset_define_statement();
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Select_statementContext select_statement() {
		Select_statementContext _localctx = new Select_statementContext(_ctx, State);
		EnterRule(_localctx, 4, RULE_select_statement);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 78; query_specification();
			State = 80;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_ORDER) {
				{
				State = 79; orderByOptional();
				}
			}

			State = 83;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==T__0) {
				{
				State = 82; Match(T__0);
				}
			}

			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Dataset_define_statementContext dataset_define_statement() {
		Dataset_define_statementContext _localctx = new Dataset_define_statementContext(_ctx, State);
		EnterRule(_localctx, 6, RULE_dataset_define_statement);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 85; Match(K_DATASET);
			State = 86; common_table_expression();
			State = 88;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==T__0) {
				{
				State = 87; Match(T__0);
				}
			}

			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Common_table_expressionContext common_table_expression() {
		Common_table_expressionContext _localctx = new Common_table_expressionContext(_ctx, State);
		EnterRule(_localctx, 8, RULE_common_table_expression);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 90; dataset_name();
			State = 95;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==T__1) {
				{
				State = 91; Match(T__1);
				State = 92; column_name_list();
				State = 93; Match(T__2);
				}
			}

			State = 97; Match(K_AS);
			State = 98; Match(T__1);
			State = 99; select_statement();
			State = 100; Match(T__2);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Query_specificationContext query_specification() {
		Query_specificationContext _localctx = new Query_specificationContext(_ctx, State);
		EnterRule(_localctx, 10, RULE_query_specification);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 102; Match(K_FROM);
			State = 103; table_name();
			State = 104; Match(K_SELECT);
			State = 106;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_DISTINCT) {
				{
				State = 105; Match(K_DISTINCT);
				}
			}

			State = 109;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_LIMIT) {
				{
				State = 108; limit_clause();
				}
			}

			State = 111; select_list();
			State = 121;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_JOIN) {
				{
				State = 112; Match(K_JOIN);
				State = 113; join_expression();
				State = 118;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				while (_la==T__3) {
					{
					{
					State = 114; Match(T__3);
					State = 115; join_expression();
					}
					}
					State = 120;
					ErrorHandler.Sync(this);
					_la = _input.La(1);
				}
				}
			}

			State = 125;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_WHERE) {
				{
				State = 123; Match(K_WHERE);
				State = 124; expression(0);
				}
			}

			State = 137;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_GROUP) {
				{
				State = 127; Match(K_GROUP);
				State = 128; Match(K_BY);
				State = 129; expression(0);
				State = 134;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				while (_la==T__3) {
					{
					{
					State = 130; Match(T__3);
					State = 131; expression(0);
					}
					}
					State = 136;
					ErrorHandler.Sync(this);
					_la = _input.La(1);
				}
				}
			}

			State = 141;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_HAVING) {
				{
				State = 139; Match(K_HAVING);
				State = 140; expression(0);
				}
			}

			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Limit_clauseContext limit_clause() {
		Limit_clauseContext _localctx = new Limit_clauseContext(_ctx, State);
		EnterRule(_localctx, 12, RULE_limit_clause);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 143; Match(K_LIMIT);
			State = 144; Match(NUMERIC_LITERAL);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Select_listContext select_list() {
		Select_listContext _localctx = new Select_listContext(_ctx, State);
		EnterRule(_localctx, 14, RULE_select_list);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 146; select_list_elem();
			State = 151;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==T__3) {
				{
				{
				State = 147; Match(T__3);
				State = 148; select_list_elem();
				}
				}
				State = 153;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Select_list_elemContext select_list_elem() {
		Select_list_elemContext _localctx = new Select_list_elemContext(_ctx, State);
		EnterRule(_localctx, 16, RULE_select_list_elem);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 154; expression(0);
			State = 156;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_AS || _la==IDENTIFIER) {
				{
				State = 155; as_column_alias();
				}
			}

			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public As_column_aliasContext as_column_alias() {
		As_column_aliasContext _localctx = new As_column_aliasContext(_ctx, State);
		EnterRule(_localctx, 18, RULE_as_column_alias);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 159;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_AS) {
				{
				State = 158; Match(K_AS);
				}
			}

			State = 161; column_name();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Column_name_listContext column_name_list() {
		Column_name_listContext _localctx = new Column_name_listContext(_ctx, State);
		EnterRule(_localctx, 20, RULE_column_name_list);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 163; column_name();
			State = 168;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==T__3) {
				{
				{
				State = 164; Match(T__3);
				State = 165; column_name();
				}
				}
				State = 170;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Join_expressionContext join_expression() {
		Join_expressionContext _localctx = new Join_expressionContext(_ctx, State);
		EnterRule(_localctx, 22, RULE_join_expression);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 171; join_entity_name();
			State = 172; Match(T__4);
			State = 173; join_entity_name();
			State = 174; join_type();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Join_entity_nameContext join_entity_name() {
		Join_entity_nameContext _localctx = new Join_entity_nameContext(_ctx, State);
		EnterRule(_localctx, 24, RULE_join_entity_name);
		try {
			State = 178;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(_input,18,_ctx) ) {
			case 1:
				EnterOuterAlt(_localctx, 1);
				{
				State = 176; table_name();
				}
				break;
			case 2:
				EnterOuterAlt(_localctx, 2);
				{
				State = 177; attribute();
				}
				break;
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Join_typeContext join_type() {
		Join_typeContext _localctx = new Join_typeContext(_ctx, State);
		EnterRule(_localctx, 26, RULE_join_type);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 180;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << K_INNER) | (1L << K_OUTER) | (1L << K_LEFT) | (1L << K_RIGHT) | (1L << K_CROSS))) != 0)) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Column_nameContext column_name() {
		Column_nameContext _localctx = new Column_nameContext(_ctx, State);
		EnterRule(_localctx, 28, RULE_column_name);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 182; Match(IDENTIFIER);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Table_nameContext table_name() {
		Table_nameContext _localctx = new Table_nameContext(_ctx, State);
		EnterRule(_localctx, 30, RULE_table_name);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 184;
			_la = _input.La(1);
			if ( !(_la==IDENTIFIER || _la==SQUARE_BRACKET_ATTRIBUTER) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Dataset_nameContext dataset_name() {
		Dataset_nameContext _localctx = new Dataset_nameContext(_ctx, State);
		EnterRule(_localctx, 32, RULE_dataset_name);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 186; Match(IDENTIFIER);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ExpressionContext expression() {
		return expression(0);
	}

	private ExpressionContext expression(int _p) {
		ParserRuleContext _parentctx = _ctx;
		int _parentState = State;
		ExpressionContext _localctx = new ExpressionContext(_ctx, _parentState);
		ExpressionContext _prevctx = _localctx;
		int _startState = 34;
		EnterRecursionRule(_localctx, 34, RULE_expression, _p);
		int _la;
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			State = 197;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(_input,19,_ctx) ) {
			case 1:
				{
				State = 189; operand();
				}
				break;
			case 2:
				{
				State = 190; function();
				}
				break;
			case 3:
				{
				State = 191; Match(K_NOT);
				State = 192; expression(2);
				}
				break;
			case 4:
				{
				State = 193; Match(T__1);
				State = 194; expression(0);
				State = 195; Match(T__2);
				}
				break;
			}
			_ctx.stop = _input.Lt(-1);
			State = 219;
			ErrorHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(_input,21,_ctx);
			while ( _alt!=2 && _alt!=global::Antlr4.Runtime.Atn.ATN.INVALID_ALT_NUMBER ) {
				if ( _alt==1 ) {
					if ( _parseListeners!=null ) TriggerExitRuleEvent();
					_prevctx = _localctx;
					{
					State = 217;
					ErrorHandler.Sync(this);
					switch ( Interpreter.AdaptivePredict(_input,20,_ctx) ) {
					case 1:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 199;
						if (!(Precpred(_ctx, 8))) throw new FailedPredicateException(this, "Precpred(_ctx, 8)");
						State = 200; Match(T__5);
						State = 201; expression(9);
						}
						break;
					case 2:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 202;
						if (!(Precpred(_ctx, 7))) throw new FailedPredicateException(this, "Precpred(_ctx, 7)");
						State = 203;
						_la = _input.La(1);
						if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << T__6) | (1L << T__7) | (1L << T__8))) != 0)) ) {
						_errHandler.RecoverInline(this);
						}
						else {
							if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
							_errHandler.ReportMatch(this);
							Consume();
						}
						State = 204; expression(8);
						}
						break;
					case 3:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 205;
						if (!(Precpred(_ctx, 6))) throw new FailedPredicateException(this, "Precpred(_ctx, 6)");
						State = 206;
						_la = _input.La(1);
						if ( !(_la==T__9 || _la==T__10) ) {
						_errHandler.RecoverInline(this);
						}
						else {
							if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
							_errHandler.ReportMatch(this);
							Consume();
						}
						State = 207; expression(7);
						}
						break;
					case 4:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 208;
						if (!(Precpred(_ctx, 5))) throw new FailedPredicateException(this, "Precpred(_ctx, 5)");
						State = 209;
						_la = _input.La(1);
						if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << T__11) | (1L << T__12) | (1L << T__13) | (1L << T__14) | (1L << T__15) | (1L << T__16))) != 0)) ) {
						_errHandler.RecoverInline(this);
						}
						else {
							if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
							_errHandler.ReportMatch(this);
							Consume();
						}
						State = 210; expression(6);
						}
						break;
					case 5:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 211;
						if (!(Precpred(_ctx, 4))) throw new FailedPredicateException(this, "Precpred(_ctx, 4)");
						State = 212; Match(K_AND);
						State = 213; expression(5);
						}
						break;
					case 6:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 214;
						if (!(Precpred(_ctx, 3))) throw new FailedPredicateException(this, "Precpred(_ctx, 3)");
						State = 215; Match(K_OR);
						State = 216; expression(4);
						}
						break;
					}
					} 
				}
				State = 221;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(_input,21,_ctx);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			UnrollRecursionContexts(_parentctx);
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public OperandContext operand() {
		OperandContext _localctx = new OperandContext(_ctx, State);
		EnterRule(_localctx, 36, RULE_operand);
		try {
			State = 231;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(_input,22,_ctx) ) {
			case 1:
				EnterOuterAlt(_localctx, 1);
				{
				State = 222; attribute();
				}
				break;
			case 2:
				EnterOuterAlt(_localctx, 2);
				{
				State = 223; parameter();
				}
				break;
			case 3:
				EnterOuterAlt(_localctx, 3);
				{
				State = 224; signed_number();
				}
				break;
			case 4:
				EnterOuterAlt(_localctx, 4);
				{
				State = 225; enum_value();
				}
				break;
			case 5:
				EnterOuterAlt(_localctx, 5);
				{
				State = 226; const_value();
				}
				break;
			case 6:
				EnterOuterAlt(_localctx, 6);
				{
				State = 227; Match(T__1);
				State = 228; operand();
				State = 229; Match(T__2);
				}
				break;
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public AttributeContext attribute() {
		AttributeContext _localctx = new AttributeContext(_ctx, State);
		EnterRule(_localctx, 38, RULE_attribute);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 233;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << IDENTIFIER) | (1L << SQUARE_BRACKET_ATTRIBUTER) | (1L << FULL_NAME_ATTRIBURE))) != 0)) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public ParameterContext parameter() {
		ParameterContext _localctx = new ParameterContext(_ctx, State);
		EnterRule(_localctx, 40, RULE_parameter);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 235; Match(PARAMETER_NAME);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Signed_numberContext signed_number() {
		Signed_numberContext _localctx = new Signed_numberContext(_ctx, State);
		EnterRule(_localctx, 42, RULE_signed_number);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 238;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==T__9 || _la==T__10) {
				{
				State = 237;
				_la = _input.La(1);
				if ( !(_la==T__9 || _la==T__10) ) {
				_errHandler.RecoverInline(this);
				}
				else {
					if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
					_errHandler.ReportMatch(this);
					Consume();
				}
				}
			}

			State = 240; Match(NUMERIC_LITERAL);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Enum_valueContext enum_value() {
		Enum_valueContext _localctx = new Enum_valueContext(_ctx, State);
		EnterRule(_localctx, 44, RULE_enum_value);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 242;
			_la = _input.La(1);
			if ( !(_la==K_ASC || _la==K_DESC) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Const_valueContext const_value() {
		Const_valueContext _localctx = new Const_valueContext(_ctx, State);
		EnterRule(_localctx, 46, RULE_const_value);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 244;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << K_NULL) | (1L << K_FALSE) | (1L << K_TRUE) | (1L << NUMERIC_LITERAL) | (1L << STRING_LITERAL) | (1L << IDENTIFIER))) != 0)) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public FunctionContext function() {
		FunctionContext _localctx = new FunctionContext(_ctx, State);
		EnterRule(_localctx, 48, RULE_function);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 246; function_name();
			State = 247; Match(T__1);
			State = 256;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if ((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << T__1) | (1L << T__9) | (1L << T__10) | (1L << K_ASC) | (1L << K_DESC) | (1L << K_NOT) | (1L << K_NULL) | (1L << K_FALSE) | (1L << K_TRUE) | (1L << NUMERIC_LITERAL) | (1L << STRING_LITERAL) | (1L << IDENTIFIER) | (1L << PARAMETER_NAME) | (1L << SQUARE_BRACKET_ATTRIBUTER) | (1L << FULL_NAME_ATTRIBURE))) != 0)) {
				{
				State = 248; expression(0);
				State = 253;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				while (_la==T__3) {
					{
					{
					State = 249; Match(T__3);
					State = 250; expression(0);
					}
					}
					State = 255;
					ErrorHandler.Sync(this);
					_la = _input.La(1);
				}
				}
			}

			State = 258; Match(T__2);
			State = 271;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(_input,29,_ctx) ) {
			case 1:
				{
				State = 259; Match(K_OVER);
				State = 260; Match(T__1);
				State = 262;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				if (_la==K_PARTITION) {
					{
					State = 261; partitionbyOptional();
					}
				}

				State = 265;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				if (_la==K_ORDER) {
					{
					State = 264; orderByOptional();
					}
				}

				State = 268;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				if (_la==K_ROWS || _la==K_RANGE) {
					{
					State = 267; frameclauseOptional();
					}
				}

				State = 270; Match(T__2);
				}
				break;
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Function_nameContext function_name() {
		Function_nameContext _localctx = new Function_nameContext(_ctx, State);
		EnterRule(_localctx, 50, RULE_function_name);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 273; Match(IDENTIFIER);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public PartitionbyOptionalContext partitionbyOptional() {
		PartitionbyOptionalContext _localctx = new PartitionbyOptionalContext(_ctx, State);
		EnterRule(_localctx, 52, RULE_partitionbyOptional);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 275; Match(K_PARTITION);
			State = 276; Match(K_BY);
			State = 277; expression(0);
			State = 282;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==T__3) {
				{
				{
				State = 278; Match(T__3);
				State = 279; expression(0);
				}
				}
				State = 284;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public OrderByOptionalContext orderByOptional() {
		OrderByOptionalContext _localctx = new OrderByOptionalContext(_ctx, State);
		EnterRule(_localctx, 54, RULE_orderByOptional);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 285; Match(K_ORDER);
			State = 286; Match(K_BY);
			State = 287; orderbyExpression();
			State = 292;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==T__3) {
				{
				{
				State = 288; Match(T__3);
				State = 289; orderbyExpression();
				}
				}
				State = 294;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public OrderbyExpressionContext orderbyExpression() {
		OrderbyExpressionContext _localctx = new OrderbyExpressionContext(_ctx, State);
		EnterRule(_localctx, 56, RULE_orderbyExpression);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 295; expression(0);
			State = 297;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_ASC || _la==K_DESC) {
				{
				State = 296; ascdescOption();
				}
			}

			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public AscdescOptionContext ascdescOption() {
		AscdescOptionContext _localctx = new AscdescOptionContext(_ctx, State);
		EnterRule(_localctx, 58, RULE_ascdescOption);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 299;
			_la = _input.La(1);
			if ( !(_la==K_ASC || _la==K_DESC) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public FrameclauseOptionalContext frameclauseOptional() {
		FrameclauseOptionalContext _localctx = new FrameclauseOptionalContext(_ctx, State);
		EnterRule(_localctx, 60, RULE_frameclauseOptional);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 301;
			_la = _input.La(1);
			if ( !(_la==K_ROWS || _la==K_RANGE) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				_errHandler.ReportMatch(this);
				Consume();
			}
			State = 308;
			ErrorHandler.Sync(this);
			switch (_input.La(1)) {
			case T__9:
			case T__10:
			case K_UNBOUNDED:
			case K_CURRENT:
			case NUMERIC_LITERAL:
				{
				State = 302; frame_start();
				}
				break;
			case K_BETWEEN:
				{
				State = 303; Match(K_BETWEEN);
				State = 304; frame_start();
				State = 305; Match(K_AND);
				State = 306; frame_end();
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Frame_startContext frame_start() {
		Frame_startContext _localctx = new Frame_startContext(_ctx, State);
		EnterRule(_localctx, 62, RULE_frame_start);
		try {
			State = 317;
			ErrorHandler.Sync(this);
			switch (_input.La(1)) {
			case T__9:
			case T__10:
			case NUMERIC_LITERAL:
				EnterOuterAlt(_localctx, 1);
				{
				State = 310; signed_number();
				State = 311; Match(K_PRECEDING);
				}
				break;
			case K_UNBOUNDED:
				EnterOuterAlt(_localctx, 2);
				{
				State = 313; Match(K_UNBOUNDED);
				State = 314; Match(K_PRECEDING);
				}
				break;
			case K_CURRENT:
				EnterOuterAlt(_localctx, 3);
				{
				State = 315; Match(K_CURRENT);
				State = 316; Match(K_ROW);
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	[RuleVersion(0)]
	public Frame_endContext frame_end() {
		Frame_endContext _localctx = new Frame_endContext(_ctx, State);
		EnterRule(_localctx, 64, RULE_frame_end);
		try {
			State = 326;
			ErrorHandler.Sync(this);
			switch (_input.La(1)) {
			case K_CURRENT:
				EnterOuterAlt(_localctx, 1);
				{
				State = 319; Match(K_CURRENT);
				State = 320; Match(K_ROW);
				}
				break;
			case K_UNBOUNDED:
				EnterOuterAlt(_localctx, 2);
				{
				State = 321; Match(K_UNBOUNDED);
				State = 322; Match(K_FOLLOWING);
				}
				break;
			case T__9:
			case T__10:
			case NUMERIC_LITERAL:
				EnterOuterAlt(_localctx, 3);
				{
				State = 323; signed_number();
				State = 324; Match(K_FOLLOWING);
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public override bool Sempred(RuleContext _localctx, int ruleIndex, int predIndex) {
		switch (ruleIndex) {
		case 17: return expression_sempred((ExpressionContext)_localctx, predIndex);
		}
		return true;
	}
	private bool expression_sempred(ExpressionContext _localctx, int predIndex) {
		switch (predIndex) {
		case 0: return Precpred(_ctx, 8);
		case 1: return Precpred(_ctx, 7);
		case 2: return Precpred(_ctx, 6);
		case 3: return Precpred(_ctx, 5);
		case 4: return Precpred(_ctx, 4);
		case 5: return Precpred(_ctx, 3);
		}
		return true;
	}

	public static readonly string _serializedATN =
		"";
	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN.ToCharArray());
}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
