/*
 * Registers the date and time builders with the shared function table.
 */
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
  internal class DateTimeFunctionLoader:FunctionLoader
  {
    internal override void RegisteredFunctions()
    {
      RegDatePartFunction("Year");
      RegDatePartFunction("Month");
      RegDatePartFunction("Day");
      RegDatePartFunction("Hour");
      RegDatePartFunction("Minute");
      RegDatePartFunction("Second");
      RegDatePartFunction("Quarter");
      // WeekDay is exposed under its DAX name but maps to the DayOfWeek query function.
      RegDatePartFunction("WeekDay", "DayOfWeek");
      Registered<WeekNumFunctionBuilder>();
      Registered<NowFunctionBuilder>();
      Registered<ToDayFunctionBuilder>();
      Registered<DateFunctionBuilder>();
      Registered<DateDiffFunctionBuilder>();
      Registered<DateAddFunctionBuilder>();
    }

    /// <summary>
    /// When queryFunctionName is null or empty, the single-name constructor is used, so the DAX
    /// name also serves as the query function name.
    /// </summary>
    private void RegDatePartFunction(string functionName, string queryFunctionName = null)
    {
      DatePartFunctionBuilder fun = null;
      if (string.IsNullOrEmpty(queryFunctionName))
      {
        fun = new DatePartFunctionBuilder(functionName);
      }
      else
      {
        fun = new DatePartFunctionBuilder(functionName, queryFunctionName);
      }
      Functions.RegisteredFunction(fun);
    }
  }
}
