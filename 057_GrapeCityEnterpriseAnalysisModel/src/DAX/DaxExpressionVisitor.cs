/*
 * Converts an ANTLR parse tree for DAX expressions into a tree of DaxExpressionItem nodes, each
 * tagged with a DaxExpressionType such as Constant, Attribute, TableName, VariableName,
 * UnaryOperator, BinaryOperator or Function. Each Visit method chooses a branch by which child
 * rule is present or by its child count, then recurses into the children; a parenthesised form
 * returns its inner node with no wrapper. Return expressions are handed to a DaxStatementVisitor,
 * which this visitor either creates for itself or shares with a caller. When the visitor is not
 * unlimited, function names found in BlackOrWhiteListNames.FunctionBlackList are rejected. A table
 * or column reference that matches a VAR custom attribute is replaced by the parsed definition of
 * that attribute, and names have reserved characters replaced with an underscore.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Antlr4.Runtime.Misc;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
  /// <summary>
  /// Each visit returns a new DaxExpressionItem built from the matched rule, or throws
  /// InvalidOperationException (or ArgumentNullException for the ORDER BY and START AT keyword
  /// checks) when the node does not have the expected shape.
  /// </summary>
  public class DaxExpressionVisitor : DAXBaseVisitor<DaxExpressionItem>
  {
    /// <summary>
    /// Character that TrimReservedKeywordsForWaxEngine writes in place of any reserved character
    /// found in a name.
    /// </summary>
    static readonly char _repalcedChar = '_';
    /// <summary>
    /// Reserved characters inside a name body: dot, both square brackets and the single quote; for
    /// example the body My.Table becomes My_Table.
    /// </summary>
    static readonly char[] _reservedKeywords = new[] { '.', '[', ']', '\'', };
    /// <summary>
    /// Used only by VisitExpression for return expressions; the first constructor gives it a new
    /// DaxStatementVisitor that points back at this instance.
    /// </summary>
    private DaxStatementVisitor _daxStatementVisitor;
    /// <summary>
    /// When false, VisitFunction and VisitWindow_expression check names against the blacklist; the
    /// value is also passed on when custom variable definitions are parsed.
    /// </summary>
    private readonly bool _unlimited;

    /// <summary>
    /// Optional custom attributes; null or empty turns off variable substitution in
    /// GetInnerVariableDaxExpressionItem.
    /// </summary>
    private readonly List<CustomAttribute> _customAttributes;

    /// <summary>
    /// Standalone use: builds its own statement visitor so that return expressions can call back
    /// into this expression visitor.
    /// </summary>
    public DaxExpressionVisitor(bool unlimited = true, List<CustomAttribute> customAttributes = null)
    {
      _unlimited = unlimited;
      _daxStatementVisitor = new DaxStatementVisitor(this);
      _customAttributes = customAttributes;
    }
    /// <summary>
    /// Used when a statement visitor already exists, so both visitors share one instance instead of
    /// creating a second.
    /// </summary>
    public DaxExpressionVisitor(DaxStatementVisitor daxStatement, bool unlimited = true, List<CustomAttribute> customAttributes = null)
    {
      _unlimited = unlimited;
      _daxStatementVisitor = daxStatement;
      _customAttributes = customAttributes  ;
    }
    /// <summary>
    /// A constant must have exactly one child; NULL maps to DBNull.Value with type Null, TRUE and
    /// FALSE map to bools, and numbers go through VisitSigned_number.
    /// </summary>
    public override DaxExpressionItem VisitConst_value([NotNull] DAXParser.Const_valueContext context)
    {
      if (context.ChildCount != 1)
        throw new InvalidOperationException($"{context.GetText()} is not a valid const value!");
      if (context.K_NULL() != null)
        return new DaxExpressionItem(System.DBNull.Value, DaxExpressionType.Null);

      if (context.K_TRUE() != null)
        return new DaxExpressionItem(true, DaxExpressionType.Constant);

      if (context.K_FALSE() != null)
        return new DaxExpressionItem(false, DaxExpressionType.Constant);

      if (context.STRING_LITERAL() != null)
      {
        // The literal text keeps its surrounding double quotes, so a literal "abc" is stored with
        // the quotes as part of the value.
        var newText = context.STRING_LITERAL().GetText();
        if (newText.First() != '"')
          throw new InvalidCastException($"{newText} is not a string");
        return new DaxExpressionItem(newText, DaxExpressionType.Constant);
      }

      if (context.signed_number() != null)
        return VisitSigned_number(context.signed_number());

      throw new InvalidOperationException($"{context.GetText()} is not a valid const value!");
    }

    /// <summary>
    /// The enum keyword text is kept as written and returned as a Constant.
    /// </summary>
    public override DaxExpressionItem VisitEnum_value([NotNull] DAXParser.Enum_valueContext context)
    {
      if (context.ChildCount != 1)
        throw new InvalidOperationException($"{context.GetText()} is not a valid enum value!");
      return new DaxExpressionItem(context.GetText(), DaxExpressionType.Constant);
    }

    /// <summary>
    /// Tries table, attribute, variable, constant and enum in that order; three children with an
    /// inner operand is a bracketed operand, which is returned without a wrapper.
    /// </summary>
    public override DaxExpressionItem VisitOperand([NotNull] DAXParser.OperandContext context)
    {
      if (context.table() != null)
        return this.VisitTable(context.table());
      if (context.attribute() != null)
        return this.VisitAttribute(context.attribute());
      if (context.variable_name() != null)
        return VisitVariable_name(context.variable_name());
      if (context.const_value() != null)
        return this.VisitConst_value(context.const_value());
      if (context.enum_value() != null)
        return this.VisitEnum_value(context.enum_value());
      
      if (context.ChildCount == 3
        && context.operand() != null)
        return this.VisitOperand(context.operand());

      throw new InvalidOperationException("VisitOperand");
    }

    /// <summary>
    /// The table text goes through ConvertStr: a quoted name keeps its quotes with its body
    /// sanitised, as in 'My.Table' to 'My_Table', and an unquoted name is only sanitised.
    /// </summary>
    public override DaxExpressionItem VisitTable([NotNull] DAXParser.TableContext context)
    {
      if (context.ChildCount != 1)
        throw new InvalidOperationException($"Invalid table name{context.GetText()}");
      var name = context.GetText() ?? string.Empty;
      return new DaxExpressionItem(ConvertStr(name, '\'', '\'', (str) => "'" + str + "'"), DaxExpressionType.TableName);
    }

    public override DaxExpressionItem VisitVariable_name([NotNull] DAXParser.Variable_nameContext context)
    {
      if (context.ChildCount != 1)
        throw new InvalidOperationException($"Invalid variable name{context.GetText()}");
      // A bare variable is looked up with an empty table name; Enclose turns that into '' and
      // CombineAttributeName keeps '', so a variable _x is matched as ''[_x] against custom
      // attributes whose TableName is empty.
      var inner = GetInnerVariableDaxExpressionItem(string.Empty, context.GetText());
      if (inner != null)
        return inner;
      if (context.ChildCount == 2)
      {
        var op = context.GetChild(0).GetText();
        if (op != "+" && op != "-" && op != "!")
          throw new InvalidOperationException($"invalid variable name:{context.GetText()}");
        if (context.IDENTIFIER() == null)
          throw new InvalidOperationException($"invalid variable name:{context.GetText()}");
        return new DaxExpressionItem(op.Replace("!", "not"), DaxExpressionType.UnaryOperator, new[] { new DaxExpressionItem(context.IDENTIFIER().GetText(), DaxExpressionType.Attribute) }); 
      }
      if(context.ChildCount > 2)
        throw new InvalidOperationException($"invalid variable name:{context.GetText()}");

      // No matching custom variable, so the name text is returned unchanged as a VariableName
      // item.
      return new DaxExpressionItem(context.GetText(), DaxExpressionType.VariableName);
    }

    /// <summary>
    /// Order matters: operand and function are tried before the three-child forms, and a
    /// three-child node that is not in brackets is a binary operation whose operator is the text of
    /// the middle child.
    /// </summary>
    public override DaxExpressionItem VisitOperation_expression([NotNull] DAXParser.Operation_expressionContext context)
    {
      if (context.operand() != null)
        return this.VisitOperand(context.operand());
      if (context.function() != null)
        return this.VisitFunction(context.function());
      if (context.ChildCount == 3)
      {
        if (context.GetChild(0).GetText() == "(" && context.GetChild(2).GetText() == ")")
          return this.VisitOperation_expression(context.operation_expression(0));
        // The left and right sides are the first and second operation_expression children, so an
        // input such as a + b gives BinaryOperator "+" with two children in source order.
        return new DaxExpressionItem(context.GetChild(1).GetText(), DaxExpressionType.BinaryOperator,
          new[]
          {
            this.VisitOperation_expression(context.GetChild<DAXParser.Operation_expressionContext>(0)),
            this.VisitOperation_expression(context.GetChild<DAXParser.Operation_expressionContext>(1))
          });
      }

      throw new InvalidOperationException("VisitOperation_expression");
    }

    /// <summary>
    /// A comparison is either a function call, a bracketed comparison, or two operation expressions
    /// joined by the middle child's operator text.
    /// </summary>
    public override DaxExpressionItem VisitComparison_expression([NotNull] DAXParser.Comparison_expressionContext context)
    {
      if (context.function() != null)
        return this.VisitFunction(context.function());
      if (context.ChildCount != 3)
        throw new InvalidOperationException("VisitComparison_expression");

      if (context.GetChild(0).GetText() == "(" && context.GetChild(2).GetText() == ")")
        return this.VisitComparison_expression(context.comparison_expression());
      return new DaxExpressionItem (context.GetChild(1).GetText(), DaxExpressionType.BinaryOperator,
        new[]
        {
          this.VisitOperation_expression(context.operation_expression(0)),
          this.VisitOperation_expression(context.operation_expression(1))
        });
    }

    /// <summary>
    /// Both sides of the boolean comparison are built by Get, and the operator is taken from the
    /// middle child.
    /// </summary>
    public override DaxExpressionItem VisitComparison_boolean_expression([NotNull] DAXParser.Comparison_boolean_expressionContext context)
    {
      // Each side may be a TRUE or FALSE literal or a full comparison; anything else throws.
      DaxExpressionItem Get(int i)
      {
        if (context.comparison_boolean_expression_element(i).boolean_value() != null)
        {
          return VisitBoolean_value(context.comparison_boolean_expression_element(i).boolean_value());
        }
        if (context.comparison_boolean_expression_element(i).comparison_expression() != null)
        {
          return VisitComparison_expression(context.comparison_boolean_expression_element(i).comparison_expression());
        }
        throw new InvalidOperationException("VisitBoolean_value");
      }

      return new DaxExpressionItem(
        context.GetChild(1).GetText(), DaxExpressionType.BinaryOperator,
        new[]
        {
          Get(0),
          Get(1)
        });
    }

    public override DaxExpressionItem VisitBoolean_value([NotNull] DAXParser.Boolean_valueContext context)
    {
      if (context.K_TRUE() != null)
        return new DaxExpressionItem(true, DaxExpressionType.Constant);
      if (context.K_FALSE() != null)
        return new DaxExpressionItem(false, DaxExpressionType.Constant);

      throw new InvalidOperationException("VisitBoolean_value");
    }

    /// <summary>
    /// Checks run in order: literals, function, comparison, boolean comparison, then the unary and
    /// binary forms built from child counts.
    /// </summary>
    public override DaxExpressionItem VisitConditional_expression([NotNull] DAXParser.Conditional_expressionContext context)
    {
      if (context.K_TRUE() != null)
        return new DaxExpressionItem(true, DaxExpressionType.Constant);
      if (context.K_FALSE() != null)
        return new DaxExpressionItem(false, DaxExpressionType.Constant);
      if (context.function() != null)
        return this.VisitFunction(context.function());
      if (context.comparison_expression() != null)
        return this.VisitComparison_expression(context.comparison_expression());
      if (context.comparison_boolean_expression() != null)
        return this.VisitComparison_boolean_expression(context.comparison_boolean_expression());
      if (context.ChildCount == 2)
      {
        // A leading ! becomes a "not" UnaryOperator over the inner conditional; any other
        // two-child prefix throws.
        if (context.GetChild(0).GetText() == "!")
          return new DaxExpressionItem("not", DaxExpressionType.UnaryOperator,
            new[]
            {
              this.VisitConditional_expression(context.conditional_expression(0)),
            });
        throw new InvalidOperationException($"Invalid Unary Operator:{context.GetChild(0).GetText()}");
      }
      if (context.ChildCount != 3)
        throw new InvalidOperationException("VisitConditional_expression");

      if (context.GetChild(0).GetText() == "(" && context.GetChild(2).GetText() == ")")
        return this.VisitConditional_expression(context.conditional_expression(0));
      var op = context.GetChild(1).GetText();
      // Only && and || are accepted as binary conditional operators; they are stored as written.
      if (op != "&&" && op != "||")
        throw new InvalidOperationException("Invalid Conditional Operator:" + op);
      return new DaxExpressionItem(op, DaxExpressionType.BinaryOperator,
        new[]
        {
          this.VisitConditional_expression(context.conditional_expression(0)),
          this.VisitConditional_expression(context.conditional_expression(1))
        });
    }

    /// <summary>
    /// A single child is dispatched by rule kind; three children are accepted as a bracketed
    /// expression, which is returned without a wrapper.
    /// </summary>
    public override DaxExpressionItem VisitExpression([NotNull] DAXParser.ExpressionContext context)
    {
      if (context.ChildCount == 1)
      {
        if (context.return_expression() != null)
          return (DaxExpressionItem)_daxStatementVisitor.VisitReturn_expression(context.return_expression());
        if (context.operation_expression() != null)
          return VisitOperation_expression(context.operation_expression());
        if (context.comparison_expression() != null)
          return VisitComparison_expression(context.comparison_expression());
        if (context.conditional_expression() != null)
          return VisitConditional_expression(context.conditional_expression());
      }

      if (context.ChildCount != 3)
        throw new InvalidOperationException("VisitExpression");

      if (context.GetChild(0).GetText() == "(" && context.GetChild(2).GetText() == ")")
        return this.VisitExpression(context.expression());

      return null;
    }

    /// <summary>
    /// Custom variable substitution runs before the unary prefix is checked, so a matching variable
    /// is returned as its parsed definition.
    /// </summary>
    public override DaxExpressionItem VisitAttribute([NotNull] DAXParser.AttributeContext context)
    {
      var fullName = context.attribute_full_name();
      if (fullName.table_name() == null && fullName.column_name() == null)
        throw new InvalidOperationException("invalid attribute:" + context.GetText());
      var tableName = fullName.table_name()?.GetText() ?? string.Empty;
      var columnName = fullName.column_name()?.GetText() ?? string.Empty;
      // Raw texts are passed in; Enclose adds quotes or brackets where missing, so Sales with
      // [Amount] and 'Sales' with [Amount] look up the same reference.
      var inner = GetInnerVariableDaxExpressionItem(tableName, columnName);
      if (inner != null)
        return inner;
      if (context.ChildCount == 2)
      {
        var op = context.GetChild(0).GetText();
        if (op != "+" && op != "-" && op != "!")
          throw new InvalidOperationException($"invalid attribute:{context.GetText()}");
        if (context.attribute_full_name() == null)
          throw new InvalidOperationException($"invalid attribute:{context.GetText()}");
        // The + and - prefixes are kept as written and ! becomes "not"; for example -'T'[C] gives
        // UnaryOperator "-" with one Attribute child.
        return new DaxExpressionItem(op.Replace("!", "not"), DaxExpressionType.UnaryOperator, new[] { VisitAttribute_full_name(context.attribute_full_name()) });
      }
      if (context.ChildCount > 2)
        throw new InvalidOperationException($"invalid attribute:{context.GetText()}");

      return VisitAttribute_full_name(context.attribute_full_name());
    }

    /// <summary>
    /// A function without a function_name is a window function and is handled by
    /// VisitWindow_expression.
    /// </summary>
    public override DaxExpressionItem VisitFunction([NotNull] DAXParser.FunctionContext context)
    {
      if (context.function_name() == null)//Window function
        return VisitWindow_expression(context.window_expression());

      var strFunctionName = context.function_name().GetText();

      // The name is upper-cased before the comparison, so it matches blacklist entries stored in
      // upper case.
      if (!_unlimited && BlackOrWhiteListNames.FunctionBlackList.Any(x => strFunctionName.ToUpper().Equals(x)))
      {
        throw Exceptions.InputOrParseDenied(strFunctionName);
      }

      var simpleDaxFunctionExpressionItem = new List<DaxExpressionItem>();
      var expressionContext = context.expression();
      // Arguments are visited in source order; a call with no arguments gets an empty child list.
      if (expressionContext != null && expressionContext.Length > 0)
      {
        for (int index = 0; index < expressionContext.Length; index++)
        {
          simpleDaxFunctionExpressionItem.Add(VisitExpression(expressionContext[index]));
        }
      }

      return new DaxExpressionItem(strFunctionName, DaxExpressionType.Function, simpleDaxFunctionExpressionItem);
    }

    /// <summary>
    /// Accepts one child, or two where the first is + or -; the text is kept with its sign, so -3.5
    /// stays "-3.5".
    /// </summary>
    public override DaxExpressionItem VisitSigned_number([NotNull] DAXParser.Signed_numberContext context)
    {
      if (context.ChildCount == 2)
      {
        var op = context.GetChild(0).GetText();
        if (op != "+" && op != "-")
        {
          throw new InvalidOperationException($"invalid signed number:{context.GetText()}");
        }

        if (context.NUMERIC_LITERAL() == null)
          throw new InvalidOperationException($"invalid signed number:{context.GetText()}");
      }

      if (context.ChildCount > 2)
        throw new InvalidOperationException($"invalid signed number:{context.GetText()}");

      return new DaxExpressionItem(context.GetText(), DaxExpressionType.Constant);
    }

    /// <summary>
    /// A function name must be a single identifier; its text is returned as a Constant.
    /// </summary>
    public override DaxExpressionItem VisitFunction_name([NotNull] DAXParser.Function_nameContext context)
    {
      if (context.IDENTIFIER() == null || context.ChildCount != 1)
        throw new InvalidOperationException("Invalid function name:" + context.GetText());

      var strGetName = context.GetText();
      if (string.IsNullOrEmpty(strGetName))
        throw new ArgumentNullException(nameof(VisitFunction_name));

      return new DaxExpressionItem(strGetName, DaxExpressionType.Constant);
    }

    public override DaxExpressionItem VisitOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context)
    {
      if (context.K_ORDER() == null || context.K_BY() == null)
         throw new ArgumentNullException($"{nameof(VisitOrderByOptional)} missing keyword: Order By");

      // The keywords are compared in upper case, so order by in any letter case is accepted.
      if (!context.K_ORDER().GetText().ToUpper().Equals("ORDER") || !context.K_BY().GetText().ToUpper().Equals("BY"))
        throw new ArgumentNullException($"{nameof(VisitOrderByOptional)} missing keyword: Order By");

      var exprs = context.orderbyExpression();
      if (exprs == null || exprs.Length < 1)
        throw new InvalidOperationException($"{nameof(VisitOrderByOptional)}: exprs.Length < 1");
      // Gives an "OrderBy" Function item whose children are the sort expressions, each with its
      // IsASC flag set.
      return new DaxExpressionItem("OrderBy", DaxExpressionType.Function, exprs.Select(expr => VisitOrderbyExpression(expr)));
    }

    /// <summary>
    /// IsASC is false only when the option text equals desc ignoring case; a missing option or ASC
    /// gives true.
    /// </summary>
    public override DaxExpressionItem VisitOrderbyExpression([NotNull] DAXParser.OrderbyExpressionContext context)
    {
      if (context.expression() == null)
        throw new ArgumentNullException("order by expression");
      var exprItem = VisitExpression(context.expression());
      if (context.ascdescOption() == null)
      {
        exprItem.IsASC = true;
      }
      else
      {
        var order = context.ascdescOption().GetText();
        exprItem.IsASC = string.Compare(order, "desc", true) != 0;
      }

      return exprItem;
    }

    /// <summary>
    /// START AT needs both keywords and returns the inner expression item with no wrapper.
    /// </summary>
    public override DaxExpressionItem VisitStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context)
    {
      if (context.K_START() == null || context.K_AT() == null)
        throw new ArgumentNullException($"{nameof(VisitStartAtOptional)} missing keyword: Start At");
      return VisitExpression(context.expression());
    }

    /// <summary>
    /// The name is upper-cased; the arguments come first, then PARTITIONBY, ORDERBY and the frame
    /// item are added in that order, each only when its clause is present.
    /// </summary>
    public override DaxExpressionItem VisitWindow_expression([NotNull] DAXParser.Window_expressionContext context)
    {
      string windowFunctionName = context.function_name().GetText().ToUpper();
      if (!_unlimited && !_unlimited && BlackOrWhiteListNames.FunctionBlackList.Any(x => windowFunctionName.ToUpper().Equals(x)))
      {
        throw Exceptions.InputOrParseDenied(windowFunctionName);
      }

      var simpleDaxFunctionExpressionItem = new List<DaxExpressionItem>();
      var expressionContext = context.expression();
      simpleDaxFunctionExpressionItem.AddRange(expressionContext.Select(exp => VisitExpression(exp)));

      var partitionBy = context.over_partitionby_clause();
      if (partitionBy != null)
        simpleDaxFunctionExpressionItem.Add(VisitOver_partitionby_clause(partitionBy));
      var orderBy = context.over_orderby_clause();
      if (orderBy != null)
        simpleDaxFunctionExpressionItem.Add(VisitOver_orderby_clause(orderBy));
      var frame = context.over_frame_clause();
      if (frame != null)
        simpleDaxFunctionExpressionItem.Add(VisitOver_frame_clause(frame));
      
      return new DaxExpressionItem(windowFunctionName, DaxExpressionType.Function, simpleDaxFunctionExpressionItem);
    }

    /// <summary>
    /// The partition expressions become the children of a "PARTITIONBY" Function item.
    /// </summary>
    public override DaxExpressionItem VisitOver_partitionby_clause([NotNull] DAXParser.Over_partitionby_clauseContext context)
    {
      return new DaxExpressionItem("PARTITIONBY", DaxExpressionType.Function, context.expression()?.Select(VisitExpression));
    }

    public override DaxExpressionItem VisitOver_orderby_clause([NotNull] DAXParser.Over_orderby_clauseContext context)
    {
      // Each ORDER BY entry in OVER is visited and marked ascending or descending by IsASC.
      return new DaxExpressionItem("ORDERBY", DaxExpressionType.Function, context.over_orderby_expression()?.Select(x =>
      {
        var orderBy  = VisitExpression(x.expression());
        orderBy.IsASC = IsASC(x.enum_value());
        return orderBy;
      }));
    }

    /// <summary>
    /// Ascending unless a DESC keyword is present; a missing enum value also counts as ascending.
    /// </summary>
    internal static bool IsASC(DAXParser.Enum_valueContext order)
    {
      return order == null || order.K_DESC() == null;
    }

    public override DaxExpressionItem VisitOver_frame_clause([NotNull] DAXParser.Over_frame_clauseContext context)
    {
      var simpleDaxFunctionExpressionItems = new List<DaxExpressionItem>();
      // Each frame expression becomes a WINDOWFRAME item made from its first two children,
      // upper-cased; if they read unbounded and preceding, it holds UNBOUNDED and PRECEDING.
      var frameExpressionItems = context.over_frame_expression()
        .Select(x => new DaxExpressionItem("WINDOWFRAME", DaxExpressionType.Function, new List<DaxExpressionItem> {
          new DaxExpressionItem(x.children[0].GetText().ToUpper(), DaxExpressionType.Constant),
          new DaxExpressionItem(x.children[1].GetText().ToUpper(), DaxExpressionType.Constant),
        }));
      simpleDaxFunctionExpressionItems.AddRange(frameExpressionItems);

      // The frame type text, upper-cased (for example ROWS), names the Function item that wraps
      // all WINDOWFRAME items.
      var overFrameType = context.over_frame_type().GetText().ToUpper();
      return new DaxExpressionItem(overFrameType, DaxExpressionType.Function, simpleDaxFunctionExpressionItems);
    }

    /// <summary>
    /// Either part may be missing, but not both; the combined, sanitised name becomes an Attribute
    /// item.
    /// </summary>
    public override DaxExpressionItem VisitAttribute_full_name([NotNull] DAXParser.Attribute_full_nameContext context)
    {
      if (context.table_name() == null && context.column_name() == null)
        throw new InvalidOperationException("invalid attribute:" + context.GetText());
      var tableName = context.table_name()?.GetText() ?? string.Empty;
      var columnName = context.column_name()?.GetText() ?? string.Empty;
      return new DaxExpressionItem(CombineAttributeName(tableName, columnName),DaxExpressionType.Attribute);
    }

    /// <summary>
    /// Returns null or empty input as it is; otherwise copies each character and replaces the
    /// reserved ones.
    /// </summary>
    private string TrimReservedKeywordsForWaxEngine(string str)
    {
      if (string.IsNullOrEmpty(str))
      {
        return str;
      }

      var stringBuilder = new System.Text.StringBuilder();
      for (int i = 0; i < str.Length; i++)
      {
        var c = str[i];
        if (_reservedKeywords.Contains(c))
          c = _repalcedChar;
        stringBuilder.Append(c);
      }

      return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns the parsed definition of the VAR custom attribute whose table and column match, or
    /// null; the definition is parsed with the same limit and list, so it may itself reference
    /// other variables.
    /// </summary>
    private DaxExpressionItem GetInnerVariableDaxExpressionItem(string tableName, string columnName)
    {
      // Custom variables are looked up only when the list holds an entry; with null or empty
      // nothing is expanded and the caller builds a plain item.
      if (_customAttributes?.Count > 0)
      {
        // Both sides are built by CombineAttributeName, so they carry the same quoting and
        // sanitising before they are compared.
        var referenceName = CombineAttributeName(Enclose(tableName, '\'', '\''), Enclose(columnName, '[', ']'));
        var customAttribute = _customAttributes.FirstOrDefault(
          x => CombineAttributeName("'" + x.TableName + "'", "[" + x.ColumnId + "]").IEquals(referenceName)
               && x.Type == CustomAttributeTypeEnum.VAR);
        if (customAttribute == null) return null;
        return DaxParser.ParseExpression(customAttribute.Definition, _unlimited, _customAttributes);
      }
      return null;
    }

    /// <summary>
    /// Joins the converted table and column, for example 'My Table' and [Amt.Total] give 'My
    /// Table'[Amt_Total]; an unquoted Sales stays Sales.
    /// </summary>
    private string CombineAttributeName(string tableName, string columnName)
    {
      var table = ConvertStr(tableName, '\'', '\'', (str) => "'" + str + "'");
      var column = ConvertStr(columnName, '[', ']', (str) => "[" + str + "]");

      return table + column;
    }

    /// <summary>
    /// Adds the delimiters unless the name is already enclosed; the length check means a lone ' is
    /// wrapped again as '''.
    /// </summary>
    private static string Enclose(string name, char startWith, char endWith)
    {
      name = name ?? string.Empty;
      if (name.Length > 1 && name.StartsWith(startWith) && name.EndsWith(endWith))
        return name;
      return startWith + name + endWith;
    }

    /// <summary>
    /// Empty or null names are returned as they are; otherwise the body is sanitised and the
    /// delimiters are put back only if the name was enclosed.
    /// </summary>
    private string ConvertStr(string name, char startWith, char endWith, Func<string, string> quoteFun)
    {
      if (string.IsNullOrEmpty(name))
      {
        return name;
      }

      // Both ends must carry their delimiter; [Amount with no closing bracket counts as unquoted
      // and becomes _Amount.
      var quote = name.StartsWith(startWith) && name.EndsWith(endWith);
      var ret = quote ?
        TrimReservedKeywordsForWaxEngine(name.TrimStart(startWith).TrimEnd(endWith))
        : TrimReservedKeywordsForWaxEngine(name);

      if (!quote)
        return ret;

      return quoteFun(ret);
    }
  }
}
