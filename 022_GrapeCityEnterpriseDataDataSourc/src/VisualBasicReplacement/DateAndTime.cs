using System;
using VB = Microsoft.VisualBasic;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// Visual Basic date and time functions, handed on to Microsoft.VisualBasic.DateAndTime.
    /// </summary>
    public static class DateAndTime
    {
        public static int Year(DateTime dateValue) => VB.DateAndTime.Year(dateValue);
        public static int Month(DateTime dateValue) => VB.DateAndTime.Month(dateValue);
        public static int Day(DateTime dateValue) => VB.DateAndTime.Day(dateValue);
        public static int Hour(DateTime timeValue) => VB.DateAndTime.Hour(timeValue);
        public static int Minute(DateTime timeValue) => VB.DateAndTime.Minute(timeValue);
        public static int Second(DateTime timeValue) => VB.DateAndTime.Second(timeValue);
        public static string WeekdayName(int weekday, bool abbreviate, FirstDayOfWeek firstDayOfWeekValue)
            => VB.DateAndTime.WeekdayName(weekday, abbreviate, (VB.FirstDayOfWeek)(int)firstDayOfWeekValue);
        public static int Weekday(DateTime dateValue, FirstDayOfWeek dayOfWeek) => VB.DateAndTime.Weekday(dateValue, (VB.FirstDayOfWeek)(int)dayOfWeek);
        public static string MonthName(int month, bool abbreviate) => VB.DateAndTime.MonthName(month, abbreviate);
        public static DateTime Today => VB.DateAndTime.Today;
        public static DateTime Now => VB.DateAndTime.Now;
        public static DateTime TimeOfDay => VB.DateAndTime.TimeOfDay;
        public static double Timer => VB.DateAndTime.Timer;
        public static string TimeString => VB.DateAndTime.TimeString;
        public static string DateString => VB.DateAndTime.DateString;
        public static DateTime TimeValue(string stringTime) => VB.DateAndTime.TimeValue(stringTime);
        public static DateTime DateValue(string stringDate) => VB.DateAndTime.DateValue(stringDate);
        public static DateTime TimeSerial(int hour, int minute, int second) => VB.DateAndTime.TimeSerial(hour, minute, second);
        public static DateTime DateSerial(int year, int month, int day) => VB.DateAndTime.DateSerial(year, month, day);
        public static int DatePart(DateInterval interval, DateTime dateValue, FirstDayOfWeek firstDayOfWeekValue, FirstWeekOfYear firstWeekOfYearValue)
            => VB.DateAndTime.DatePart((VB.DateInterval)(int)interval, dateValue, (VB.FirstDayOfWeek)(int)firstDayOfWeekValue, (VB.FirstWeekOfYear)(int)firstWeekOfYearValue);
        public static long DateDiff(DateInterval interval, DateTime date1, DateTime date2, FirstDayOfWeek dayOfWeek, FirstWeekOfYear weekOfYear)
            => VB.DateAndTime.DateDiff((VB.DateInterval)(int)interval, date1, date2, (VB.FirstDayOfWeek)(int)dayOfWeek, (VB.FirstWeekOfYear)(int)weekOfYear);
        public static DateTime DateAdd(DateInterval interval, double number, DateTime dateValue) => VB.DateAndTime.DateAdd((VB.DateInterval)(int)interval, number, dateValue);
    }

    /// <summary>
    /// Visual Basic financial functions, handed on to Microsoft.VisualBasic.Financial.
    /// </summary>
    public static class Financial
    {
        private static VB.DueDate D(DueDate due) => (VB.DueDate)(int)due;

        public static double SYD(double cost, double salvage, double life, double period) => VB.Financial.SYD(cost, salvage, life, period);
        public static double SLN(double cost, double salvage, double life) => VB.Financial.SLN(cost, salvage, life);
        public static double DDB(double cost, double salvage, double life, double period, double factor) => VB.Financial.DDB(cost, salvage, life, period, factor);
        public static double Rate(double nPer, double pmt, double pv, double fv, DueDate due, double guess) => VB.Financial.Rate(nPer, pmt, pv, fv, D(due), guess);
        public static double PV(double rate, double nPer, double pmt, double fv, DueDate due) => VB.Financial.PV(rate, nPer, pmt, fv, D(due));
        public static double FV(double rate, double nPer, double pmt, double pv, DueDate due) => VB.Financial.FV(rate, nPer, pmt, pv, D(due));
        public static double Pmt(double rate, double nPer, double pv, double fv, DueDate due) => VB.Financial.Pmt(rate, nPer, pv, fv, D(due));
        public static double PPmt(double rate, double per, double nPer, double pv, double fv, DueDate due) => VB.Financial.PPmt(rate, per, nPer, pv, fv, D(due));
        public static double IPmt(double rate, double per, double nPer, double pv, double fv, DueDate due) => VB.Financial.IPmt(rate, per, nPer, pv, fv, D(due));
        public static double NPer(double rate, double pmt, double pv, double fv, DueDate due) => VB.Financial.NPer(rate, pmt, pv, fv, D(due));
    }

    /// <summary>
    /// Visual Basic Is* tests, handed on to Microsoft.VisualBasic.Information.
    /// </summary>
    public static class Information
    {
        public static bool IsDBNull(object expression) => VB.Information.IsDBNull(expression);
        public static bool IsError(object expression) => VB.Information.IsError(expression);
        public static bool IsNumeric(object expression) => VB.Information.IsNumeric(expression);
        public static bool IsNothing(object expression) => VB.Information.IsNothing(expression);
        public static bool IsDate(object expression) => VB.Information.IsDate(expression);
        public static bool IsArray(object varName) => VB.Information.IsArray(varName);
    }

    /// <summary>
    /// Visual Basic Choose, Switch and Partition, handed on to Microsoft.VisualBasic.Interaction.
    /// </summary>
    public static class Interaction
    {
        public static string Partition(long number, long start, long stop, long interval) => VB.Interaction.Partition(number, start, stop, interval);
        public static object Switch(params object[] varExpr) => VB.Interaction.Switch(varExpr);
        public static object Choose(double index, params object[] choice) => VB.Interaction.Choose(index, choice);
    }

    /// <summary>
    /// Visual Basic Rnd, handed on to Microsoft.VisualBasic.VBMath.
    /// </summary>
    public static class VBMath
    {
        public static float Rnd() => VB.VBMath.Rnd();
        public static float Rnd(float number) => VB.VBMath.Rnd(number);
    }
}
