/*
 * Turns calls to conversion functions (Hex, Fix, CStr, CSng, CShort, CObj, CLng, CInt, CDec, CDbl,
 * CDate, CChar, CByte, CBool) into compiled functions inside the nested function context. All
 * fourteen builders follow one pattern. Each declares a fixed set of typed candidate FunctionDef
 * records, and each candidate's lambda forwards to the Conversion member of the same name.
 * ExpressionCompilationHelper.MatchSignature then picks one candidate using the function name and
 * the compiled argument functions. The chosen definition's parameters are bound to those
 * arguments, its Implement delegate turns the bound arguments into a result function, and
 * BuildResultFunc wraps that result with the definition and the input type. The builders are
 * static and share no state.
 */
using System;
using System.Collections.Generic;

using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
internal sealed partial class ExecuteContext<TSourceRow>
{
    private partial class ExecuteVBFunctionContext : ExecuteContextBase<TSourceRow>
    {
        /// <summary>
        /// Builds Hex from eight candidates: sbyte, byte, short, ushort, int, uint, long and
        /// object. Every candidate declares a string result, so the compiled function's result type
        /// is string whichever candidate is chosen. No candidate is typed for ulong. Which
        /// candidate a ulong argument reaches is decided by MatchSignature, not here.
        /// </summary>
        private static CompiledFunc MakeFunc_Hex(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for sbyte input. Its one parameter, number, is Required, and the third
            // ParameterDef argument is null. The Signature text, the ParameterDef type and the
            // lambda parameter type all name sbyte. Nothing in this method checks that they agree,
            // so an edit to one must be copied to the other two.
            var f1 = new FunctionDef
            {
                Signature = "public static string Hex(sbyte number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(sbyte), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((sbyte number) => Conversion.Hex(number)),
                ResultValueType = typeof(string),
            };
            // Candidate for byte input. It has the same string result and parameter shape as the
            // sbyte one, with only the numeric type changed in all three places.
            var f2 = new FunctionDef
            {
                Signature = "public static string Hex(byte number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(byte), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((byte number) => Conversion.Hex(number)),
                ResultValueType = typeof(string),
            };
            // Candidate for short input. It forwards to the short overload of Conversion.Hex
            // because the lambda parameter is typed short.
            var f3 = new FunctionDef
            {
                Signature = "public static string Hex(short number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(short), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((short number) => Conversion.Hex(number)),
                ResultValueType = typeof(string),
            };
            // Candidate for ushort input. The lambda's declared type, not the value, decides which
            // Conversion.Hex overload the compiler binds the call to.
            var f4 = new FunctionDef
            {
                Signature = "public static string Hex(ushort number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(ushort), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((ushort number) => Conversion.Hex(number)),
                ResultValueType = typeof(string),
            };
            // Candidate for int input. It keeps the same name, number, as the other candidates, so
            // the parameter list has the same shape across all eight.
            var f5 = new FunctionDef
            {
                Signature = "public static string Hex(int number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(int), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((int number) => Conversion.Hex(number)),
                ResultValueType = typeof(string),
            };
            // Candidate for uint input. It is the unsigned 32-bit counterpart of the int
            // candidate, with the result still declared as string.
            var f6 = new FunctionDef
            {
                Signature = "public static string Hex(uint number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(uint), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((uint number) => Conversion.Hex(number)),
                ResultValueType = typeof(string),
            };
            // Candidate for long input. It is the widest signed integer type offered to Hex here.
            var f7 = new FunctionDef
            {
                Signature = "public static string Hex(long number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(long), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((long number) => Conversion.Hex(number)),
                ResultValueType = typeof(string),
            };
            // Fallback candidate typed object. Its lambda calls Conversion.Hex(object), so how a
            // boxed runtime value is handled is left to that member rather than to candidate
            // selection.
            var f8 = new FunctionDef
            {
                Signature = "public static string Hex(object number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object number) => Conversion.Hex(number)),
                ResultValueType = typeof(string),
            };
            // All eight candidates go to MatchSignature in the order f1 to f8, together with the
            // function name and the argument functions. The returned funcDef supplies the
            // Parameters, Implement and ResultValueType used by the next three steps. A new
            // overload must be declared above and also added to this list, or it can never be
            // chosen.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2, f3, f4,
                f5, f6, f7, f8);
            // Binds the chosen definition's parameter list to the compiled argument functions.
            // Every builder in this file passes true as the third argument.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Implement came from ExpressionCompilationHelper.Signature wrapping the chosen
            // lambda. Calling it with the bound arguments yields the function that performs the
            // Conversion.Hex call.
            var resultFunc = funcDef.Implement(args);
            // Hands over the chosen definition, which carries ResultValueType, together with the
            // result function, the original argument functions and inputType. What BuildResultFunc
            // returns is what the caller receives.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds Fix from seven candidates: short, int, long, double, float, decimal and object.
        /// Unlike Hex, each candidate's ResultValueType matches its parameter type. For example, an
        /// int argument that selects f2 declares an int result, and the object candidate declares
        /// object. The order of the list puts double before float.
        /// </summary>
        private static CompiledFunc MakeFunc_Fix(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for short input, declaring a short result. The result type is written
            // twice: in the Signature text and in ResultValueType.
            var f1 = new FunctionDef
            {
                Signature = "public static short Fix(short number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(short), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((short number) => Conversion.Fix(number)),
                ResultValueType = typeof(short),
            };
            // Candidate for int input. Both the Signature and ResultValueType say int, so this
            // path keeps the compiled result typed as int.
            var f2 = new FunctionDef
            {
                Signature = "public static int Fix(int number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(int), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((int number) => Conversion.Fix(number)),
                ResultValueType = typeof(int),
            };
            // Candidate for long input. It keeps the result as long instead of widening or
            // narrowing it.
            var f3 = new FunctionDef
            {
                Signature = "public static long Fix(long number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(long), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((long number) => Conversion.Fix(number)),
                ResultValueType = typeof(long),
            };
            // Candidate for double input with a double result. It appears before the float
            // candidate in both the declarations and the MatchSignature list.
            var f4 = new FunctionDef
            {
                Signature = "public static double Fix(double number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(double), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((double number) => Conversion.Fix(number)),
                ResultValueType = typeof(double),
            };
            // Candidate for float input with a float result. It forwards to the float overload of
            // Conversion.Fix through the lambda's declared type.
            var f5 = new FunctionDef
            {
                Signature = "public static float Fix(float number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(float), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((float number) => Conversion.Fix(number)),
                ResultValueType = typeof(float),
            };
            // Candidate for decimal input with a decimal result.
            var f6 = new FunctionDef
            {
                Signature = "public static decimal Fix(decimal number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(decimal), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((decimal number) => Conversion.Fix(number)),
                ResultValueType = typeof(decimal),
            };
            // Fallback candidate typed object. Its result type is also object, so callers that
            // reach this path get an untyped result, not a numeric one.
            var f7 = new FunctionDef
            {
                Signature = "public static object Fix(object number)",
                Parameters = new List<ParameterDef>() { new("number", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object number) => Conversion.Fix(number)),
                ResultValueType = typeof(object),
            };
            // Passes the seven Fix candidates in declaration order. No typed candidate exists for
            // sbyte, byte, ushort, uint or ulong, so matching such arguments is left to
            // MatchSignature.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2, f3, f4, f5, f6, f7);
            // Binds the chosen Fix parameter to the argument functions in the same way every other
            // builder does.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the result function that calls the chosen Conversion.Fix overload.
            var resultFunc = funcDef.Implement(args);
            // Wraps the Fix result. The declared ResultValueType goes along inside funcDef, so a
            // short, int or object result is announced as such.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CStr from thirteen candidates: bool, byte, char, short, int, uint, long, ulong,
        /// float, double, DateTime, decimal and object. All of them declare a string result. This
        /// is the largest candidate set in the file, and the only one with typed char and DateTime
        /// inputs.
        /// </summary>
        private static CompiledFunc MakeFunc_CStr(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for bool input. These CStr candidates name their parameter value, not
            // number, and that name appears in both the Signature and the ParameterDef.
            var f1 = new FunctionDef
            {
                Signature = "public static string CStr(bool value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(bool), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((bool value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for byte input, forwarding to the byte overload of Conversion.CStr.
            var f2 = new FunctionDef
            {
                Signature = "public static string CStr(byte value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(byte), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((byte value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for char input. A single character is passed straight to
            // Conversion.CStr(char).
            var f3 = new FunctionDef
            {
                Signature = "public static string CStr(char value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(char), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((char value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for short input.
            var f4 = new FunctionDef
            {
                Signature = "public static string CStr(short value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(short), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((short value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for int input.
            var f5 = new FunctionDef
            {
                Signature = "public static string CStr(int value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(int), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((int value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for uint input. CStr has a typed uint candidate, but no ushort or sbyte
            // ones.
            var f6 = new FunctionDef
            {
                Signature = "public static string CStr(uint value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(uint), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((uint value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for long input.
            var f7 = new FunctionDef
            {
                Signature = "public static string CStr(long value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(long), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((long value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for ulong input. CStr offers a typed unsigned 64-bit path, which Hex does
            // not.
            var f8 = new FunctionDef
            {
                Signature = "public static string CStr(ulong value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(ulong), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((ulong value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for float input. It is declared before double here, the reverse of the
            // order used in Fix.
            var f9 = new FunctionDef
            {
                Signature = "public static string CStr(float value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(float), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((float value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for double input.
            var f10 = new FunctionDef
            {
                Signature = "public static string CStr(double value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(double), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((double value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for DateTime input. How the date is formatted is left entirely to
            // Conversion.CStr(DateTime).
            var f11 = new FunctionDef
            {
                Signature = "public static string CStr(DateTime value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(DateTime), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((DateTime value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Candidate for decimal input.
            var f12 = new FunctionDef
            {
                Signature = "public static string CStr(decimal value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(decimal), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((decimal value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Fallback candidate typed object, with the result still declared as string.
            var f13 = new FunctionDef
            {
                Signature = "public static string CStr(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CStr(value)),
                ResultValueType = typeof(string)
            };
            // Passes all thirteen candidates, f1 to f13, in declaration order. A candidate left
            // out of this list is never considered, even if it is declared above.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2, f3, f4, f5,
                f6, f7, f8, f9, f10, f11, f12, f13);
            // Binds the single value parameter of the chosen CStr candidate.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Turns the bound argument into the function that calls Conversion.CStr.
            var resultFunc = funcDef.Implement(args);
            // Wraps the CStr result function for the given inputType.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CSng from two candidates only, string and object, both declaring a float result.
        /// Numeric arguments have no typed candidate here, so MatchSignature decides whether they
        /// reach the object one.
        /// </summary>
        private static CompiledFunc MakeFunc_CSng(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input, calling Conversion.CSng(string) for text arguments.
            var f1 = new FunctionDef
            {
                Signature = "public static float CSng(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CSng(value)),
                ResultValueType = typeof(float)
            };
            // Candidate for object input. Any parsing or unboxing of its value is left to
            // Conversion.CSng(object).
            var f2 = new FunctionDef
            {
                Signature = "public static float CSng(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CSng(value)),
                ResultValueType = typeof(float)
            };
            // Offers the two CSng candidates in the order string, then object.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CSng parameter to the argument functions.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls the chosen Conversion.CSng overload.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as float.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CShort from a string candidate and an object candidate, both declaring a short
        /// result. It has the same two-candidate shape as CSng.
        /// </summary>
        private static CompiledFunc MakeFunc_CShort(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input, returning short.
            var f1 = new FunctionDef
            {
                Signature = "public static short CShort(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CShort(value)),
                ResultValueType = typeof(short)
            };
            // Candidate for object input, returning short.
            var f2 = new FunctionDef
            {
                Signature = "public static short CShort(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CShort(value)),
                ResultValueType = typeof(short)
            };
            // Offers the string candidate first and the object candidate second.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CShort parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CShort.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as short.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CObj from a single candidate, so MatchSignature has only one definition to choose
        /// from. The parameter is named o, and both its type and the declared result type are
        /// object.
        /// </summary>
        private static CompiledFunc MakeFunc_CObj(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // The only CObj candidate. It forwards to Conversion.CObj and declares an object
            // result.
            var f1 = new FunctionDef
            {
                Signature = "public static object CObj(object o)",
                Parameters = new List<ParameterDef>() { new("o", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object o) => Conversion.CObj(o)),
                ResultValueType = typeof(object)
            };
            // MatchSignature still runs with this one candidate, so the name and the argument
            // functions are checked in the same way as for the other builders.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1);
            // Binds the single o parameter to the argument functions.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CObj.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as object.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CLng from string and object candidates, both declaring a long result.
        /// </summary>
        private static CompiledFunc MakeFunc_CLng(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input, returning long.
            var f1 = new FunctionDef
            {
                Signature = "public static long CLng(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CLng(value)),
                ResultValueType = typeof(long)
            };
            // Candidate for object input, returning long.
            var f2 = new FunctionDef
            {
                Signature = "public static long CLng(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CLng(value)),
                ResultValueType = typeof(long)
            };
            // Offers the two CLng candidates, string first.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CLng parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CLng.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as long.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CInt from string and object candidates, both declaring an int result.
        /// </summary>
        private static CompiledFunc MakeFunc_CInt(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input, returning int.
            var f1 = new FunctionDef
            {
                Signature = "public static int CInt(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CInt(value)),
                ResultValueType = typeof(int)
            };
            // Candidate for object input, returning int.
            var f2 = new FunctionDef
            {
                Signature = "public static int CInt(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CInt(value)),
                ResultValueType = typeof(int)
            };
            // Offers the two CInt candidates, string first.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CInt parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CInt.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as int.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CDec from three candidates: string, bool and object, all declaring a decimal
        /// result. Among the two-type builders that follow Fix, only CDec adds a typed bool
        /// candidate.
        /// </summary>
        private static CompiledFunc MakeFunc_CDec(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input, returning decimal.
            var f1 = new FunctionDef
            {
                Signature = "public static decimal CDec(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CDec(value)),
                ResultValueType = typeof(decimal)
            };
            // Candidate for bool input. Its lambda binds to Conversion.CDec(bool) directly instead
            // of going through the object overload.
            var f2 = new FunctionDef
            {
                Signature = "public static decimal CDec(bool value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(bool), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((bool value) => Conversion.CDec(value)),
                ResultValueType = typeof(decimal)
            };
            // Fallback candidate typed object, returning decimal.
            var f3 = new FunctionDef
            {
                Signature = "public static decimal CDec(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CDec(value)),
                ResultValueType = typeof(decimal)
            };
            // Offers the three CDec candidates in the order string, bool, object.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2, f3);
            // Binds the chosen CDec parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls the chosen Conversion.CDec overload.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as decimal.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CDbl from string and object candidates, both declaring a double result.
        /// </summary>
        private static CompiledFunc MakeFunc_CDbl(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input, returning double.
            var f1 = new FunctionDef
            {
                Signature = "public static double CDbl(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CDbl(value)),
                ResultValueType = typeof(double)
            };
            // Candidate for object input, returning double.
            var f2 = new FunctionDef
            {
                Signature = "public static double CDbl(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CDbl(value)),
                ResultValueType = typeof(double)
            };
            // Offers the two CDbl candidates, string first.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CDbl parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CDbl.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as double.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CDate from string and object candidates, both declaring a DateTime result.
        /// </summary>
        private static CompiledFunc MakeFunc_CDate(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input. Turning the text into a DateTime is left to
            // Conversion.CDate(string).
            var f1 = new FunctionDef
            {
                Signature = "public static DateTime CDate(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CDate(value)),
                ResultValueType = typeof(DateTime)
            };
            // Candidate for object input, returning DateTime.
            var f2 = new FunctionDef
            {
                Signature = "public static DateTime CDate(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CDate(value)),
                ResultValueType = typeof(DateTime)
            };
            // Offers the two CDate candidates, string first.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CDate parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CDate.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as DateTime.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CChar from string and object candidates, both declaring a char result.
        /// </summary>
        private static CompiledFunc MakeFunc_CChar(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input. What happens for an empty or multi-character string is
            // up to Conversion.CChar(string).
            var f1 = new FunctionDef
            {
                Signature = "public static char CChar(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CChar(value)),
                ResultValueType = typeof(char)
            };
            // Candidate for object input, returning char.
            var f2 = new FunctionDef
            {
                Signature = "public static char CChar(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CChar(value)),
                ResultValueType = typeof(char)
            };
            // Offers the two CChar candidates, string first.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CChar parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CChar.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as char.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CByte from string and object candidates, both declaring a byte result.
        /// </summary>
        private static CompiledFunc MakeFunc_CByte(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input, returning byte.
            var f1 = new FunctionDef
            {
                Signature = "public static byte CByte(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CByte(value)),
                ResultValueType = typeof(byte)
            };
            // Candidate for object input, returning byte. Any range handling for values outside 0
            // to 255 is left to Conversion.CByte(object).
            var f2 = new FunctionDef
            {
                Signature = "public static byte CByte(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CByte(value)),
                ResultValueType = typeof(byte)
            };
            // Offers the two CByte candidates, string first.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CByte parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CByte.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as byte.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }

        /// <summary>
        /// Builds CBool from string and object candidates, both declaring a bool result.
        /// </summary>
        private static CompiledFunc MakeFunc_CBool(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
        {
            // Candidate for string input, returning bool.
            var f1 = new FunctionDef
            {
                Signature = "public static bool CBool(string value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(string), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((string value) => Conversion.CBool(value)),
                ResultValueType = typeof(bool)
            };
            // Candidate for object input, returning bool.
            var f2 = new FunctionDef
            {
                Signature = "public static bool CBool(object value)",
                Parameters = new List<ParameterDef>() { new("value", typeof(object), null, ParameterType.Required) },
                Implement = ExpressionCompilationHelper.Signature((object value) => Conversion.CBool(value)),
                ResultValueType = typeof(bool)
            };
            // Offers the two CBool candidates, string first.
            var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, f1, f2);
            // Binds the chosen CBool parameter.
            var args = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, true);
            // Produces the function that calls Conversion.CBool.
            var resultFunc = funcDef.Implement(args);
            // Wraps the result, which is declared as bool. This completes the last builder in the
            // file.
            return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFunc, innerCompiledFuncs, inputType);
        }
    }
}
}
