/*
 * One class serves every date-part function, all declared Int32. The name passed to the
 * constructor is reported as FunctionName and, at formatting time, chooses which formatter method
 * extracts the part from the first argument. An unrecognised name is accepted when the builder is
 * created. It fails with NotSupportedException only when a call is formatted.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

using System.Threading;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.DateTime
{
    internal class DatepartFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private const DataType _returnType = DataType.Int32;

        private readonly FunctionFormatter _formatter;

        /// <summary>
        /// Holds the culture that supplies the default first day of the week for Week.
        /// </summary>
        private readonly System.Globalization.CultureInfo _culture;

        internal DatepartFunctionBuilder(string functionName, FunctionFormatter formatter)
                                         : base(_returnType)
        {
            _functionName = functionName;
            _formatter = formatter;
            // Read once, from the thread that creates the builder. Later culture changes on any
            // thread do not alter the default used by Week.
            _culture = Thread.CurrentThread.CurrentCulture;
        }

        public override string FunctionName => _functionName;

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // The switch compares names exactly and with case, so "day" matches no case and
            // reaches the exception.
            switch (_functionName)
            {
                case "Day":
                    return _formatter.FormatDay(arguments[0].SqlExpression);
                case "DayOfWeek":
                    return _formatter.FormatDayOfWeek(arguments[0].SqlExpression);
                case "DayOfYear":
                    return _formatter.FormatDayOfYear(arguments[0].SqlExpression);
                case "Hour":
                    return _formatter.FormatHour(arguments[0].SqlExpression);
                case "Minute":
                    return _formatter.FormatMinute(arguments[0].SqlExpression);
                case "Month":
                    return _formatter.FormatMonth(arguments[0].SqlExpression);
                case "Quarter":
                    return _formatter.FormatQuarter(arguments[0].SqlExpression);
                case "Second":
                    return _formatter.FormatSecond(arguments[0].SqlExpression);
                // Week is the only part with an optional second argument. Without one, the
                // captured culture's FirstDayOfWeek is passed as a DayOfWeek value to the other
                // FormatWeek overload.
                case "Week":
                    // A second argument is the first day of the week as the dialect writes the
                    // integer literal (0 is Sunday, 1 is Monday), read by the formatter.
                    return arguments.Length > 1
                        ? _formatter.FormatWeek(arguments[0].SqlExpression, arguments[1].SqlExpression)
                        : _formatter.FormatWeek(arguments[0].SqlExpression, _culture.DateTimeFormat.FirstDayOfWeek);
                case "Year":
                    return _formatter.FormatYear(arguments[0].SqlExpression);
            }

            throw new NotSupportedException($"Function {_functionName} is not supported.");
        }
    }
}
