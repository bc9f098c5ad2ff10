namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
{
    using System;
    using Antlr4.Runtime;
    using Antlr4.Runtime.Atn;
    using Antlr4.Runtime.Misc;
    using DFA = Antlr4.Runtime.Dfa.DFA;

    /// <summary>
    /// This interface defines a complete listener for a parse tree produced by
    /// <see cref="DQLParser"/>.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.1")]
    [System.CLSCompliant(false)]
    public interface IDQLListener : Antlr4.Runtime.Tree.IParseTreeListener
    {
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.dql"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterDql([NotNull] DQLParser.DqlContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.dql"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitDql([NotNull] DQLParser.DqlContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterStatement([NotNull] DQLParser.StatementContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitStatement([NotNull] DQLParser.StatementContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.select_statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterSelect_statement([NotNull] DQLParser.Select_statementContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.select_statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitSelect_statement([NotNull] DQLParser.Select_statementContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.dataset_define_statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterDataset_define_statement([NotNull] DQLParser.Dataset_define_statementContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.dataset_define_statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitDataset_define_statement([NotNull] DQLParser.Dataset_define_statementContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.common_table_expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterCommon_table_expression([NotNull] DQLParser.Common_table_expressionContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.common_table_expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitCommon_table_expression([NotNull] DQLParser.Common_table_expressionContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.query_specification"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterQuery_specification([NotNull] DQLParser.Query_specificationContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.query_specification"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitQuery_specification([NotNull] DQLParser.Query_specificationContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.limit_clause"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterLimit_clause([NotNull] DQLParser.Limit_clauseContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.limit_clause"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitLimit_clause([NotNull] DQLParser.Limit_clauseContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.select_list"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterSelect_list([NotNull] DQLParser.Select_listContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.select_list"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitSelect_list([NotNull] DQLParser.Select_listContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.select_list_elem"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterSelect_list_elem([NotNull] DQLParser.Select_list_elemContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.select_list_elem"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitSelect_list_elem([NotNull] DQLParser.Select_list_elemContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.as_column_alias"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterAs_column_alias([NotNull] DQLParser.As_column_aliasContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.as_column_alias"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitAs_column_alias([NotNull] DQLParser.As_column_aliasContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.column_name_list"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterColumn_name_list([NotNull] DQLParser.Column_name_listContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.column_name_list"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitColumn_name_list([NotNull] DQLParser.Column_name_listContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.join_expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterJoin_expression([NotNull] DQLParser.Join_expressionContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.join_expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitJoin_expression([NotNull] DQLParser.Join_expressionContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.join_entity_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterJoin_entity_name([NotNull] DQLParser.Join_entity_nameContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.join_entity_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitJoin_entity_name([NotNull] DQLParser.Join_entity_nameContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.join_type"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterJoin_type([NotNull] DQLParser.Join_typeContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.join_type"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitJoin_type([NotNull] DQLParser.Join_typeContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.column_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterColumn_name([NotNull] DQLParser.Column_nameContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.column_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitColumn_name([NotNull] DQLParser.Column_nameContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.table_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterTable_name([NotNull] DQLParser.Table_nameContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.table_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitTable_name([NotNull] DQLParser.Table_nameContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.dataset_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterDataset_name([NotNull] DQLParser.Dataset_nameContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.dataset_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitDataset_name([NotNull] DQLParser.Dataset_nameContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterExpression([NotNull] DQLParser.ExpressionContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitExpression([NotNull] DQLParser.ExpressionContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.operand"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterOperand([NotNull] DQLParser.OperandContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.operand"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitOperand([NotNull] DQLParser.OperandContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.attribute"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterAttribute([NotNull] DQLParser.AttributeContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.attribute"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitAttribute([NotNull] DQLParser.AttributeContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.parameter"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterParameter([NotNull] DQLParser.ParameterContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.parameter"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitParameter([NotNull] DQLParser.ParameterContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.signed_number"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterSigned_number([NotNull] DQLParser.Signed_numberContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.signed_number"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitSigned_number([NotNull] DQLParser.Signed_numberContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.enum_value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterEnum_value([NotNull] DQLParser.Enum_valueContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.enum_value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitEnum_value([NotNull] DQLParser.Enum_valueContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.const_value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterConst_value([NotNull] DQLParser.Const_valueContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.const_value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitConst_value([NotNull] DQLParser.Const_valueContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.function"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterFunction([NotNull] DQLParser.FunctionContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.function"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitFunction([NotNull] DQLParser.FunctionContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.function_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterFunction_name([NotNull] DQLParser.Function_nameContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.function_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitFunction_name([NotNull] DQLParser.Function_nameContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.partitionbyOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterPartitionbyOptional([NotNull] DQLParser.PartitionbyOptionalContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.partitionbyOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitPartitionbyOptional([NotNull] DQLParser.PartitionbyOptionalContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.orderByOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterOrderByOptional([NotNull] DQLParser.OrderByOptionalContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.orderByOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitOrderByOptional([NotNull] DQLParser.OrderByOptionalContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.orderbyExpression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterOrderbyExpression([NotNull] DQLParser.OrderbyExpressionContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.orderbyExpression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitOrderbyExpression([NotNull] DQLParser.OrderbyExpressionContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.ascdescOption"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterAscdescOption([NotNull] DQLParser.AscdescOptionContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.ascdescOption"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitAscdescOption([NotNull] DQLParser.AscdescOptionContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.frameclauseOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterFrameclauseOptional([NotNull] DQLParser.FrameclauseOptionalContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.frameclauseOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitFrameclauseOptional([NotNull] DQLParser.FrameclauseOptionalContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.frame_start"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterFrame_start([NotNull] DQLParser.Frame_startContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.frame_start"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitFrame_start([NotNull] DQLParser.Frame_startContext context);
        /// <summary>
        /// Enter a parse tree produced by <see cref="DQLParser.frame_end"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void EnterFrame_end([NotNull] DQLParser.Frame_endContext context);
        /// <summary>
        /// Exit a parse tree produced by <see cref="DQLParser.frame_end"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        void ExitFrame_end([NotNull] DQLParser.Frame_endContext context);
    }
}
