namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX.grammar
{
    using Antlr4.Runtime.Misc;
    using Antlr4.Runtime.Tree;

    /// <summary>
    /// This class provides an empty implementation of <see cref="IDAXVisitor{Result}"/>,
	/// which can be extended to create a visitor which only needs to handle a subset
	/// of the available methods.
    /// </summary>
	/// <typeparam name="Result">
	/// The return type of the visit operation. Use <see cref="VoidResult"/> for
	/// operations with no return type.
	/// </typeparam>
    [System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
    [System.CLSCompliant(false)]
    public class DAXBaseVisitor<Result> : AbstractParseTreeVisitor<Result>, IDAXVisitor<Result>
    {
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.daxquery"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitDaxquery([NotNull] DAXParser.DaxqueryContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.evaluate_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.define_statements"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitDefine_statements([NotNull] DAXParser.Define_statementsContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.define_statement"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitDefine_statement([NotNull] DAXParser.Define_statementContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.var_define_statement"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitVar_define_statement([NotNull] DAXParser.Var_define_statementContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.orderByOptional"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.orderbyExpression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.ascdescOption"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitAscdescOption([NotNull] DAXParser.AscdescOptionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.startAtOptional"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitExpression([NotNull] DAXParser.ExpressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.return_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitReturn_expression([NotNull] DAXParser.Return_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.conditional_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitConditional_expression([NotNull] DAXParser.Conditional_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.comparison_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitComparison_expression([NotNull] DAXParser.Comparison_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.comparison_boolean_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.comparison_boolean_expression_element"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitComparison_boolean_expression_element([NotNull] DAXParser.Comparison_boolean_expression_elementContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.boolean_value"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitBoolean_value([NotNull] DAXParser.Boolean_valueContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.operation_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOperation_expression([NotNull] DAXParser.Operation_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.function"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitFunction([NotNull] DAXParser.FunctionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.operand"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOperand([NotNull] DAXParser.OperandContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.window_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitWindow_expression([NotNull] DAXParser.Window_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_partitionby_clause"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_orderby_clause"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_orderby_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOver_orderby_expression([NotNull] DAXParser.Over_orderby_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_frame_clause"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_frame_type"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOver_frame_type([NotNull] DAXParser.Over_frame_typeContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.over_frame_expression"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitOver_frame_expression([NotNull] DAXParser.Over_frame_expressionContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.table"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitTable([NotNull] DAXParser.TableContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.attribute"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitAttribute([NotNull] DAXParser.AttributeContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.signed_number"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitSigned_number([NotNull] DAXParser.Signed_numberContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.enum_value"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitEnum_value([NotNull] DAXParser.Enum_valueContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.const_value"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitConst_value([NotNull] DAXParser.Const_valueContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.variable_name"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitVariable_name([NotNull] DAXParser.Variable_nameContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.function_name"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitFunction_name([NotNull] DAXParser.Function_nameContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.attribute_full_name"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.table_name"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitTable_name([NotNull] DAXParser.Table_nameContext context) { return VisitChildren(context); }
        /// <summary>
		/// Visit a parse tree produced by <see cref="DAXParser.column_name"/>.
		/// <para>
		/// The default implementation returns the result of calling
		/// <see cref="AbstractParseTreeVisitor{Result}.VisitChildren(IRuleNode)"/> on <paramref name="context"/>.</para>
		/// </summary>
		/// <param name="context">The parse tree.</param>
		/// <return>The visitor result.</return>
		public virtual Result VisitColumn_name([NotNull] DAXParser.Column_nameContext context) { return VisitChildren(context); }
    }
}
