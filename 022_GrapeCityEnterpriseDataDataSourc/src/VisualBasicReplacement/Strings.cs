using System;
using VB = Microsoft.VisualBasic;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// Visual Basic string functions, handed on to Microsoft.VisualBasic.Strings (and its LIKE operator).
    /// </summary>
    public static class Strings
    {
        private static VB.TriState T(TriState value) => (VB.TriState)(int)value;
        private static VB.CompareMethod C(CompareMethod value) => (VB.CompareMethod)(int)value;

        public static string FormatPercent(object expression, int numDigitsAfterDecimal, TriState includeLeadingDigit, TriState useParensForNegativeNumbers, TriState groupDigits)
            => VB.Strings.FormatPercent(expression, numDigitsAfterDecimal, T(includeLeadingDigit), T(useParensForNegativeNumbers), T(groupDigits));
        public static string FormatNumber(object expression, int numDigitsAfterDecimal, TriState includeLeadingDigit, TriState useParensForNegativeNumbers, TriState groupDigits)
            => VB.Strings.FormatNumber(expression, numDigitsAfterDecimal, T(includeLeadingDigit), T(useParensForNegativeNumbers), T(groupDigits));
        public static string FormatCurrency(object expression, int numDigitsAfterDecimal, TriState includeLeadingDigit, TriState useParensForNegativeNumbers, TriState groupDigits)
            => VB.Strings.FormatCurrency(expression, numDigitsAfterDecimal, T(includeLeadingDigit), T(useParensForNegativeNumbers), T(groupDigits));
        public static string FormatDateTime(DateTime expression, DateFormat namedFormat) => VB.Strings.FormatDateTime(expression, (VB.DateFormat)(int)namedFormat);
        public static string Format(object expression, string style) => VB.Strings.Format(expression, style);
        public static string[] Filter(string[] source, string match, bool include, CompareMethod compare) => VB.Strings.Filter(source, match, include, C(compare));
        public static string[] Filter(object[] source, string match, bool include, CompareMethod compare) => VB.Strings.Filter(source, match, include, C(compare));
        public static char ChrW(int charCode) => VB.Strings.ChrW(charCode);
        public static char Chr(int charCode) => VB.Strings.Chr(charCode);
        public static int AscW(char @string) => VB.Strings.AscW(@string);
        public static int AscW(string @string) => VB.Strings.AscW(@string);
        public static int Asc(char @string) => VB.Strings.Asc(@string);
        public static int Asc(string @string) => VB.Strings.Asc(@string);
        public static bool StrLike(string source, string pattern, CompareMethod compareOption)
            => VB.CompilerServices.LikeOperator.LikeString(source, pattern, C(compareOption));
        public static bool StrLikeText(string source, string pattern) => StrLike(source, pattern, CompareMethod.Text);
        public static bool StrLikeBinary(string source, string pattern) => StrLike(source, pattern, CompareMethod.Binary);
        public static char UCase(char value) => VB.Strings.UCase(value);
        public static string UCase(string value) => VB.Strings.UCase(value);
        public static char LCase(char value) => VB.Strings.LCase(value);
        public static string LCase(string value) => VB.Strings.LCase(value);
        public static string Trim(string str) => VB.Strings.Trim(str);
        public static string LTrim(string str) => VB.Strings.LTrim(str);
        public static string RTrim(string str) => VB.Strings.RTrim(str);
        public static string StrReverse(string expression) => VB.Strings.StrReverse(expression);
        public static string StrDup(int number, char character) => VB.Strings.StrDup(number, character);
        public static string StrDup(int number, string character) => VB.Strings.StrDup(number, character);
        public static object StrDup(int number, object character) => VB.Strings.StrDup(number, character);
        public static int StrComp(string string1, string string2, CompareMethod compare) => VB.Strings.StrComp(string1, string2, C(compare));
        public static string[] Split(string expression, string delimiter, int limit, CompareMethod compare) => VB.Strings.Split(expression, delimiter, limit, C(compare));
        public static string Space(int number) => VB.Strings.Space(number);
        public static string RSet(string source, int length) => VB.Strings.RSet(source, length);
        public static string LSet(string source, int length) => VB.Strings.LSet(source, length);
        public static string Right(string str, int length) => VB.Strings.Right(str, length);
        public static string Left(string str, int length) => VB.Strings.Left(str, length);
        public static string Replace(string expression, string find, string replacement, int start, int count, CompareMethod compare)
            => VB.Strings.Replace(expression, find, replacement, start, count, C(compare));
        public static string Mid(string str, int start) => VB.Strings.Mid(str, start);
        public static string Mid(string str, int start, int length) => VB.Strings.Mid(str, start, length);
        public static int Len(bool expression) => VB.Strings.Len(expression);
        public static int Len(sbyte expression) => VB.Strings.Len(expression);
        public static int Len(byte expression) => VB.Strings.Len(expression);
        public static int Len(short expression) => VB.Strings.Len(expression);
        public static int Len(ushort expression) => VB.Strings.Len(expression);
        public static int Len(int expression) => VB.Strings.Len(expression);
        public static int Len(uint expression) => VB.Strings.Len(expression);
        public static int Len(long expression) => VB.Strings.Len(expression);
        public static int Len(ulong expression) => VB.Strings.Len(expression);
        public static int Len(decimal expression) => VB.Strings.Len(expression);
        public static int Len(float expression) => VB.Strings.Len(expression);
        public static int Len(double expression) => VB.Strings.Len(expression);
        public static int Len(DateTime expression) => VB.Strings.Len(expression);
        public static int Len(char expression) => VB.Strings.Len(expression);
        public static int Len(string expression) => VB.Strings.Len(expression);
        public static int Len(object expression) => VB.Strings.Len(expression);
        public static string Join(string[] sourceArray, string delimiter) => VB.Strings.Join(sourceArray, delimiter);
        public static string Join(object[] sourceArray, string delimiter) => VB.Strings.Join(sourceArray, delimiter);
        public static int InStrRev(string stringCheck, string stringMatch, int start, CompareMethod compare) => VB.Strings.InStrRev(stringCheck, stringMatch, start, C(compare));
        public static int InStr(string string1, string string2, CompareMethod compare) => VB.Strings.InStr(string1, string2, C(compare));
        public static char GetChar(string str, int index) => VB.Strings.GetChar(str, index);
    }
}
