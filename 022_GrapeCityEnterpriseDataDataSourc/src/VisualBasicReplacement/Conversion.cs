using System;
using VB = Microsoft.VisualBasic;
using VBC = Microsoft.VisualBasic.CompilerServices.Conversions;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// Visual Basic conversion functions (Hex, Oct, Fix, Int, Val, Str and the CXxx casts), handed on to Microsoft.VisualBasic.
    /// </summary>
    public static class Conversion
    {
        public static string Hex(sbyte number) => VB.Conversion.Hex(number);
        public static string Hex(byte number) => VB.Conversion.Hex(number);
        public static string Hex(short number) => VB.Conversion.Hex(number);
        public static string Hex(ushort number) => VB.Conversion.Hex(number);
        public static string Hex(int number) => VB.Conversion.Hex(number);
        public static string Hex(uint number) => VB.Conversion.Hex(number);
        public static string Hex(long number) => VB.Conversion.Hex(number);
        public static string Hex(ulong number) => VB.Conversion.Hex(number);
        public static string Hex(object number) => VB.Conversion.Hex(number);

        public static string Oct(sbyte number) => VB.Conversion.Oct(number);
        public static string Oct(byte number) => VB.Conversion.Oct(number);
        public static string Oct(short number) => VB.Conversion.Oct(number);
        public static string Oct(ushort number) => VB.Conversion.Oct(number);
        public static string Oct(int number) => VB.Conversion.Oct(number);
        public static string Oct(uint number) => VB.Conversion.Oct(number);
        public static string Oct(long number) => VB.Conversion.Oct(number);
        public static string Oct(ulong number) => VB.Conversion.Oct(number);
        public static string Oct(object number) => VB.Conversion.Oct(number);

        public static short Fix(short number) => VB.Conversion.Fix(number);
        public static int Fix(int number) => VB.Conversion.Fix(number);
        public static long Fix(long number) => VB.Conversion.Fix(number);
        public static double Fix(double number) => VB.Conversion.Fix(number);
        public static float Fix(float number) => VB.Conversion.Fix(number);
        public static decimal Fix(decimal number) => VB.Conversion.Fix(number);
        public static object Fix(object number) => VB.Conversion.Fix(number);

        public static short Int(short number) => VB.Conversion.Int(number);
        public static int Int(int number) => VB.Conversion.Int(number);
        public static long Int(long number) => VB.Conversion.Int(number);
        public static double Int(double number) => VB.Conversion.Int(number);
        public static float Int(float number) => VB.Conversion.Int(number);
        public static decimal Int(decimal number) => VB.Conversion.Int(number);
        public static object Int(object number) => VB.Conversion.Int(number);

        public static double Val(string inputStr) => VB.Conversion.Val(inputStr);
        public static int Val(char expression) => VB.Conversion.Val(expression);
        public static double Val(object expression) => VB.Conversion.Val(expression);

        public static string Str(object number) => VB.Conversion.Str(number);

        public static string CStr(bool value) => VBC.ToString(value);
        public static string CStr(byte value) => VBC.ToString(value);
        public static string CStr(char value) => VBC.ToString(value);
        public static string CStr(short value) => VBC.ToString(value);
        public static string CStr(int value) => VBC.ToString(value);
        public static string CStr(uint value) => VBC.ToString(value);
        public static string CStr(long value) => VBC.ToString(value);
        public static string CStr(ulong value) => VBC.ToString(value);
        public static string CStr(float value) => VBC.ToString(value);
        public static string CStr(double value) => VBC.ToString(value);
        public static string CStr(DateTime value) => VBC.ToString(value);
        public static string CStr(decimal value) => VBC.ToString(value);
        public static string CStr(object value) => VBC.ToString(value);

        public static float CSng(string value) => VBC.ToSingle(value);
        public static float CSng(object value) => VBC.ToSingle(value);
        public static short CShort(string value) => VBC.ToShort(value);
        public static short CShort(object value) => VBC.ToShort(value);
        public static object CObj(object value) => value;
        public static long CLng(string value) => VBC.ToLong(value);
        public static long CLng(object value) => VBC.ToLong(value);
        public static int CInt(string value) => VBC.ToInteger(value);
        public static int CInt(object value) => VBC.ToInteger(value);
        public static decimal CDec(string value) => VBC.ToDecimal(value);
        public static decimal CDec(bool value) => VBC.ToDecimal(value);
        public static decimal CDec(object value) => VBC.ToDecimal(value);
        public static double CDbl(string value) => VBC.ToDouble(value);
        public static double CDbl(object value) => VBC.ToDouble(value);
        public static DateTime CDate(string value) => VBC.ToDate(value);
        public static DateTime CDate(object value) => VBC.ToDate(value);
        public static char CChar(string value) => VBC.ToChar(value);
        public static char CChar(object value) => VBC.ToChar(value);
        public static byte CByte(string value) => VBC.ToByte(value);
        public static byte CByte(object value) => VBC.ToByte(value);
        public static bool CBool(string value) => VBC.ToBoolean(value);
        public static bool CBool(object value) => VBC.ToBoolean(value);
    }
}
