/*
 * Builds compile nodes for two iterator aggregates that derive from AggregateXFunctionBuilder.
 * ConcateNateX compiles its expression and an optional delimiter into one aggregate calculated
 * column that returns a string. CountRows takes only a table, finds that table's default
 * attribute, and appends it as a column argument before handing the list to the base argument
 * builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
  internal class ConcateNateXFunctionBuilder : AggregateXFunctionBuilder
  {
    public ConcateNateXFunctionBuilder() : base("ConcateNateX", "AggConcat")
    {
    }

    /// <summary>
    /// Only arguments[1] and arguments[2] are compiled here; arguments[0] is not read. The query
    /// context comes from the expression argument and becomes the context of the calculated column.
    /// </summary>
    public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
    {
      (ExpressionItem column1, QueryContext context) = arguments[1].GetCompiledExpresion(buildContext);
      ExpressionItem column2 = null;
      // With no third argument the delimiter is an empty string constant, so the aggregate
      // function always receives exactly two operands.
      if (arguments.Count > 2)
      {
        column2 = arguments[2].GetCompiledExpresion(buildContext).Item1;
      }
      else
      {
        column2 = new ExpressionItem("", ExpressionType.Constant);
      }
      // The node is marked as an aggregate and typed String, whatever the type of the concatenated
      // expression.
      return new CompileNode(
        new CalculatedColumn(
          new ExpressionItem(_aggregateName, ExpressionType.Function, new[] { column1, column2 }), context, null),
        DataType.String) { IsAggregate = true };
    }
  }

  internal class CountRowsFunctionBuilder : AggregateXFunctionBuilder
  {
    public CountRowsFunctionBuilder() : base("CountRows", "Count")
    {
    }

    public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
      IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
    {
      // CountRows accepts exactly one argument, the table.
      if (arguments.Count != 1)
      {
        throw new InvalidOperationException(
          $"No overload for function '{IteratorFunName}' takes {arguments.Count} arguments");
      }

      // The table is built in a changed context only to check it and find its default column; the
      // final call to the base builder still uses the caller's context.
      var _context = ChangeBuildContext(buildContext, false, true, true);
      var table = _context.Build(arguments[0], false);
      if (table.QueryTable == null)
      {
        throw new InvalidOperationException("The argument of function '" + IteratorFunName + "' mest be a table");
      }

      // The default attribute is added as an extra column argument, so the base builder receives a
      // table and a column, as ConcateNateX does.
      string column = _context.GetDefaultAttributeName(table.QueryTable);
      List<DaxExpressionItem> parameters = arguments.ToList();
      parameters.Add(new DaxExpressionItem(column, DaxExpressionType.Column, null));
      return base.BuildArguments(buildContext, parameters, bFilter);
    }
  }
}
