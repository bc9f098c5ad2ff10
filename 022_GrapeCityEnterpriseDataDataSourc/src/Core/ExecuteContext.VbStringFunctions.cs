/*
 * Builds compiled, callable forms of VB-style string functions for expression evaluation inside
 * the nested function context. Each static factory first describes one or more candidate overloads
 * as FunctionDef values, and each definition's Implement wraps a method of the
 * VisualBasicReplacement Strings class. Every factory then runs the same four steps in the same
 * order. It matches the call name and the compiled argument functions against the candidates,
 * binds the matched definition's parameters, calls its Implement with them, and wraps the result
 * through BuildResultFunc with the caller's input type. The factories share no state, and every
 * call builds fresh definitions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;
using Newtonsoft.Json;
using VisualBasicStrings = GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {
        private partial class ExecuteVBFunctionContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static int StrComp(string string1, string string2, CompareMethod compare = CompareMethod.Binary)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_StrComp(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Describes the single StrComp candidate. Three things must agree position by
                // position: the ParameterDef list, the type arguments of Signature and
                // ResultValueType. Here string, string and CompareMethod map to the three entries
                // in order, and the last type argument, int, is the result type. StrComp is the
                // only definition in this file that calls ConfigNullValueStrategy. Both of its
                // string parameters allow a null value, with defaultNullValueIsDBNull set to
                // false. The compare parameter is optional with declared default
                // CompareMethod.Binary, so a call StrComp(a, b) relies on that default.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static int StrComp(string string1, string string2, CompareMethod compare = CompareMethod.Binary)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("string1", typeof(string), null, ParameterType.Required)
                            .ConfigNullValueStrategy(allowNullValue: true, defaultNullValueIsDBNull: false),
                        new ParameterDef("string2", typeof(string), null, ParameterType.Required)
                            .ConfigNullValueStrategy(allowNullValue: true, defaultNullValueIsDBNull: false),
                        new ParameterDef("compare", typeof(CompareMethod), CompareMethod.Binary, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, CompareMethod, int>(VisualBasicStrings.StrComp),
                    ResultValueType = typeof(int),
                };
        
                // Compares funcName and the already compiled argument functions with the candidate
                // definition. The returned object is then treated as the chosen definition: its
                // Parameters and Implement, not funcDef's directly, drive the next three steps.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                // Binds the matched definition's parameters to the inner compiled argument
                // functions. This has to come after matching, because the parameter list is read
                // from the matched result.
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                // Calls the matched definition's Implement delegate with the bound parameters.
                // This produces the argument-driven evaluator that BuildResultFunc wraps in the
                // next step.
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                // Wraps the evaluator into the CompiledFunc handed back to the caller. It passes
                // along the matched definition, the same inner argument functions used for binding
                // and the caller's inputType.
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                // Nothing is cached. Each call to this factory builds a new FunctionDef and a new
                // CompiledFunc.
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string[] Split(string expression, string delimiter = " ", int limit = -1, CompareMethod compare = CompareMethod.Binary)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_Split(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Split declares one required parameter and three optional ones. The declared
                // defaults are a single space for delimiter, -1 for limit and CompareMethod.Binary
                // for compare, the same values written in the Signature text, so the two places
                // are kept in step. The result is string[], so both ResultValueType and the last
                // Signature type argument are string[]. A call Split(s) supplies only expression,
                // and the other three rely on their declared defaults.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string[] Split(string expression, string delimiter = \" \", int limit = -1, CompareMethod compare = CompareMethod.Binary)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(string), null, ParameterType.Required),
                        new ParameterDef("delimiter", typeof(string), " ", ParameterType.Optional),
                        new ParameterDef("limit", typeof(int), -1, ParameterType.Optional),
                        new ParameterDef("compare", typeof(CompareMethod), CompareMethod.Binary, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, int, CompareMethod, string[]>(VisualBasicStrings.Split),
                    ResultValueType = typeof(string[]),
                };
        
                // Only one candidate is offered here, so there is no overload choice. Matching
                // only checks the call against this four-parameter definition.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                // Implement returns the evaluator for the bound arguments; the string[] it yields
                // is left to BuildResultFunc to wrap.
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string Space(int number)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_Space(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Space takes one required int and returns a string, so the definition wraps
                // VisualBasicStrings.Space through Signature<int, string>. Every required
                // parameter in this file carries null as its default value. Only the optional ones
                // carry a real default, such as a space, 1, -1 or CompareMethod.Binary.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string Space(int number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, string>(VisualBasicStrings.Space),
                    ResultValueType = typeof(string),
                };
        
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                // The parameter list bound here holds one entry, the int count. It comes from the
                // matched definition, the same object whose Implement is called next.
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string RTrim(string str)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_RTrim(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // One required string parameter in, string out. This definition has the same shape
                // as the LTrim one further down; only the wrapped method differs.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string RTrim(string str)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("str", typeof(string), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(VisualBasicStrings.RTrim),
                    ResultValueType = typeof(string),
                };
        
                // A single candidate again, so the match either yields this definition or the call
                // does not fit it.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string RSet(string source, int length)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_RSet(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // RSet has two required parameters, the source string and the int length, in that
                // order. Signature<string, int, string> lists them in the same order, followed by
                // the string result. Reordering the ParameterDef entries without reordering the
                // type arguments would break that position-by-position agreement.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string RSet(string source, int length)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("source", typeof(string), null, ParameterType.Required),
                        new ParameterDef("length", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(VisualBasicStrings.RSet),
                    ResultValueType = typeof(string),
                };
        
                // Same match, bind, implement and wrap sequence as the other single-candidate
                // factories; only the definition passed in differs.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string Right(string str, int length)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_Right(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Right has the same shape as RSet and Left: a required string, then a required
                // int length, with a string result. Only the wrapped VisualBasicStrings method
                // differs.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string Right(string str, int length)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("str", typeof(string), null, ParameterType.Required),
                        new ParameterDef("length", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(VisualBasicStrings.Right),
                    ResultValueType = typeof(string),
                };
        
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                // Produces the evaluator from the bound string and length parameters through the
                // Implement taken from the matched definition.
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string Replace(string expression, string find, string replacement, int start = 1, int count = -1, CompareMethod compare = CompareMethod.Binary)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_Replace(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Replace declares six parameters. Expression, find and replacement are required;
                // start, count and compare are optional, with declared defaults 1, -1 and
                // CompareMethod.Binary. A call Replace(s, "x", "y") gives three arguments, and the
                // declared defaults cover the other three. Replace(s, "x", "y", 2) overrides start
                // only. Signature has seven type arguments: the six parameter types in order, then
                // the string result.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string Replace(string expression, string find, string replacement, int start = 1, int count = -1, CompareMethod compare = CompareMethod.Binary)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(string), null, ParameterType.Required),
                        new ParameterDef("find", typeof(string), null, ParameterType.Required),
                        new ParameterDef("replacement", typeof(string), null, ParameterType.Required),
                        new ParameterDef("start", typeof(int), 1, ParameterType.Optional),
                        new ParameterDef("count", typeof(int), -1, ParameterType.Optional),
                        new ParameterDef("compare", typeof(CompareMethod), CompareMethod.Binary, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, string, int, int, CompareMethod, string>(VisualBasicStrings.Replace),
                    ResultValueType = typeof(string),
                };
        
                // The longest single-candidate parameter list in this file goes to matching. The
                // optional tail of start, count and compare is what lets calls with fewer than six
                // arguments describe the same definition.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string Mid(string str, int start)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static string Mid(string str, int start, int Length)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_Mid(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // First Mid candidate, with a required string and a required start and no length.
                // Both Mid candidates wrap the same overloaded VisualBasicStrings.Mid method
                // group. The explicit type arguments on Signature are what let the compiler pick
                // the two-parameter overload here and the three-parameter one in func2.
                var func1 = new FunctionDef()
                {
                    Signature = "public static string Mid(string str, int start)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("str", typeof(string), null, ParameterType.Required),
                        new ParameterDef("start", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(VisualBasicStrings.Mid),
                    ResultValueType = typeof(string),
                };
                // Second Mid candidate, which adds a required Length. It is declared as a separate
                // definition rather than as an optional parameter on func1, so the two-argument
                // and three-argument forms each wrap their own overload.
                var func2 = new FunctionDef()
                {
                    Signature = "public static string Mid(string str, int start, int Length)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("str", typeof(string), null, ParameterType.Required),
                        new ParameterDef("start", typeof(int), null, ParameterType.Required),
                        new ParameterDef("Length", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, int, string>(VisualBasicStrings.Mid),
                    ResultValueType = typeof(string),
                };
        
                // Both candidates go to MatchSignature together, and the choice between them is
                // made there from funcName and the compiled arguments. In this file, func1
                // declares two parameters and func2 declares three, and that is the only
                // difference between them.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1, func2);
        
                // Binding uses whichever Mid candidate was matched, so the bound list has two or
                // three entries depending on that choice.
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string LTrim(string str)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_LTrim(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Has the same shape as RTrim: one required string in, string out, here wrapping
                // VisualBasicStrings.LTrim.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string LTrim(string str)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("str", typeof(string), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(VisualBasicStrings.LTrim),
                    ResultValueType = typeof(string),
                };
        
                // Matching against the single LTrim candidate; the later steps all read from the
                // object returned here.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string LSet(string source, int length)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_LSet(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // LSet has the same two required parameters as RSet, the source string and then
                // the int length, with a string result, wrapping VisualBasicStrings.LSet.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string LSet(string source, int length)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("source", typeof(string), null, ParameterType.Required),
                        new ParameterDef("length", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(VisualBasicStrings.LSet),
                    ResultValueType = typeof(string),
                };
        
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                // The Implement call turns the bound source and length parameters into the
                // evaluator that is wrapped next.
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static int Len(bool expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(sbyte expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(byte expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(short expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(ushort expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(int expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(uint expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(long expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(ulong expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(decimal expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(float expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(double expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(DateTime expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(char expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(string expression)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static int Len(object expression)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_Len(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // First of sixteen Len candidates, one for each argument type: bool, sbyte, byte,
                // short, ushort, int, uint, long, ulong, decimal, float, double, DateTime, char,
                // string and object. Every candidate has one required parameter named expression
                // and returns int. They differ only in the parameter type, and each Signature<T,
                // int> selects the Len overload for that T from the method group.
                var func1 = new FunctionDef()
                {
                    Signature = "public static int Len(bool expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(bool), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<bool, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func2 = new FunctionDef()
                {
                    Signature = "public static int Len(sbyte expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(sbyte), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<sbyte, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func3 = new FunctionDef()
                {
                    Signature = "public static int Len(byte expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(byte), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<byte, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func4 = new FunctionDef()
                {
                    Signature = "public static int Len(short expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(short), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<short, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func5 = new FunctionDef()
                {
                    Signature = "public static int Len(ushort expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(ushort), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<ushort, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func6 = new FunctionDef()
                {
                    Signature = "public static int Len(int expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func7 = new FunctionDef()
                {
                    Signature = "public static int Len(uint expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(uint), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<uint, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func8 = new FunctionDef()
                {
                    Signature = "public static int Len(long expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(long), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<long, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func9 = new FunctionDef()
                {
                    Signature = "public static int Len(ulong expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(ulong), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<ulong, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func10 = new FunctionDef()
                {
                    Signature = "public static int Len(decimal expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(decimal), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func11 = new FunctionDef()
                {
                    Signature = "public static int Len(float expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(float), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<float, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func12 = new FunctionDef()
                {
                    Signature = "public static int Len(double expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(double), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                // The DateTime candidate follows the same pattern, with the parameter type, the
                // first Signature type argument and the wrapped overload all being DateTime.
                var func13 = new FunctionDef()
                {
                    Signature = "public static int Len(DateTime expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(DateTime), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<DateTime, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                var func14 = new FunctionDef()
                {
                    Signature = "public static int Len(char expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(char), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<char, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                // The string candidate, like the other fifteen Len candidates, declares no
                // null-value configuration, unlike the string parameters of StrComp.
                var func15 = new FunctionDef()
                {
                    Signature = "public static int Len(string expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(string), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
                // func16 takes object, a type that every other candidate's parameter type also
                // converts to. Which candidate is chosen when more than one fits is decided inside
                // MatchSignature, not by anything in this method.
                var func16 = new FunctionDef()
                {
                    Signature = "public static int Len(object expression)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(object), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, int>(VisualBasicStrings.Len),
                    ResultValueType = typeof(int),
                };
        
                // All sixteen candidates are passed in the order they are declared. Adding a Len
                // overload needs both a new FunctionDef and a new entry in this argument list; a
                // definition that is not listed here is never offered for matching.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1, func2, func3, func4, func5, func6, func7, func8, func9, func10, func11, func12, func13, func14, func15, func16);
        
                // Whatever the argument type, the matched Len candidate has exactly one parameter,
                // so binding produces a single entry.
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                // Every Len candidate has ResultValueType int, so the wrapped function's result
                // type does not depend on which candidate matched.
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string Left(string str, int length)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_Left(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Left has the same shape as Right: a required string, then a required int length,
                // with a string result. Only the wrapped method differs.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static string Left(string str, int length)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("str", typeof(string), null, ParameterType.Required),
                        new ParameterDef("length", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(VisualBasicStrings.Left),
                    ResultValueType = typeof(string),
                };
        
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                // Calls Implement from the matched Left definition with the bound string and
                // length parameters.
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string LCase(string value)]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static char LCase(char value)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_LCase(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // First LCase candidate, mapping string to string. Its counterpart, func2, maps
                // char to char. The two differ in both parameter type and result type, so
                // ResultValueType is not fixed for the name LCase.
                var func1 = new FunctionDef()
                {
                    Signature = "public static string LCase(string value)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(VisualBasicStrings.LCase),
                    ResultValueType = typeof(string),
                };
                // The char candidate sets ResultValueType to typeof(char), and the last Signature
                // type argument is char, which picks the char overload of
                // VisualBasicStrings.LCase.
                var func2 = new FunctionDef()
                {
                    Signature = "public static char LCase(char value)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("value", typeof(char), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<char, char>(VisualBasicStrings.LCase),
                    ResultValueType = typeof(char),
                };
        
                // The definition returned here carries the matched candidate's ResultValueType,
                // string for func1 or char for func2, and that definition is what BuildResultFunc
                // receives.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1, func2);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static string Join(string[] sourceArray, string delimiter = " ")]]>
            /// </code>
            /// and
            /// <code>
            /// <![CDATA[public static string Join(object[] sourceArray, string delimiter = " ")]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_Join(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The two Join candidates share an optional delimiter with a declared default of a
                // single space. They differ only in the array type of sourceArray: string[] here
                // and object[] in func2.
                var func1 = new FunctionDef()
                {
                    Signature = "public static string Join(string[] sourceArray, string delimiter = \" \")",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("sourceArray", typeof(string[]), null, ParameterType.Required),
                        new ParameterDef("delimiter", typeof(string), " ", ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string[], string, string>(VisualBasicStrings.Join),
                    ResultValueType = typeof(string),
                };
                // The object[] candidate pairs Signature<object[], string, string> with its
                // ParameterDef list, which selects the object[] overload of
                // VisualBasicStrings.Join.
                var func2 = new FunctionDef()
                {
                    Signature = "public static string Join(object[] sourceArray, string delimiter = \" \")",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("sourceArray", typeof(object[]), null, ParameterType.Required),
                        new ParameterDef("delimiter", typeof(string), " ", ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object[], string, string>(VisualBasicStrings.Join),
                    ResultValueType = typeof(string),
                };
        
                // Both Join candidates are offered together; the choice is made inside
                // MatchSignature based on the compiled argument functions.
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1, func2);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static int InStrRev(string stringCheck, string stringMatch, int start = -1, CompareMethod compare = CompareMethod.Binary)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_InStrRev(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // InStrRev declares two required strings, then start with a declared default of -1
                // and compare with a declared default of CompareMethod.Binary. Replace, by
                // contrast, declares start with a default of 1. Signature lists string, string,
                // int and CompareMethod, followed by the int result.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static int InStrRev(string stringCheck, string stringMatch, int start = -1, CompareMethod compare = CompareMethod.Binary)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("stringCheck", typeof(string), null, ParameterType.Required),
                        new ParameterDef("stringMatch", typeof(string), null, ParameterType.Required),
                        new ParameterDef("start", typeof(int), -1, ParameterType.Optional),
                        new ParameterDef("compare", typeof(CompareMethod), CompareMethod.Binary, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, int, CompareMethod, int>(VisualBasicStrings.InStrRev),
                    ResultValueType = typeof(int),
                };
        
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                // The bound list here can cover two, three or four declared parameters, and the
                // optional start and compare carry their declared defaults in the definition.
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static int InStr(string string1, string string2, CompareMethod compare = CompareMethod.Binary)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_InStr(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // InStr is declared in one form only: two required strings and an optional
                // compare, with no start-position parameter. It has the same parameter shape as
                // StrComp, but its string parameters do not call ConfigNullValueStrategy.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static int InStr(string string1, string string2, CompareMethod compare = CompareMethod.Binary)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("string1", typeof(string), null, ParameterType.Required),
                        new ParameterDef("string2", typeof(string), null, ParameterType.Required),
                        new ParameterDef("compare", typeof(CompareMethod), CompareMethod.Binary, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, CompareMethod, int>(VisualBasicStrings.InStr),
                    ResultValueType = typeof(int),
                };
        
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                // Produces the int-returning evaluator from the matched InStr definition's
                // Implement.
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                return getFuncResult;
            }
        
            /// <summary>
            /// 实现：
            /// <code>
            /// <![CDATA[public static char GetChar(string str, int Index)]]>
            /// </code>
            /// </summary>
            private static CompiledFunc MakeFunc_GetChar(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // GetChar returns a char, so ResultValueType is typeof(char) and the last
                // Signature type argument is char. Index is a required int placed after str,
                // matching the order of the type arguments.
                var funcDef = new FunctionDef()
                {
                    Signature = "public static char GetChar(string str, int Index)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("str", typeof(string), null, ParameterType.Required),
                        new ParameterDef("Index", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, char>(VisualBasicStrings.GetChar),
                    ResultValueType = typeof(char),
                };
        
                var funcDefOrUnknownFuncException = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, funcDef);
        
                var funcParameters = ExpressionCompilationHelper.BindParameters(funcDefOrUnknownFuncException.Parameters, innerCompiledFuncs, true);
        
                var getFuncResultByArgs = funcDefOrUnknownFuncException.Implement(funcParameters);
        
                var getFuncResult = ExpressionCompilationHelper.BuildResultFunc(funcDefOrUnknownFuncException, getFuncResultByArgs, innerCompiledFuncs, inputType);
        
                // Returns the freshly built CompiledFunc. Like every factory in this file, it
                // keeps no reference to the definition after returning.
                return getFuncResult;
            }
        }
    }
}
