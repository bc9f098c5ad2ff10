/*
 * Builds compiled functions that expose Visual Basic-style string and conversion routines, taken
 * from the Strings and Conversion classes of the VisualBasicReplacement namespace, to the SQL
 * expression executor. Each private static MakeFunc_ method describes one or more overloads as
 * FunctionDef values, each holding a signature text, a parameter list with defaults, a typed
 * delegate to the runtime routine and a result type. The same four steps then run in order:
 * MatchSignature picks one candidate for the call name and argument funcs, BindParameters pairs
 * that candidate's parameters with the argument funcs, Implement turns the bound arguments into a
 * body, and BuildResultFunc wraps that body into the returned CompiledFunc. The methods are static
 * and share no state; all they use arrives through their three arguments.
 */
using GrapeCity.Enterprise.Data.VisualBasicReplacement;
using System.Collections.Generic;
using System;


namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    partial class ExecuteContext<TSourceRow>
    {
        partial class ExecuteVBFunctionContext : ExecuteContextBase<TSourceRow>
        {
            #region Strings.cs
            #region Strings.FormatPercent
            /// <summary>
            /// Produces the compiled form of a FormatPercent call. innerCompiledFuncs is what
            /// BindParameters maps onto the declared parameters, funcName is forwarded to
            /// MatchSignature, and inputType is passed through unchanged to BuildResultFunc. There
            /// is a single candidate definition here, so MatchSignature has only func1 to offer.
            /// </summary>
            private static CompiledFunc MakeFunc_FormatPercent(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The signature text describes the exposed overload, while binding works from the
                // ParameterDef list below. A change to names, types or defaults in one of them
                // needs the same change in the other to keep the two consistent.
                string signature = "public static string FormatPercent(object expression, int numDigitsAfterDecimal = -1, TriState includeLeadingDigit = TriState.UseDefault, TriState useParensForNegativeNumbers = TriState.UseDefault, TriState groupDigits = TriState.UseDefault)";
                // Only expression is required. The four optional parameters default to -1 digits
                // after the decimal and TriState.UseDefault for the three switches, the same
                // values written in the signature string. The type arguments given to Signature
                // fix the delegate type, which is what selects the matching overload of
                // Strings.FormatPercent from its method group. The last type argument must agree
                // with ResultValueType.
                var func1 = new FunctionDef
                {
                    Signature = signature,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("expression", typeof(object), null,  ParameterType.Required),
                        new ParameterDef("numDigitsAfterDecimal",typeof(int),-1,  ParameterType.Optional),
                        new ParameterDef("inCludeLeadingDigit",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional),
                        new ParameterDef("useParensForNegativeNumbers",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional),
                        new ParameterDef("groupDigits",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional)},
                    Implement = ExpressionCompilationHelper.Signature<object, int, TriState, TriState, TriState, string>(Strings.FormatPercent),
                    ResultValueType = typeof(string)

                };

                // Every later step reads from the returned definition rather than from func1. That
                // lets the same tail code serve the methods that offer several candidates.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1);
                // Binding must follow MatchSignature because it needs the chosen definition's
                // parameter list. For a call that passes only expression, the four optional
                // ParameterDefs in that list still carry -1, UseDefault, UseDefault and
                // UseDefault.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // Implement is the delegate produced by Signature; applying it to the bound
                // argument funcs yields the body built around Strings.FormatPercent.
                var body = func.Implement(argFuncs);
                // The chosen definition, the body, the original argument funcs and inputType are
                // combined here into the CompiledFunc handed back to the caller.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.FormatNumber
            /// <summary>
            /// Compiles a FormatNumber call by the same steps as FormatPercent, with one candidate
            /// definition.
            /// </summary>
            private static CompiledFunc MakeFunc_FormatNumber(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The parameter layout and defaults match FormatPercent; only the routine behind
                // the delegate differs.
                string signature = "public static string FormatNumber(object expression, int numDigitsAfterDecimal = -1, TriState includeLeadingDigit = TriState.UseDefault, TriState useParensForNegativeNumbers = TriState.UseDefault, TriState groupDigits = TriState.UseDefault)";
                // expression is the sole required parameter. numDigitsAfterDecimal defaults to -1
                // and each TriState switch defaults to UseDefault. The five type arguments to
                // Signature pick the Strings.FormatNumber overload with exactly these parameter
                // types and a string result.
                var func1 = new FunctionDef
                {
                    Signature = signature,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("expression", typeof(object), null,  ParameterType.Required),
                        new ParameterDef("numDigitsAfterDecimal",typeof(int),-1,  ParameterType.Optional),
                        new ParameterDef("inCludeLeadingDigit",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional),
                        new ParameterDef("useParensForNegativeNumbers",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional),
                        new ParameterDef("groupDigits",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional)},
                    Implement = ExpressionCompilationHelper.Signature<object, int, TriState, TriState, TriState, string>(Strings.FormatNumber),
                    ResultValueType = typeof(string)

                };

                // With one candidate, the returned definition is the only one offered.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1);
                // Arguments are bound against the chosen definition's five parameters, so the
                // optional ones keep their declared defaults in that list.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // Builds the body from the bound argument funcs using the delegate that wraps
                // Strings.FormatNumber.
                var body = func.Implement(argFuncs);
                // Wraps the body together with inputType into the returned CompiledFunc.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.FormatDateTime
            /// <summary>
            /// Compiles a FormatDateTime call. The one candidate takes a DateTime rather than
            /// object, so the expression argument is declared with a concrete type here.
            /// </summary>
            private static CompiledFunc MakeFunc_FormatDateTime(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The second parameter is a DateFormat value that defaults to GeneralDate, as the
                // ParameterDef list below also states.
                string signature = "public static string FormatDateTime(DateTime expression, DateFormat namedFormat = DateFormat.GeneralDate)";
                // Two parameters: a required DateTime expression and an optional namedFormat
                // defaulting to DateFormat.GeneralDate. Signature<DateTime, DateFormat, string>
                // fixes which Strings.FormatDateTime overload the delegate binds to.
                var func1 = new FunctionDef
                {
                    Signature = signature,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("expression", typeof(DateTime), null,  ParameterType.Required),
                        new ParameterDef("namedFormat",typeof(DateFormat),DateFormat.GeneralDate ,  ParameterType.Optional)
                    },
                    Implement = ExpressionCompilationHelper.Signature<DateTime, DateFormat, string>(Strings.FormatDateTime),
                    ResultValueType = typeof(string)

                };

                // Selection runs over the single candidate func1.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1);
                // Binding uses the chosen definition, so the DateTime and DateFormat parameter
                // types come from func1.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The body is produced from the bound arguments by the delegate over
                // Strings.FormatDateTime.
                var body = func.Implement(argFuncs);
                // The final CompiledFunc is assembled from the definition, body, argument funcs
                // and inputType.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.FormatCurrency
            /// <summary>
            /// Compiles a FormatCurrency call; the parameter shape and defaults are the same as
            /// FormatNumber and FormatPercent.
            /// </summary>
            private static CompiledFunc MakeFunc_FormatCurrency(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Parameter names in this signature text are capitalised; the ParameterDef list
                // below spells them its own way, and binding works from that list.
                string signature = "public static string FormatCurrency(object Expression, int NumDigitsAfterDecimal = -1, TriState IncludeLeadingDigit = TriState.UseDefault, TriState UseParensForNegativeNumbers = TriState.UseDefault, TriState GroupDigits = TriState.UseDefault)";
                // Expression is required. NumDigitsAfterDecimal defaults to -1 and the three
                // TriState switches default to UseDefault. The Signature type arguments select the
                // five-parameter Strings.FormatCurrency overload returning string.
                var func1 = new FunctionDef
                {
                    Signature = signature,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("Expression", typeof(object), null,  ParameterType.Required),
                        new ParameterDef("NumDigitsAfterDecimal",typeof(int),-1,  ParameterType.Optional),
                        new ParameterDef("InCludeLeadingDigit",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional),
                        new ParameterDef("UseParensForNegativeNumbers",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional),
                        new ParameterDef("GroupDigits",typeof(TriState),TriState.UseDefault ,  ParameterType.Optional)},
                    Implement = ExpressionCompilationHelper.Signature<object, int, TriState, TriState, TriState, string>(Strings.FormatCurrency),
                    ResultValueType = typeof(string)

                };

                // One candidate, so the returned definition is the one just built.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1);
                // The optional entries of the chosen definition keep their declared defaults when
                // only Expression is supplied.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The body comes from applying the delegate over Strings.FormatCurrency to the
                // bound argument funcs.
                var body = func.Implement(argFuncs);
                // Returns the wrapped result, with inputType passed through unchanged.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.Format
            /// <summary>
            /// Compiles a Format call with one candidate: an object expression plus an optional
            /// string style.
            /// </summary>
            private static CompiledFunc MakeFunc_Format(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The escaped quotes are part of the C# string literal that holds the signature
                // text.
                string signature = "public static string Format(object expression, string style = \"\")";
                // expression is required. style is optional, and its default is the same string
                // literal written in the signature. Signature<object, string, string> selects the
                // Strings.Format overload taking an object and a string.
                var func1 = new FunctionDef
                {
                    Signature = signature,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("expression", typeof(object), null,  ParameterType.Required),
                        new ParameterDef("style",typeof(string),"" ,  ParameterType.Optional)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, string, string>(Strings.Format),
                    ResultValueType = typeof(string)

                };

                // Only func1 is offered for selection.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1);
                // Binds the arguments against the chosen definition's two parameters.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The delegate over Strings.Format produces the body from the bound arguments.
                var body = func.Implement(argFuncs);
                // Builds and returns the final CompiledFunc.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.Filter
            /// <summary>
            /// Compiles a Filter call. Two candidates are offered, identical except that source is
            /// string[] in one and object[] in the other, and both return string[].
            /// </summary>
            private static CompiledFunc MakeFunc_Filter(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {

                // The string[] source form is the first candidate passed to MatchSignature.
                string signature1 = "public static string[] Filter(string[] source, string match, bool include = true, CompareMethod compare = CompareMethod.Binary)";
                // source and match are both required. include defaults to true and compare
                // defaults to CompareMethod.Binary. The string[] first type argument makes
                // Signature bind to the Strings.Filter overload that takes a string array.
                var func1 = new FunctionDef
                {
                    Signature = signature1,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("source", typeof(string[]), null,  ParameterType.Required),
                        new ParameterDef("match", typeof(string),null,  ParameterType.Required),
                        new ParameterDef("include",typeof(bool),true ,  ParameterType.Optional),
                        new ParameterDef("compare",typeof(CompareMethod),CompareMethod.Binary ,  ParameterType.Optional)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string[], string, bool, CompareMethod, string[]>(Strings.Filter),
                    ResultValueType = typeof(string[])

                };

                // The object[] source form is the second candidate, and it keeps the same defaults
                // for include and compare.
                string signature2 = "public static string[] Filter(object[] source, string match, bool include = true, CompareMethod compare = CompareMethod.Binary)";
                // Apart from the object[] type on source, this definition repeats func1. The
                // differing first type argument to Signature is what makes its delegate refer to
                // the object[] overload of Strings.Filter.
                var func2 = new FunctionDef
                {
                    Signature = signature2,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("source", typeof(object[]), null,  ParameterType.Required),
                        new ParameterDef("match", typeof(string),null,  ParameterType.Required),
                        new ParameterDef("include",typeof(bool),true ,  ParameterType.Optional),
                        new ParameterDef("compare",typeof(CompareMethod), CompareMethod.Binary,  ParameterType.Optional)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object[], string, bool, CompareMethod, string[]>(Strings.Filter),
                    ResultValueType = typeof(string[])
                };


                // Both candidates are handed over in the order func1, func2. Every later step uses
                // whichever one comes back, including its source parameter type and its delegate.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1, func2);
                // The source parameter type used in binding comes from the chosen candidate, so it
                // is either string[] or object[].
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // Builds the body through the chosen candidate's delegate, which refers to a
                // different Strings.Filter overload for each candidate.
                var body = func.Implement(argFuncs);
                // Both candidates declare string[] as ResultValueType, so the wrapped result has
                // the same declared type whichever one was chosen.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.ChrW
            /// <summary>
            /// Compiles a ChrW call with one candidate: an int code in, a char out.
            /// </summary>
            private static CompiledFunc MakeFunc_ChrW(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Single required parameter and no optional ones.
                string signature = "public static char ChrW(int charCode)";
                // Required parameters carry null in the default slot of ParameterDef, as in the
                // other definitions here. Signature<int, char> ties the delegate to the int
                // overload of Strings.ChrW.
                var func1 = new FunctionDef
                {
                    Signature = signature,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("charCode", typeof(int), null,  ParameterType.Required)},
                    Implement = ExpressionCompilationHelper.Signature<int, char>(Strings.ChrW),
                    ResultValueType = typeof(char)
                };

                // Only func1 is offered.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1);
                // Binds the single charCode argument.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The delegate over Strings.ChrW turns the bound argument into the body.
                var body = func.Implement(argFuncs);
                // The result is declared as char through ResultValueType.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.Chr
            /// <summary>
            /// Compiles a Chr call; its layout is the same as ChrW apart from the routine behind
            /// the delegate.
            /// </summary>
            private static CompiledFunc MakeFunc_Chr(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Single required int parameter with a char result.
                string signature = "public static char Chr(int charCode)";
                // Signature<int, char> picks the int overload of Strings.Chr.
                var func1 = new FunctionDef
                {
                    Signature = signature,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("charCode", typeof(int), null,  ParameterType.Required)},
                    Implement = ExpressionCompilationHelper.Signature<int, char>(Strings.Chr),
                    ResultValueType = typeof(char)
                };

                // One candidate, so selection returns func1.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1);
                // Binds charCode from the argument funcs.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The body is built by the delegate over Strings.Chr.
                var body = func.Implement(argFuncs);
                // Wraps the body and returns it with a char result type.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.AscW
            /// <summary>
            /// Compiles an AscW call. Two candidates are offered, taking either a char or a string,
            /// and both return int.
            /// </summary>
            private static CompiledFunc MakeFunc_AscW(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The char overload is the first candidate.
                string signature1 = "public static int AscW(char String)";
                // The ParameterDef name here differs from the name in the signature text; binding
                // uses this list. Signature<char, int> selects the char overload of Strings.AscW.
                var func1 = new FunctionDef
                {
                    Signature = signature1,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("char", typeof(char), null,  ParameterType.Required)},
                    Implement = ExpressionCompilationHelper.Signature<char, int>(Strings.AscW),
                    ResultValueType = typeof(int)
                };

                // The string overload is the second candidate.
                string signature2 = "public static int AscW(string String)";
                // Signature<string, int> makes this delegate refer to the string overload of
                // Strings.AscW.
                var func2 = new FunctionDef
                {
                    Signature = signature2,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("String", typeof(string), null,  ParameterType.Required)},
                    Implement = ExpressionCompilationHelper.Signature<string, int>(Strings.AscW),
                    ResultValueType = typeof(int)
                };


                // The candidates are passed in the order char, then string. The returned
                // definition decides which Strings.AscW overload the body uses.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1, func2);
                // The parameter type used in binding comes from the chosen candidate, so it is
                // either char or string.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // Builds the body through the chosen candidate's delegate.
                var body = func.Implement(argFuncs);
                // Both candidates declare int as ResultValueType, so the wrapped result type does
                // not depend on the choice.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Strings.Asc
            /// <summary>
            /// Compiles an Asc call. It mirrors AscW, with char and string candidates that both
            /// return int.
            /// </summary>
            private static CompiledFunc MakeFunc_Asc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The char overload is offered first.
                string signature1 = "public static int Asc(char String)";
                // Signature<char, int> binds the delegate to the char overload of Strings.Asc.
                var func1 = new FunctionDef
                {
                    Signature = signature1,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("char", typeof(char), null,  ParameterType.Required)},
                    Implement = ExpressionCompilationHelper.Signature<char, int>(Strings.Asc),
                    ResultValueType = typeof(int)
                };

                // The string overload is offered second.
                string signature2 = "public static int Asc(string String)";
                // Signature<string, int> binds the delegate to the string overload of Strings.Asc.
                var func2 = new FunctionDef
                {
                    Signature = signature2,
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("String", typeof(string), null,  ParameterType.Required)},
                    Implement = ExpressionCompilationHelper.Signature<string, int>(Strings.Asc),
                    ResultValueType = typeof(int)
                };


                // Selection is made between the two Asc candidates in the order char, then string.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1, func2);
                // Binds the single argument using the chosen candidate's parameter type.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The chosen candidate's delegate produces the body.
                var body = func.Implement(argFuncs);
                // Returns the wrapped CompiledFunc.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #endregion

            #region Conversion.cs
            #region Conversion.Val
            /// <summary>
            /// Compiles a Val call from three candidates whose result types differ. A string or
            /// object argument yields double, while a char argument yields int, so the declared
            /// type of the result depends on which candidate MatchSignature returns.
            /// </summary>
            private static CompiledFunc MakeFunc_Val(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                #region double
                // The string form is the first candidate and returns double.
                string signature1 = "public static double Val(string inputStr)";
                // Signature<string, double> selects the string overload of Conversion.Val.
                var func1 = new FunctionDef
                {
                    Signature = signature1,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("inputStr", typeof(string), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, double>(Conversion.Val),
                    ResultValueType = typeof(double)
                };
                #endregion


                #region int
                // The char form is the second candidate; unlike the other two it returns int.
                string signature2 = "public static int Val(char expression)";
                // Signature<char, int> selects the char overload of Conversion.Val, and
                // ResultValueType must stay int to match it.
                var func2 = new FunctionDef
                {
                    Signature = signature2,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(char), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<char, int>(Conversion.Val),
                    ResultValueType = typeof(int)
                };
                #endregion



                #region object
                // The object form is the third candidate and returns double.
                string signature3 = "public static double Val(object expression)";
                // Signature<object, double> selects the object overload of Conversion.Val.
                var func3 = new FunctionDef
                {
                    Signature = signature3,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("expression", typeof(object), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, double>(Conversion.Val),
                    ResultValueType = typeof(double)
                };
                #endregion



                // Candidates are offered in the order string, char, object. The chosen one's
                // ResultValueType then flows into BuildResultFunc, so it decides whether the
                // compiled Val is typed double or int.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1, func2, func3);
                // Binds the single argument using the chosen candidate's parameter type.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // Builds the body from the delegate of the chosen Conversion.Val overload.
                var body = func.Implement(argFuncs);
                // Wraps the body; the chosen definition carries the result type into the returned
                // func.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Conversion.Str
            /// <summary>
            /// Compiles a Str call with a single object-typed candidate returning string.
            /// </summary>
            private static CompiledFunc MakeFunc_Str(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Takes any value as object and returns a string.
                string signature = "public static string Str(object number)";
                // Signature<object, string> ties the delegate to the object overload of
                // Conversion.Str.
                var func1 = new FunctionDef
                {
                    Signature = signature,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(object), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, string>(Conversion.Str),
                    ResultValueType = typeof(string)
                };

                // One candidate, so func1 is returned.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, func1);
                // Binds the number argument.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The delegate over Conversion.Str produces the body.
                var body = func.Implement(argFuncs);
                // Returns the wrapped string-typed CompiledFunc.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Conversion.Oct
            /// <summary>
            /// Compiles an Oct call from nine candidates: one for each integer width, signed and
            /// unsigned, from 8 to 64 bits, plus an object form. Every candidate returns string, so
            /// the result type is the same whichever one is chosen.
            /// </summary>
            private static CompiledFunc MakeFunc_Oct(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                #region string
                // sbyte is the first candidate.
                string signature1 = "public static string Oct(sbyte number)";
                // Each Oct definition differs only in the parameter type and the matching first
                // type argument to Signature, which selects that overload of Conversion.Oct.
                var func1 = new FunctionDef
                {
                    Signature = signature1,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(sbyte), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<sbyte, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion


                #region string
                // byte candidate.
                string signature2 = "public static string Oct(byte number)";
                // Signature<byte, string> picks the byte overload.
                var func2 = new FunctionDef
                {
                    Signature = signature2,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(byte), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<byte, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion


                #region string
                // short candidate.
                string signature3 = "public static string Oct(short number)";
                // Signature<short, string> picks the short overload.
                var func3 = new FunctionDef
                {
                    Signature = signature3,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(short), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<short, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion


                #region string
                // ushort candidate.
                string signature4 = "public static string Oct(ushort number)";
                // Signature<ushort, string> picks the ushort overload.
                var func4 = new FunctionDef
                {
                    Signature = signature4,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(ushort), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<ushort, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion

                #region string
                // int candidate.
                string signature5 = "public static string Oct(int number)";
                // Signature<int, string> picks the int overload.
                var func5 = new FunctionDef
                {
                    Signature = signature5,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(int), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion


                #region string
                // uint candidate.
                string signature6 = "public static string Oct(uint number)";
                // Signature<uint, string> picks the uint overload.
                var func6 = new FunctionDef
                {
                    Signature = signature6,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(uint), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<uint, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion

                #region string
                // long candidate.
                string signature7 = "public static string Oct(long number)";
                // Signature<long, string> picks the long overload.
                var func7 = new FunctionDef
                {
                    Signature = signature7,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(long), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<long, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion

                #region string
                // ulong candidate.
                string signature8 = "public static string Oct(ulong number)";
                // Signature<ulong, string> picks the ulong overload.
                var func8 = new FunctionDef
                {
                    Signature = signature8,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(ulong), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<ulong, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion

                #region object
                // The object candidate is passed last.
                string signature9 = "public static string Oct(object number)";
                // With an object parameter, this delegate accepts a value of any type;
                // Signature<object, string> selects the object overload of Conversion.Oct.
                var func9 = new FunctionDef
                {
                    Signature = signature9,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(object), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, string>(Conversion.Oct),
                    ResultValueType = typeof(string)
                };
                #endregion


                // All nine candidates are passed in the order of their declaration, from sbyte
                // through ulong and then object. Adding a new integer overload means defining it
                // above and adding it to this argument list.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    func1, func2, func3, func4, func5, func6, func7, func8, func9);
                // Binds the number argument using the chosen candidate's type.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The chosen candidate's delegate produces the body over the matching
                // Conversion.Oct overload.
                var body = func.Implement(argFuncs);
                // All candidates return string, so the wrapped result is string-typed.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);

            }
            #endregion
            #region Conversion.Int
            /// <summary>
            /// Compiles an Int call from seven candidates. Each numeric form returns the same type
            /// it takes, and the object form returns object, so the declared result type follows
            /// the chosen candidate.
            /// </summary>
            private static CompiledFunc MakeFunc_Int(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                #region short
                // short in, short out.
                string signature1 = "public static short Int(short number)";
                // Signature<short, short> selects the short overload of Conversion.Int;
                // ResultValueType repeats the output type argument.
                var func1 = new FunctionDef
                {
                    Signature = signature1,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(short), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<short, short>(Conversion.Int),
                    ResultValueType = typeof(short)
                };
                #endregion

                #region int
                // int in, int out.
                string signature2 = "public static int Int(int number)";
                // Signature<int, int> selects the int overload.
                var func2 = new FunctionDef
                {
                    Signature = signature2,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(int), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, int>(Conversion.Int),
                    ResultValueType = typeof(int)
                };
                #endregion

                #region long
                // long in, long out.
                string signature3 = "public static long Int(long number)";
                // Signature<long, long> selects the long overload.
                var func3 = new FunctionDef
                {
                    Signature = signature3,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(long), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<long, long>(Conversion.Int),
                    ResultValueType = typeof(long)
                };
                #endregion

                #region double
                // double in, double out.
                string signature4 = "public static double Int(double number)";
                // Signature<double, double> selects the double overload.
                var func4 = new FunctionDef
                {
                    Signature = signature4,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Conversion.Int),
                    ResultValueType = typeof(double)
                };
                #endregion

                #region float
                // float in, float out.
                string signature5 = "public static float Int(float number)";
                // Signature<float, float> selects the float overload.
                var func5 = new FunctionDef
                {
                    Signature = signature5,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(float), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<float, float>(Conversion.Int),
                    ResultValueType = typeof(float)
                };
                #endregion

                #region decimal
                // decimal in, decimal out.
                string signature6 = "public static decimal Int(decimal number)";
                // Signature<decimal, decimal> selects the decimal overload.
                var func6 = new FunctionDef
                {
                    Signature = signature6,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(decimal), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal, decimal>(Conversion.Int),
                    ResultValueType = typeof(decimal)
                };
                #endregion

                #region object
                // The object form returns object, so a call matched to it has no more specific
                // result type.
                string signature7 = "public static object Int(object number)";
                // Signature<object, object> selects the object overload of Conversion.Int.
                var func7 = new FunctionDef
                {
                    Signature = signature7,
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(object), null,  ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, object>(Conversion.Int),
                    ResultValueType = typeof(object)
                };
                #endregion

                // The seven candidates are offered in the order short, int, long, double, float,
                // decimal, object. The one returned fixes both the bound parameter type and the
                // result type.
                var func = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    func1, func2, func3, func4, func5, func6, func7);
                // Binds the single number argument against the chosen candidate.
                var argFuncs = ExpressionCompilationHelper.BindParameters(func.Parameters, innerCompiledFuncs);

                // The chosen candidate's delegate builds the body over the matching Conversion.Int
                // overload.
                var body = func.Implement(argFuncs);
                // The chosen definition carries its own ResultValueType into the returned func, so
                // a call matched to the double candidate is typed double, for example.
                return ExpressionCompilationHelper.BuildResultFunc(func, body, innerCompiledFuncs, inputType);

            }
            #endregion
            #endregion
        }
    }
}
