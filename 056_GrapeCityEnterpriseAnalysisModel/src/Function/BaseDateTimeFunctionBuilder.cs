/*
 * Defines the scalar builders for date and time functions, each with a fixed argument count and
 * return type. The Intervals list lets DateDiff and DateAdd turn a bare identifier such as DAY or
 * month into a string constant. After that conversion they reorder the arguments before the shared
 * base argument building runs.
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
  internal class BaseDateTimeFunctionBuilder : DaxScalarFunctionBuilder
  {
    /// <summary>
    /// Matching against this list is case-insensitive, because callers upper-case the argument
    /// value before comparing.
    /// </summary>
    public List<string> Intervals { get; } =
      new List<string>() {"YEAR", "QUARTER", "MONTH", "DAY", "WEEK","HOUR", "MINUTE", "SECOND", "MILLISECOND" };
    /// <summary>
    /// This holds the value returned through ArgumentsCount, and it is set once by either
    /// constructor.
    /// </summary>
    private int _argumentCount;
    public override DataType ReturnDataType => DataType.DateTime;
    protected override int ArgumentsCount => _argumentCount;

    /// <summary>
    /// This constructor passes only the DAX name to the base, while the other also passes a
    /// separate query function name.
    /// </summary>
    internal BaseDateTimeFunctionBuilder(string functionName, int argumentsCount)
      : base(functionName)
    {
      _argumentCount = argumentsCount;
    }

    internal BaseDateTimeFunctionBuilder(string functionName, string queryFunction, int argumentsCount) :
      base(functionName, queryFunction)
    {
      _argumentCount = argumentsCount;
    }
  }

  /// <summary>
  /// Date-part extractors such as Year or Month take one argument and return an integer.
  /// </summary>
  internal class DatePartFunctionBuilder : BaseDateTimeFunctionBuilder
  {
    public override DataType ReturnDataType => DataType.Integer;

    internal DatePartFunctionBuilder(string functionName)
      : base(functionName, 1)
    {
    }

    internal DatePartFunctionBuilder(string functionName, string queryFunction)
      : base(functionName, queryFunction, 1)
    {
    }
  }

  internal class WeekNumFunctionBuilder : DatePartFunctionBuilder
  {
    public override DataType ReturnDataType => DataType.Integer;

    public WeekNumFunctionBuilder() : base("WeekNum", "Week")
    {
    }

    /// <summary>
    /// This throws unless WeekNum gets one or two arguments, so it allows the optional second
    /// argument that its fixed count of 1 would not cover.
    /// </summary>
    protected override void BeforeCheckArguments(IBuildContext buildContext,
      IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
    {
      if (arguments.Count != 1 && arguments.Count != 2)
        throw new InvalidOperationException(
          $"No overload for function '{FunctionName}' takes {arguments.Count} arguments");
    }
  }

  internal class NowFunctionBuilder : BaseDateTimeFunctionBuilder
  {
    public NowFunctionBuilder() : base("Now", 0)
    {
    }
  }

  internal class ToDayFunctionBuilder : BaseDateTimeFunctionBuilder
  {
    public ToDayFunctionBuilder() : base("Today", 0)
    {
    }
  }

  internal class DateFunctionBuilder : BaseDateTimeFunctionBuilder
  {
    public DateFunctionBuilder():base("Date",3)
    {
    }
  }

  internal class DateDiffFunctionBuilder : BaseDateTimeFunctionBuilder
  {
    public DateDiffFunctionBuilder() : base("DateDiff", 3)
    {
    }

    public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
      IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
    {
      // Only IDT arguments whose text is in Intervals become constants, so a column or expression
      // argument keeps its type.
      var exps = arguments.Select(x =>
      {
        if (Intervals.Any(y => y.Equals(x.Value.ToString().ToUpper())) &&
            x.Type == DaxExpressionType.IDT)
        {
          return x.Clone(DaxExpressionType.Constant);
        }

        return x;
      }).ToList();
      // The last argument, the interval, is moved to the front. For example, DateDiff(start, end,
      // DAY) becomes (DAY, start, end).
      var interval = exps.Last();
      exps.RemoveAt(exps.Count - 1);
      exps.Insert(0, interval);
      return base.BuildArguments(buildContext, exps, bFilter);
    }
  }

  internal class DateAddFunctionBuilder : BaseDateTimeFunctionBuilder
  {
    public DateAddFunctionBuilder():base("DateAdd",3)
    {
    }

    public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext,
      IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
    {
      var exps = arguments.Select(x =>
      {
        if (Intervals.Any(y => y.Equals(x.Value.ToString().ToUpper())) &&
            x.Type == DaxExpressionType.IDT)
        {
          return x.Clone(DaxExpressionType.Constant);
        }

        return x;
      }).ToList();
      // The whole list is reversed. For example, DateAdd(date, 3, MONTH) becomes (MONTH, 3, date).
      exps.Reverse();
      return base.BuildArguments(buildContext, exps, bFilter);
    }
  }
}
