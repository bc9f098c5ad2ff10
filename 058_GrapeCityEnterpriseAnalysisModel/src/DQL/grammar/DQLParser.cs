namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL.grammar
{
using System;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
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
		null, "';'", "'('", "')'", "','", "'->'", "'^'", "'*'", "'/'", "'%'", 
		"'+'", "'-'", "'='", "'>'", "'>='", "'<'", "'<='", "'<>'"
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
	public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

	[NotNull]
	public override IVocabulary Vocabulary
	{
		get
		{
			return DefaultVocabulary;
		}
	}

	[Obsolete("Use Vocabulary instead.")]
	public static readonly string[] tokenNames = GenerateTokenNames(DefaultVocabulary, _SymbolicNames.Length);

	private static string[] GenerateTokenNames(IVocabulary vocabulary, int length) {
		string[] tokenNames = new string[length];
		for (int i = 0; i < tokenNames.Length; i++) {
			tokenNames[i] = vocabulary.GetLiteralName(i);
			if (tokenNames[i] == null) {
				tokenNames[i] = vocabulary.GetSymbolicName(i);
			}

			if (tokenNames[i] == null) {
				tokenNames[i] = "<INVALID>";
			}
		}

		return tokenNames;
	}

	[Obsolete("Use IRecognizer.Vocabulary instead.")]
	public override string[] TokenNames
	{
		get {
			return tokenNames;
		}
	}

	public override string GrammarFileName { get { return "DQL.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override string SerializedAtn { get { return _serializedATN; } }

	public DQLParser(ITokenStream input): base(input) {
		_interp = new ParserATNSimulator(this, _ATN);
	}
	[RuleVersion(0)]
	public DqlContext dql() {
		DqlContext _localctx = new DqlContext(Context, State);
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
				State = 66;
				statement();
				}
				}
				State = 71;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
			}
			State = 72;
			Match(Eof);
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
		StatementContext _localctx = new StatementContext(Context, State);
		EnterRule(_localctx, 2, RULE_statement);
		try {
			State = 76;
			ErrorHandler.Sync(this);
			switch (_input.La(1)) {
			case K_FROM:
				EnterOuterAlt(_localctx, 1);
				{
				State = 74;
				select_statement();
				}
				break;
			case K_DATASET:
				EnterOuterAlt(_localctx, 2);
				{
				State = 75;
				dataset_define_statement();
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
		Select_statementContext _localctx = new Select_statementContext(Context, State);
		EnterRule(_localctx, 4, RULE_select_statement);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 78;
			query_specification();
			State = 80;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_ORDER) {
				{
				State = 79;
				orderByOptional();
				}
			}

			State = 83;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==T__0) {
				{
				State = 82;
				Match(T__0);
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
		Dataset_define_statementContext _localctx = new Dataset_define_statementContext(Context, State);
		EnterRule(_localctx, 6, RULE_dataset_define_statement);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 85;
			Match(K_DATASET);
			State = 86;
			common_table_expression();
			State = 88;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==T__0) {
				{
				State = 87;
				Match(T__0);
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
		Common_table_expressionContext _localctx = new Common_table_expressionContext(Context, State);
		EnterRule(_localctx, 8, RULE_common_table_expression);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 90;
			dataset_name();
			State = 95;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==T__1) {
				{
				State = 91;
				Match(T__1);
				State = 92;
				column_name_list();
				State = 93;
				Match(T__2);
				}
			}

			State = 97;
			Match(K_AS);
			State = 98;
			Match(T__1);
			State = 99;
			select_statement();
			State = 100;
			Match(T__2);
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
		Query_specificationContext _localctx = new Query_specificationContext(Context, State);
		EnterRule(_localctx, 10, RULE_query_specification);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 102;
			Match(K_FROM);
			State = 103;
			table_name();
			State = 104;
			Match(K_SELECT);
			State = 106;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_DISTINCT) {
				{
				State = 105;
				Match(K_DISTINCT);
				}
			}

			State = 109;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_LIMIT) {
				{
				State = 108;
				limit_clause();
				}
			}

			State = 111;
			select_list();
			State = 121;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_JOIN) {
				{
				State = 112;
				Match(K_JOIN);
				State = 113;
				join_expression();
				State = 118;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				while (_la==T__3) {
					{
					{
					State = 114;
					Match(T__3);
					State = 115;
					join_expression();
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
				State = 123;
				Match(K_WHERE);
				State = 124;
				expression(0);
				}
			}

			State = 137;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_GROUP) {
				{
				State = 127;
				Match(K_GROUP);
				State = 128;
				Match(K_BY);
				State = 129;
				expression(0);
				State = 134;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				while (_la==T__3) {
					{
					{
					State = 130;
					Match(T__3);
					State = 131;
					expression(0);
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
				State = 139;
				Match(K_HAVING);
				State = 140;
				expression(0);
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
		Limit_clauseContext _localctx = new Limit_clauseContext(Context, State);
		EnterRule(_localctx, 12, RULE_limit_clause);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 143;
			Match(K_LIMIT);
			State = 144;
			Match(NUMERIC_LITERAL);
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
		Select_listContext _localctx = new Select_listContext(Context, State);
		EnterRule(_localctx, 14, RULE_select_list);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 146;
			select_list_elem();
			State = 151;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==T__3) {
				{
				{
				State = 147;
				Match(T__3);
				State = 148;
				select_list_elem();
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
		Select_list_elemContext _localctx = new Select_list_elemContext(Context, State);
		EnterRule(_localctx, 16, RULE_select_list_elem);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 154;
			expression(0);
			State = 156;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_AS || _la==IDENTIFIER) {
				{
				State = 155;
				as_column_alias();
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
		As_column_aliasContext _localctx = new As_column_aliasContext(Context, State);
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
				State = 158;
				Match(K_AS);
				}
			}

			State = 161;
			column_name();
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
		Column_name_listContext _localctx = new Column_name_listContext(Context, State);
		EnterRule(_localctx, 20, RULE_column_name_list);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 163;
			column_name();
			State = 168;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==T__3) {
				{
				{
				State = 164;
				Match(T__3);
				State = 165;
				column_name();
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
		Join_expressionContext _localctx = new Join_expressionContext(Context, State);
		EnterRule(_localctx, 22, RULE_join_expression);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 171;
			join_entity_name();
			State = 172;
			Match(T__4);
			State = 173;
			join_entity_name();
			State = 174;
			join_type();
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
		Join_entity_nameContext _localctx = new Join_entity_nameContext(Context, State);
		EnterRule(_localctx, 24, RULE_join_entity_name);
		try {
			State = 178;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(_input,18,Context) ) {
			case 1:
				EnterOuterAlt(_localctx, 1);
				{
				State = 176;
				table_name();
				}
				break;
			case 2:
				EnterOuterAlt(_localctx, 2);
				{
				State = 177;
				attribute();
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
		Join_typeContext _localctx = new Join_typeContext(Context, State);
		EnterRule(_localctx, 26, RULE_join_type);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 180;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << K_LEFT) | (1L << K_INNER) | (1L << K_RIGHT) | (1L << K_OUTER) | (1L << K_CROSS))) != 0)) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				ErrorHandler.ReportMatch(this);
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
		Column_nameContext _localctx = new Column_nameContext(Context, State);
		EnterRule(_localctx, 28, RULE_column_name);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 182;
			Match(IDENTIFIER);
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
		Table_nameContext _localctx = new Table_nameContext(Context, State);
		EnterRule(_localctx, 30, RULE_table_name);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 184;
			_la = _input.La(1);
			if ( !(_la==IDENTIFIER || _la==SQUARE_BRACKET_ATTRIBUTER) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				ErrorHandler.ReportMatch(this);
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
		Dataset_nameContext _localctx = new Dataset_nameContext(Context, State);
		EnterRule(_localctx, 32, RULE_dataset_name);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 186;
			Match(IDENTIFIER);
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
		ParserRuleContext _parentctx = Context;
		int _parentState = State;
		ExpressionContext _localctx = new ExpressionContext(Context, _parentState);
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
			switch ( Interpreter.AdaptivePredict(_input,19,Context) ) {
			case 1:
				{
				State = 189;
				operand();
				}
				break;
			case 2:
				{
				State = 190;
				function();
				}
				break;
			case 3:
				{
				State = 191;
				Match(K_NOT);
				State = 192;
				expression(2);
				}
				break;
			case 4:
				{
				State = 193;
				Match(T__1);
				State = 194;
				expression(0);
				State = 195;
				Match(T__2);
				}
				break;
			}
			_ctx.stop = _input.Lt(-1);
			State = 219;
			ErrorHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(_input,21,Context);
			while ( _alt!=2 && _alt!=global::Antlr4.Runtime.Atn.ATN.InvalidAltNumber ) {
				if ( _alt==1 ) {
					if ( _parseListeners!=null )
						TriggerExitRuleEvent();
					_prevctx = _localctx;
					{
					State = 217;
					ErrorHandler.Sync(this);
					switch ( Interpreter.AdaptivePredict(_input,20,Context) ) {
					case 1:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 199;
						if (!(Precpred(Context, 8))) throw new FailedPredicateException(this, "Precpred(_ctx, 8)");
						State = 200;
						Match(T__5);
						State = 201;
						expression(9);
						}
						break;
					case 2:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 202;
						if (!(Precpred(Context, 7))) throw new FailedPredicateException(this, "Precpred(_ctx, 7)");
						State = 203;
						_la = _input.La(1);
						if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << T__6) | (1L << T__7) | (1L << T__8))) != 0)) ) {
						ErrorHandler.RecoverInline(this);
						}
						else {
							if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
							ErrorHandler.ReportMatch(this);
							Consume();
						}
						State = 204;
						expression(8);
						}
						break;
					case 3:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 205;
						if (!(Precpred(Context, 6))) throw new FailedPredicateException(this, "Precpred(_ctx, 6)");
						State = 206;
						_la = _input.La(1);
						if ( !(_la==T__9 || _la==T__10) ) {
						ErrorHandler.RecoverInline(this);
						}
						else {
							if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
							ErrorHandler.ReportMatch(this);
							Consume();
						}
						State = 207;
						expression(7);
						}
						break;
					case 4:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 208;
						if (!(Precpred(Context, 5))) throw new FailedPredicateException(this, "Precpred(_ctx, 5)");
						State = 209;
						_la = _input.La(1);
						if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << T__11) | (1L << T__12) | (1L << T__13) | (1L << T__14) | (1L << T__15) | (1L << T__16))) != 0)) ) {
						ErrorHandler.RecoverInline(this);
						}
						else {
							if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
							ErrorHandler.ReportMatch(this);
							Consume();
						}
						State = 210;
						expression(6);
						}
						break;
					case 5:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 211;
						if (!(Precpred(Context, 4))) throw new FailedPredicateException(this, "Precpred(_ctx, 4)");
						State = 212;
						Match(K_AND);
						State = 213;
						expression(5);
						}
						break;
					case 6:
						{
						_localctx = new ExpressionContext(_parentctx, _parentState);
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 214;
						if (!(Precpred(Context, 3))) throw new FailedPredicateException(this, "Precpred(_ctx, 3)");
						State = 215;
						Match(K_OR);
						State = 216;
						expression(4);
						}
						break;
					}
					} 
				}
				State = 221;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(_input,21,Context);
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
		OperandContext _localctx = new OperandContext(Context, State);
		EnterRule(_localctx, 36, RULE_operand);
		try {
			State = 231;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(_input,22,Context) ) {
			case 1:
				EnterOuterAlt(_localctx, 1);
				{
				State = 222;
				attribute();
				}
				break;
			case 2:
				EnterOuterAlt(_localctx, 2);
				{
				State = 223;
				parameter();
				}
				break;
			case 3:
				EnterOuterAlt(_localctx, 3);
				{
				State = 224;
				signed_number();
				}
				break;
			case 4:
				EnterOuterAlt(_localctx, 4);
				{
				State = 225;
				enum_value();
				}
				break;
			case 5:
				EnterOuterAlt(_localctx, 5);
				{
				State = 226;
				const_value();
				}
				break;
			case 6:
				EnterOuterAlt(_localctx, 6);
				{
				State = 227;
				Match(T__1);
				State = 228;
				operand();
				State = 229;
				Match(T__2);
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
		AttributeContext _localctx = new AttributeContext(Context, State);
		EnterRule(_localctx, 38, RULE_attribute);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 233;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << IDENTIFIER) | (1L << SQUARE_BRACKET_ATTRIBUTER) | (1L << FULL_NAME_ATTRIBURE))) != 0)) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				ErrorHandler.ReportMatch(this);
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
		ParameterContext _localctx = new ParameterContext(Context, State);
		EnterRule(_localctx, 40, RULE_parameter);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 235;
			Match(PARAMETER_NAME);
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
		Signed_numberContext _localctx = new Signed_numberContext(Context, State);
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
				ErrorHandler.RecoverInline(this);
				}
				else {
					if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
					ErrorHandler.ReportMatch(this);
					Consume();
				}
				}
			}

			State = 240;
			Match(NUMERIC_LITERAL);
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
		Enum_valueContext _localctx = new Enum_valueContext(Context, State);
		EnterRule(_localctx, 44, RULE_enum_value);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 242;
			_la = _input.La(1);
			if ( !(_la==K_ASC || _la==K_DESC) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				ErrorHandler.ReportMatch(this);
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
		Const_valueContext _localctx = new Const_valueContext(Context, State);
		EnterRule(_localctx, 46, RULE_const_value);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 244;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << K_NULL) | (1L << K_FALSE) | (1L << K_TRUE) | (1L << NUMERIC_LITERAL) | (1L << STRING_LITERAL) | (1L << IDENTIFIER))) != 0)) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				ErrorHandler.ReportMatch(this);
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
		FunctionContext _localctx = new FunctionContext(Context, State);
		EnterRule(_localctx, 48, RULE_function);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 246;
			function_name();
			State = 247;
			Match(T__1);
			State = 256;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if ((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << T__1) | (1L << T__9) | (1L << T__10) | (1L << K_ASC) | (1L << K_DESC) | (1L << K_NULL) | (1L << K_FALSE) | (1L << K_TRUE) | (1L << K_NOT) | (1L << NUMERIC_LITERAL) | (1L << STRING_LITERAL) | (1L << IDENTIFIER) | (1L << PARAMETER_NAME) | (1L << SQUARE_BRACKET_ATTRIBUTER) | (1L << FULL_NAME_ATTRIBURE))) != 0)) {
				{
				State = 248;
				expression(0);
				State = 253;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				while (_la==T__3) {
					{
					{
					State = 249;
					Match(T__3);
					State = 250;
					expression(0);
					}
					}
					State = 255;
					ErrorHandler.Sync(this);
					_la = _input.La(1);
				}
				}
			}

			State = 258;
			Match(T__2);
			State = 271;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(_input,29,Context) ) {
			case 1:
				{
				State = 259;
				Match(K_OVER);
				State = 260;
				Match(T__1);
				State = 262;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				if (_la==K_PARTITION) {
					{
					State = 261;
					partitionbyOptional();
					}
				}

				State = 265;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				if (_la==K_ORDER) {
					{
					State = 264;
					orderByOptional();
					}
				}

				State = 268;
				ErrorHandler.Sync(this);
				_la = _input.La(1);
				if (_la==K_ROWS || _la==K_RANGE) {
					{
					State = 267;
					frameclauseOptional();
					}
				}

				State = 270;
				Match(T__2);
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
		Function_nameContext _localctx = new Function_nameContext(Context, State);
		EnterRule(_localctx, 50, RULE_function_name);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 273;
			Match(IDENTIFIER);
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
		PartitionbyOptionalContext _localctx = new PartitionbyOptionalContext(Context, State);
		EnterRule(_localctx, 52, RULE_partitionbyOptional);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 275;
			Match(K_PARTITION);
			State = 276;
			Match(K_BY);
			State = 277;
			expression(0);
			State = 282;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==T__3) {
				{
				{
				State = 278;
				Match(T__3);
				State = 279;
				expression(0);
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
		OrderByOptionalContext _localctx = new OrderByOptionalContext(Context, State);
		EnterRule(_localctx, 54, RULE_orderByOptional);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 285;
			Match(K_ORDER);
			State = 286;
			Match(K_BY);
			State = 287;
			orderbyExpression();
			State = 292;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			while (_la==T__3) {
				{
				{
				State = 288;
				Match(T__3);
				State = 289;
				orderbyExpression();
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
		OrderbyExpressionContext _localctx = new OrderbyExpressionContext(Context, State);
		EnterRule(_localctx, 56, RULE_orderbyExpression);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 295;
			expression(0);
			State = 297;
			ErrorHandler.Sync(this);
			_la = _input.La(1);
			if (_la==K_ASC || _la==K_DESC) {
				{
				State = 296;
				ascdescOption();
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
		AscdescOptionContext _localctx = new AscdescOptionContext(Context, State);
		EnterRule(_localctx, 58, RULE_ascdescOption);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 299;
			_la = _input.La(1);
			if ( !(_la==K_ASC || _la==K_DESC) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				ErrorHandler.ReportMatch(this);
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
		FrameclauseOptionalContext _localctx = new FrameclauseOptionalContext(Context, State);
		EnterRule(_localctx, 60, RULE_frameclauseOptional);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 301;
			_la = _input.La(1);
			if ( !(_la==K_ROWS || _la==K_RANGE) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				if ( _input.La(1)==TokenConstants.Eof ) matchedEOF = true;
				ErrorHandler.ReportMatch(this);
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
				State = 302;
				frame_start();
				}
				break;
			case K_BETWEEN:
				{
				State = 303;
				Match(K_BETWEEN);
				State = 304;
				frame_start();
				State = 305;
				Match(K_AND);
				State = 306;
				frame_end();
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
		Frame_startContext _localctx = new Frame_startContext(Context, State);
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
				State = 310;
				signed_number();
				State = 311;
				Match(K_PRECEDING);
				}
				break;
			case K_UNBOUNDED:
				EnterOuterAlt(_localctx, 2);
				{
				State = 313;
				Match(K_UNBOUNDED);
				State = 314;
				Match(K_PRECEDING);
				}
				break;
			case K_CURRENT:
				EnterOuterAlt(_localctx, 3);
				{
				State = 315;
				Match(K_CURRENT);
				State = 316;
				Match(K_ROW);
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
		Frame_endContext _localctx = new Frame_endContext(Context, State);
		EnterRule(_localctx, 64, RULE_frame_end);
		try {
			State = 326;
			ErrorHandler.Sync(this);
			switch (_input.La(1)) {
			case K_CURRENT:
				EnterOuterAlt(_localctx, 1);
				{
				State = 319;
				Match(K_CURRENT);
				State = 320;
				Match(K_ROW);
				}
				break;
			case K_UNBOUNDED:
				EnterOuterAlt(_localctx, 2);
				{
				State = 321;
				Match(K_UNBOUNDED);
				State = 322;
				Match(K_FOLLOWING);
				}
				break;
			case T__9:
			case T__10:
			case NUMERIC_LITERAL:
				EnterOuterAlt(_localctx, 3);
				{
				State = 323;
				signed_number();
				State = 324;
				Match(K_FOLLOWING);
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
		case 0: return Precpred(Context, 8);
		case 1: return Precpred(Context, 7);
		case 2: return Precpred(Context, 6);
		case 3: return Precpred(Context, 5);
		case 4: return Precpred(Context, 4);
		case 5: return Precpred(Context, 3);
		}
		return true;
	}

	public static readonly string _serializedATN =
		"\x3\xAF6F\x8320\x479D\xB75C\x4880\x1605\x191C\xAB37\x3\x42\x14B\x4\x2\t"+
		"\x2\x4\x3\t\x3\x4\x4\t\x4\x4\x5\t\x5\x4\x6\t\x6\x4\a\t\a\x4\b\t\b\x4\t"+
		"\t\t\x4\n\t\n\x4\v\t\v\x4\f\t\f\x4\r\t\r\x4\xE\t\xE\x4\xF\t\xF\x4\x10"+
		"\t\x10\x4\x11\t\x11\x4\x12\t\x12\x4\x13\t\x13\x4\x14\t\x14\x4\x15\t\x15"+
		"\x4\x16\t\x16\x4\x17\t\x17\x4\x18\t\x18\x4\x19\t\x19\x4\x1A\t\x1A\x4\x1B"+
		"\t\x1B\x4\x1C\t\x1C\x4\x1D\t\x1D\x4\x1E\t\x1E\x4\x1F\t\x1F\x4 \t \x4!"+
		"\t!\x4\"\t\"\x3\x2\a\x2G\n\x2\f\x2\xE\x2J\v\x2\x3\x2\x3\x2\x3\x3\x3\x3"+
		"\x5\x3P\n\x3\x3\x4\x3\x4\x5\x4T\n\x4\x3\x4\x5\x4W\n\x4\x3\x5\x3\x5\x3"+
		"\x5\x5\x5\\\n\x5\x3\x6\x3\x6\x3\x6\x3\x6\x3\x6\x5\x6\x62\n\x6\x3\x6\x3"+
		"\x6\x3\x6\x3\x6\x3\x6\x3\a\x3\a\x3\a\x3\a\x5\am\n\a\x3\a\x5\ap\n\a\x3"+
		"\a\x3\a\x3\a\x3\a\a\av\n\a\f\a\xE\ay\v\a\x5\a{\n\a\x3\a\x3\a\x5\a\x7F"+
		"\n\a\x3\a\x3\a\x3\a\x3\a\x3\a\a\a\x87\n\a\f\a\xE\a\x8A\v\a\x5\a\x8C\n"+
		"\a\x3\a\x3\a\x5\a\x90\n\a\x3\b\x3\b\x3\b\x3\t\x3\t\x3\t\a\t\x98\n\t\f"+
		"\t\xE\t\x9B\v\t\x3\n\x3\n\x5\n\x9F\n\n\x3\v\x5\v\xA2\n\v\x3\v\x3\v\x3"+
		"\f\x3\f\x3\f\a\f\xA9\n\f\f\f\xE\f\xAC\v\f\x3\r\x3\r\x3\r\x3\r\x3\r\x3"+
		"\xE\x3\xE\x3\xE\x5\xE\xB5\n\xE\x3\xF\x3\xF\x3\x10\x3\x10\x3\x11\x3\x11"+
		"\x3\x12\x3\x12\x3\x13\x3\x13\x3\x13\x3\x13\x5\x13\xC8\n\x13\x3\x13\x3"+
		"\x13\x3\x13\x3\x13\x3\x13\x3\x13\x3\x13\x3\x13\x3\x13\x3\x13\x3\x13\x3"+
		"\x13\x3\x13\x3\x13\x3\x13\x3\x13\x3\x13\x3\x13\a\x13\xDC\n\x13\f\x13"+
		"\xE\x13\xDF\v\x13\x3\x14\x3\x14\x3\x14\x3\x14\x3\x14\x3\x14\x3\x14\x3"+
		"\x14\x3\x14\x5\x14\xEA\n\x14\x3\x15\x3\x15\x3\x16\x3\x16\x3\x17\x5\x17"+
		"\xF1\n\x17\x3\x17\x3\x17\x3\x18\x3\x18\x3\x19\x3\x19\x3\x1A\x3\x1A\x3"+
		"\x1A\x3\x1A\x7\x1A\xFE\n\x1A\f\x1A\xE\x1A\x101\v\x1A\x5\x1A\x103\n\x1A"+
		"\x3\x1A\x3\x1A\x3\x1A\x3\x1A\x5\x1A\x109\n\x1A\x3\x1A\x5\x1A\x10C\n\x1A"+
		"\x3\x1A\x5\x1A\x10F\n\x1A\x3\x1A\x5\x1A\x112\n\x1A\x3\x1B\x3\x1B\x3\x1C"+
		"\x3\x1C\x3\x1C\x3\x1C\x3\x1C\a\x1C\x11B\n\x1C\f\x1C\xE\x1C\x11E\v\x1C"+
		"\x3\x1D\x3\x1D\x3\x1D\x3\x1D\x3\x1D\a\x1D\x125\n\x1D\f\x1D\xE\x1D\x128"+
		"\v\x1D\x3\x1E\x3\x1E\x5\x1E\x12C\n\x1E\x3\x1F\x3\x1F\x3 \x3 \x3 \x3 "+
		"\x3 \x5 \x137\n \x3!\x3!\x3!\x3!\x3!\x3!\x5!\x13F\n!\x3\"\x3\"\x3\"\x3"+
		"\"\x3\"\x3\"\x3\"\x5\"\x149\n\"\x3\"\x2\x1\x24#\x2\x4\x6\b\n\f\xE\x10"+
		"\x12\x14\x16\x18\x1A\x1C\x1E \"$&(*,.\x30\x32\x34\x36\x38:<>@\x42\x2\xB"+
		"\x3\x2/\x32\x6\x2\x4\x4\v\v\x1D\x1D\x33\x34\x3\x2\t\v\x3\x2\f\r\x3\x2"+
		"\xE\x13\x3\x2;=\b\x2\x4\xB\x1D\x1D/\x32\x35\x35\x38\x38;;\x3\x2\x16\x17"+
		"\x3\x2%&\x2\x159\x2H\x3\x2\x2\x2\x4O\x3\x2\x2\x2\x6Q\x3\x2\x2\x2\bW\x3"+
		"\x2\x2\x2\n\\\x3\x2\x2\x2\f\x68\x3\x2\x2\x2\x630\x3\x2\x2\x2\x10\x91\x3"+
		"\x2\x2\x2\x12\x94\x3\x2\x2\x2\x14\x9C\x3\x2\x2\x2\x16\xA1\x3\x2\x2\x2"+
		"\x18\xA5\x3\x2\x2\x2\x1A\xAD\x3\x2\x2\x2\x1C\xB4\x3\x2\x2\x2\x1E\xB6\x3"+
		"\x2\x2\x2 \xB8\x3\x2\x2\x2\"\xBA\x3\x2\x2\x2$\xBC\x3\x2\x2\x2&\xE9\x3"+
		"\x2\x2\x2(\xEB\x3\x2\x2\x2*\xED\x3\x2\x2\x2,\xF0\x3\x2\x2\x2.\xF4\x3\x2"+
		"\x2\x2\x30\xF6\x3\x2\x2\x2\x32\xF8\x3\x2\x2\x2\x34\x113\x3\x2\x2\x2\x36"+
		"\x115\x3\x2\x2\x2\x38\x11F\x3\x2\x2\x2:\x12D\x3\x2\x2\x2<\x12F\x3\x2\x2"+
		"\x2>\x131\x3\x2\x2\x2@\x13E\x3\x2\x2\x2\x42\x148\x3\x2\x2\x2\x44G\x5\x4"+
		"\x3\x2\x45G\x5\b\x5\x2\x46\x44\x3\x2\x2\x2\x46\x45\x3\x2\x2\x2GJ\x3\x2"+
		"\x2\x2H\x46\x3\x2\x2\x2HI\x3\x2\x2\x2IK\x3\x2\x2\x2JH\x3\x2\x2\x2KL\a"+
		"\x2\x2\x3L\x3\x3\x2\x2\x2MP\x5\x6\x4\x2NP\x5\b\x5\x2OM\x3\x2\x2\x2ON\x3"+
		"\x2\x2\x2P\x5\x3\x2\x2\x2QS\x5\f\a\x2RT\x5\x38\x1D\x2SR\x3\x2\x2\x2ST"+
		"\x3\x2\x2\x2TV\x3\x2\x2\x2UW\a\x3\x2\x2VU\x3\x2\x2\x2VW\x3\x2\x2\x2W\a"+
		"\x3\x2\x2\x2XY\a\x18\x2\x2YZ\x5\n\x6\x2Z\\\x3\x2\x2\x2[X\x3\x2\x2\x2["+
		"\\\x3\x2\x2\x2\\]\x3\x2\x2\x2]^\a\x3\x2\x2^_\x5\"\x12\x2_`\a\x15\x2\x2"+
		"`\x62\x3\x2\x2\x2\x61^\x3\x2\x2\x2\x61\x62\x3\x2\x2\x2\x62\x63\x3\x2\x2"+
		"\x2\x63\x64\a\x15\x2\x2\x64n\x5\x6\x4\x2lm\a\x16\x2\x2mo\x5\x16\f\x2np"+
		"\x3\x2\x2\x2no\x3\x2\x2\x2ox\x3\x2\x2\x2pq\x5\x10\t\x2q\x7F\x3\x2\x2\x2"+
		"rs\a&\x2\x2sw\x5\x18\r\x2tu\a\a\x2\x2uv\x5\x18\r\x2vx\x3\x2\x2\x2wt\x3"+
		"\x2\x2\x2wx\x3\x2\x2\x2xy\x3\x2\x2\x2y{\x3\x2\x2\x2zr\x3\x2\x2\x2z{\x3"+
		"\x2\x2\x2{}\x3\x2\x2\x2|~\a\x1F\x2\x2}|\x3\x2\x2\x2}~\x3\x2\x2\x2~\x7F"+
		"\x3\x2\x2\x2\x7F\x80\x5$\x13\x2\x80\x81\a\x1C\x2\x2\x81\x82\a\x19\x2\x2"+
		"\x82\x8B\x5$\x13\x2\x83\x84\a\a\x2\x2\x84\x85\x5$\x13\x2\x85\x87\x3\x2"+
		"\x2\x2\x86\x83\x3\x2\x2\x2\x87\x8A\x3\x2\x2\x2\x88\x86\x3\x2\x2\x2\x88"+
		"\x89\x3\x2\x2\x2\x89\x8C\x3\x2\x2\x2\x8A\x88\x3\x2\x2\x2\x8B\x88\x3\x2"+
		"\x2\x2\x8B\x8C\x3\x2\x2\x2\x8C\x8F\x3\x2\x2\x2\x8D\x8E\a\x1D\x2\x2\x8E"+
		"\x90\x5$\x13\x2\x8F\x8D\x3\x2\x2\x2\x8F\x90\x3\x2\x2\x2\x90\t\x3\x2\x2"+
		"\x2\x91\x92\a)\x2\x2\x92\x93\a\x38\x2\x2\x93\v\x3\x2\x2\x2\x94\x99\x5"+
		"\x12\n\x2\x95\x96\a\a\x2\x2\x96\x98\x5\x12\n\x2\x97\x95\x3\x2\x2\x2\x98"+
		"\x9B\x3\x2\x2\x2\x99\x97\x3\x2\x2\x2\x99\x9A\x3\x2\x2\x2\x9A\r\x3\x2\x2"+
		"\x2\x9B\x99\x3\x2\x2\x2\x9C\x9E\x5$\x13\x2\x9D\x9F\x5\x14\v\x2\x9E\x9D"+
		"\x3\x2\x2\x2\x9E\x9F\x3\x2\x2\x2\x9F\xF\x3\x2\x2\x2\xA0\xA2\a\x15\x2"+
		"\x2\xA1\xA0\x3\x2\x2\x2\xA1\xA2\x3\x2\x2\x2\xA2\xA3\x3\x2\x2\x2\xA3\xA4"+
		"\x5\x1E\x10\x2\xA4\x11\x3\x2\x2\x2\xA5\xAA\x5\x1E\x10\x2\xA6\xA7\a\a\x2"+
		"\x2\xA7\xA9\x5\x1E\x10\x2\xA8\xA6\x3\x2\x2\x2\xA9\xAC\x3\x2\x2\x2\xAA"+
		"\xA8\x3\x2\x2\x2\xAA\xAB\x3\x2\x2\x2\xAB\x13\x3\x2\x2\x2\xAC\xAA\x3\x2"+
		"\x2\x2\xAD\xAE\x5\x1A\xE\x2\xAE\xAF\a\a\x2\x2\xAF\xB0\x5\x1A\xE\x2\xB0"+
		"\xB1\x5\x1C\xF\x2\xB1\x15\x3\x2\x2\x2\xB2\xB5\x5 \x11\x2\xB3\xB5\x5(\x15"+
		"\x2\xB4\xB2\x3\x2\x2\x2\xB4\xB3\x3\x2\x2\x2\xB5\x17\x3\x2\x2\x2\xB6\xB7"+
		"\t\x2\x2\x2\xB7\x19\x3\x2\x2\x2\xB8\xB9\a;\x2\x2\xB9\x1B\x3\x2\x2\x2\xBA"+
		"\xBB\t\x3\x2\x2\xBB\x1D\x3\x2\x2\x2\xBC\xBD\t\x4\x2\x2\xBD\x1F\x3\x2\x2"+
		"\x2\xBE\xC8\x5&\x14\x2\xBF\xC8\x5\x32\x1A\x2\xC0\xC1\a\x32\x2\x2\xC1\xC8"+
		"\x5$\x13\x4\xC2\xC3\a\x4\x2\x2\xC3\xC4\x5$\x13\x2\xC4\xC5\a\x5\x2\x2\xC5"+
		"\xC8\x3\x2\x2\x2\xC6\xC8\x5*\x16\x2\xC7\xBE\x3\x2\x2\x2\xC7\xBF\x3\x2"+
		"\x2\x2\xC7\xC0\x3\x2\x2\x2\xC7\xC2\x3\x2\x2\x2\xC7\xC6\x3\x2\x2\x2\xC8"+
		"\xDD\x3\x2\x2\x2\xC9\xCA\f\n\x2\x2\xCA\xCB\a\b\x2\x2\xCB\xDC\x5$\x13\v"+
		"\xCC\xCD\f\t\x2\x2\xCD\xCE\t\x5\x2\x2\xCE\xDC\x5$\x13\n\xCF\xD0\f\b\x2"+
		"\x2\xD0\xD1\t\x6\x2\x2\xD1\xDC\x5$\x13\t\xD2\xD3\f\a\x2\x2\xD3\xD4\t\a"+
		"\x2\x2\xD4\xDC\x5$\x13\b\xD5\xD6\f\x6\x2\x2\xD6\xD7\a \x2\x2\xD7\xDC"+
		"\x5$\x13\a\xD8\xD9\f\x5\x2\x2\xD9\xDA\a!\x2\x2\xDA\xDC\x5$\x13\x6\xDB"+
		"\xC9\x3\x2\x2\x2\xDB\xCC\x3\x2\x2\x2\xDB\xCF\x3\x2\x2\x2\xDB\xD2\x3\x2"+
		"\x2\x2\xDB\xD5\x3\x2\x2\x2\xDB\xD8\x3\x2\x2\x2\xDC\xDF\x3\x2\x2\x2\xDD"+
		"\xDB\x3\x2\x2\x2\xDD\xDE\x3\x2\x2\x2\xDE%\x3\x2\x2\x2\xDF\xDD\x3\x2\x2"+
		"\x2\xE0\xEA\x5(\x15\x2\xE1\xEA\x5*\x16\x2\xE2\xEA\x5,\x17\x2\xE3\xEA\x5"+
		".\x18\x2\xE4\xEA\x5\x30\x19\x2\xE5\xE6\a\x4\x2\x2\xE6\xE7\x5&\x14\x2\xE7"+
		"\xE8\a\x5\x2\x2\xE8\xEA\x3\x2\x2\x2\xE9\xE0\x3\x2\x2\x2\xE9\xE1\x3\x2"+
		"\x2\x2\xE9\xE2\x3\x2\x2\x2\xE9\xE3\x3\x2\x2\x2\xE9\xE4\x3\x2\x2\x2\xE9"+
		"\xE5\x3\x2\x2\x2\xEA\'\x3\x2\x2\x2\xEB\xEC\t\b\x2\x2\xEC)\x3\x2\x2\x2"+
		"\xED\xEE\a<\x2\x2\xEE+\x3\x2\x2\x2\xEF\xF1\x5.\x18\x2\xF0\xEF\x3\x2\x2"+
		"\x2\xF0\xF1\x3\x2\x2\x2\xF1\xF2\x3\x2\x2\x2\xF2\xF3\a\x37\x2\x2\xF3-\x3"+
		"\x2\x2\x2\xF4\xF5\t\t\x2\x2\xF5/\x3\x2\x2\x2\xF6\xF7\t\n\x2\x2\xF7\x31"+
		"\x3\x2\x2\x2\xF8\xF9\x5\x34\x1B\x2\xF9\x102\a\x4\x2\x2\xFA\xFF\x5$\x13"+
		"\x2\xFB\xFC\a\a\x2\x2\xFC\xFE\x5$\x13\x2\xFD\xFB\x3\x2\x2\x2\xFE\x101"+
		"\x3\x2\x2\x2\xFF\xFD\x3\x2\x2\x2\xFF\x100\x3\x2\x2\x2\x100\x103\x3\x2"+
		"\x2\x2\x101\xFF\x3\x2\x2\x2\x102\xFA\x3\x2\x2\x2\x102\x103\x3\x2\x2\x2"+
		"\x103\x104\x3\x2\x2\x2\x104\x10E\a\x5\x2\x2\x105\x106\a(\x2\x2\x106\x108"+
		"\a\x4\x2\x2\x107\x109\x5\x36\x1C\x2\x108\x107\x3\x2\x2\x2\x108\x109\x3"+
		"\x2\x2\x2\x109\x10B\x3\x2\x2\x2\x10A\x10C\x5\x38\x1D\x2\x10B\x10A\x3\x2"+
		"\x2\x2\x10B\x10C\x3\x2\x2\x2\x10C\x10E\x3\x2\x2\x2\x10D\x10F\x5>ص\x10E"+
		"\x10D\x3\x2\x2\x2\x10E\x10F\x3\x2\x2\x2\x10F\x110\x3\x2\x2\x2\x110\x112"+
		"\a\x5\x2\x2\x111\x105\x3\x2\x2\x2\x111\x112\x3\x2\x2\x2\x112\x33\x3\x2"+
		"\x2\x2\x113\x114\a;\x2\x2\x114\x35\x3\x2\x2\x2\x115\x116\a*\x2\x2\x116"+
		"\x117\a\x19\x2\x2\x117\x11C\x5$\x13\x2\x118\x119\a\a\x2\x2\x119\x11B"+
		"\x5$\x13\x2\x11A\x118\x3\x2\x2\x2\x11B\x11E\x3\x2\x2\x2\x11C\x11A\x3\x2"+
		"\x2\x2\x11C\x11D\x3\x2\x2\x2\x11D\x37\x3\x2\x2\x2\x11E\x11C\x3\x2\x2\x2"+
		"\x11F\x120\a\"\x2\x2\x120\x121\a\x19\x2\x2\x121\x126\x5:\x1E\x2\x122\x123"+
		"\a\a\x2\x2\x123\x125\x5:\x1E\x2\x124\x122\x3\x2\x2\x2\x125\x128\x3\x2"+
		"\x2\x2\x126\x124\x3\x2\x2\x2\x126\x127\x3\x2\x2\x2\x127\x39\x3\x2\x2\x2"+
		"\x128\x126\x3\x2\x2\x2\x129\x12B\x5$\x13\x2\x12A\x12C\x5<\x1F\x2\x12B"+
		"\x12A\x3\x2\x2\x2\x12B\x12C\x3\x2\x2\x2\x12C;\x3\x2\x2\x2\x12D\x12E\t"+
		"\x2\x2\x2\x12E=\x3\x2\x2\x2\x12F\x130\t\xB\x2\x2\x130?\x3\x2\x2\x2\x131"+
		"\x136\t\f\x2\x2\x132\x137\x5\x44#\x2\x133\x134\a\x33\x2\x2\x134\x135\x5"+
		"\x44#\x2\x135\x136\a\x14\x2\x2\x136\x137\x5\x46$\x2\x137\x139\x3\x2\x2"+
		"\x2\x138\x132\x3\x2\x2\x2\x138\x133\x3\x2\x2\x2\x139\x41\x3\x2\x2\x2\x13A"+
		"\x13B\x5,\x18\x2\x13B\x13C\a+\x2\x2\x13C\x13F\x3\x2\x2\x2\x13D\x13E\a"+
		",\x2\x2\x13E\x13F\a+\x2\x2\x13F\x140\x3\x2\x2\x2\x140\x141\a-\x2\x2\x141"+
		"\x142\a$\x2\x2\x142\x149\x3\x2\x2\x2\x143\x144\a-\x2\x2\x144\x149\a+\x2"+
		"\x2\x145\x146\a-\x2\x2\x146\x149\a.\x2\x2\x147\x149\a,\x2\x2\x148\x13A"+
		"\x3\x2\x2\x2\x148\x13D\x3\x2\x2\x2\x148\x143\x3\x2\x2\x2\x148\x145\x3"+
		"\x2\x2\x2\x148\x147\x3\x2\x2\x2\x149\x43\x3\x2\x2\x2\x14A\x14B\a-\x2\x2"+
		"\x14B\x14C\a$\x2\x2\x14C\x149\x3\x2\x2\x2\x14D\x14E\a,\x2\x2\x14E\x149"+
		"\a-\x2\x2\x14F\x150\a\x30\x2\x2\x150\x151\x5@!\x2\x151\x152\a\x14\x2\x2"+
		"\x152\x153\x5\x42\"\x2\x153\x149\x3\x2\x2\x2\x154\x155\x5,\x18\x2\x155"+
		"\x156\a.\x2\x2\x156\x149\x3\x2\x2\x2\x157\x158\x5,\x18\x2\x158\x159\a"+
		"/\x2\x2\x159\x149\x3\x2\x2\x2\x15A\x15B\a\x12\x2\x2\x15B\x15C\a.\x2\x2"+
		"\x15C\x149\x3\x2\x2\x2\x15D\x15E\a\x11\x2\x2\x15E\x15F\a.\x2\x2\x15F\x149"+
		"\x3\x2\x2\x2\x160\x149\a.\x2\x2\x161\x162\a\x10\x2\x2\x162\x149\a\x35"+
		"\x2\x2\x163\x164\a\xF\x2\x2\x164\x165\a\x35\x2\x2\x165\x149\x3\x2\x2\x2"+
		"\x166\x167\a&\x2\x2\x167\x149\a\v\x2\x2\x168\x169\a#\x2\x2\x169\x149\a"+
		"\v\x2\x2\x16A\x16B\a%\x2\x2\x16B\x16C\a\f\x2\x2\x16C\x149\a+\x2\x2\x16D"+
		"\x16E\a%\x2\x2\x16E\x149\a,\x2\x2\x16F\x170\a$\x2\x2\x170\x171\a+\x2\x2"+
		"\x171\x172\a\x14\x2\x2\x172\x173\a/\x2\x2\x173\x149\x3\x2\x2\x2\x174\x175"+
		"\a$\x2\x2\x175\x176\a,\x2\x2\x176\x149\a/\x2\x2\x177\x178\a$\x2\x2\x178"+
		"\x179\a&\x2\x2\x179\x149\x5@!\x2\x17A\x17B\a$\x2\x2\x17B\x17C\a+\x2\x2"+
		"\x17C\x17D\a&\x2\x2\x17D\x149\x5@!\x2\x17E\x17F\a$\x2\x2\x17F\x180\a+"+
		"\x2\x2\x180\x181\a&\x2\x2\x181\x182\a,\x2\x2\x182\x149\a/\x2\x2\x183\x184"+
		"\a$\x2\x2\x184\x185\a,\x2\x2\x185\x186\a&\x2\x2\x186\x149\x5@!\x2\x187"+
		"\x188\a$\x2\x2\x188\x189\a,\x2\x2\x189\x18A\a&\x2\x2\x18A\x149\a,\x2\x2"+
		"\x18B\x18C\a$\x2\x2\x18C\x18D\a+\x2\x2\x18D\x18E\a*\x2\x2\x18E\x18F\a"+
		"\x16\x2\x2\x18F\x190\a+\x2\x2\x190\x149\a\x16\x2\x2\x191\x192\a$\x2\x2"+
		"\x192\x193\a,\x2\x2\x193\x194\a*\x2\x2\x194\x195\a\x16\x2\x2\x195\x149"+
		"\a+\x2\x2\x196\x197\a$\x2\x2\x197\x198\a,\x2\x2\x198\x199\a*\x2\x2\x199"+
		"\x19A\a\x16\x2\x2\x19A\x149\a,\x2\x2\x19B\x149\x5@!\x2\x19C\x149\x5\x42"+
		"\"\x2\a\anE\x3\x2J\x4FSVn[\x61xz}\x88\x8B\x8F\x99\x9E\xA1\xAA\xB4\xC7\xDB"+
		"\xDD\xE9\xF0\xFF\x102\x108\x10B\x10E\x111\x11C\x126\x12B\x138\x148";
	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN.ToCharArray());
}
} // namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL.grammar
