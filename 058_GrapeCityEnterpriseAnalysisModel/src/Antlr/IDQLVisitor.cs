namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr
{
    using System;
    using Antlr4.Runtime;
    using Antlr4.Runtime.Atn;
    using Antlr4.Runtime.Misc;
    using DFA = Antlr4.Runtime.Dfa.DFA;

    /// <summary>
    /// This interface defines a complete generic visitor for a parse tree produced
    /// by <see cref="DQLParser"/>.
    /// </summary>
    /// <typeparam name="Result">The return type of the visit operation.</typeparam>
    [System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.1")]
    [System.CLSCompliant(false)]
    public interface IDQLVisitor<Result> : Antlr4.Runtime.Tree.IParseTreeVisitor<Result>
    {
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.dql"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitDql([NotNull] DQLParser.DqlContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitStatement([NotNull] DQLParser.StatementContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.select_statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitSelect_statement([NotNull] DQLParser.Select_statementContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.dataset_define_statement"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitDataset_define_statement([NotNull] DQLParser.Dataset_define_statementContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.common_table_expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitCommon_table_expression([NotNull] DQLParser.Common_table_expressionContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.query_specification"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitQuery_specification([NotNull] DQLParser.Query_specificationContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.limit_clause"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitLimit_clause([NotNull] DQLParser.Limit_clauseContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.select_list"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitSelect_list([NotNull] DQLParser.Select_listContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.select_list_elem"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitSelect_list_elem([NotNull] DQLParser.Select_list_elemContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.as_column_alias"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitAs_column_alias([NotNull] DQLParser.As_column_aliasContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.column_name_list"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitColumn_name_list([NotNull] DQLParser.Column_name_listContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.join_expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitJoin_expression([NotNull] DQLParser.Join_expressionContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.join_entity_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitJoin_entity_name([NotNull] DQLParser.Join_entity_nameContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.join_type"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitJoin_type([NotNull] DQLParser.Join_typeContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.column_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitColumn_name([NotNull] DQLParser.Column_nameContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.table_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitTable_name([NotNull] DQLParser.Table_nameContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.dataset_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitDataset_name([NotNull] DQLParser.Dataset_nameContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.expression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitExpression([NotNull] DQLParser.ExpressionContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.operand"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitOperand([NotNull] DQLParser.OperandContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.attribute"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitAttribute([NotNull] DQLParser.AttributeContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.parameter"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitParameter([NotNull] DQLParser.ParameterContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.signed_number"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitSigned_number([NotNull] DQLParser.Signed_numberContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.enum_value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitEnum_value([NotNull] DQLParser.Enum_valueContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.const_value"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitConst_value([NotNull] DQLParser.Const_valueContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.function"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitFunction([NotNull] DQLParser.FunctionContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.function_name"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitFunction_name([NotNull] DQLParser.Function_nameContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.partitionbyOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitPartitionbyOptional([NotNull] DQLParser.PartitionbyOptionalContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.orderByOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitOrderByOptional([NotNull] DQLParser.OrderByOptionalContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.orderbyExpression"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitOrderbyExpression([NotNull] DQLParser.OrderbyExpressionContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.ascdescOption"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitAscdescOption([NotNull] DQLParser.AscdescOptionContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.frameclauseOptional"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitFrameclauseOptional([NotNull] DQLParser.FrameclauseOptionalContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.frame_start"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitFrame_start([NotNull] DQLParser.Frame_startContext context);
        /// <summary>
        /// Visit a parse tree produced by <see cref="DQLParser.frame_end"/>.
        /// </summary>
        /// <param name="context">The parse tree.</param>
        /// <return>The visitor result.</return>
        Result VisitFrame_end([NotNull] DQLParser.Frame_endContext context);
    }
}
