/*
 * Builds compiled evaluators for Visual Basic style functions by mapping each call onto a static
 * implementation in the VisualBasicReplacement library. The functions cover finance (NPer, IPmt,
 * FV, DDB), type inspection (IsDBNull, IsNumeric and the like), flow (Partition, Switch, IIf,
 * Choose), Rnd and strings. Each factory describes its function as one FunctionDef, or an array of
 * overload definitions, giving parameter names, types, defaults and kinds plus a typed delegate
 * over the implementation. All factories then run the same four ExpressionCompilationHelper steps:
 * match, bind, implement, and wrap into the returned CompiledFunc. IIf alone then wraps that
 * CompiledFunc's Function so its result is converted to a type refined from both branch types.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {

        private partial class ExecuteVBFunctionContext : ExecuteContextBase<TSourceRow>
        {

            /// <summary>
            /// Compiles a call to NPer from the already compiled argument expressions in
            /// innerCompiledFuncs. The returned CompiledFunc evaluates the period count for each
            /// input according to inputType.
            /// </summary>
            private static CompiledFunc MakeFunc_NPer(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Rate, Pmt and PV are required doubles. FV defaults to 0.0 and Due defaults to 0,
                // so a three-argument call still fills all five slots of the Signature<double,
                // double, double, double, DueDate, double> wrapper around Financial.NPer.
                var def = new FunctionDef
                {
                    Signature = "public static double NPer(double Rate, double Pmt, double PV, double FV = 0.0, DueDate Due = 0)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Rate", typeof(double),null,ParameterType.Required),
                            new ParameterDef("Pmt", typeof(double),null,ParameterType.Required),
                            new ParameterDef("PV", typeof(double),null,ParameterType.Required),
                            new ParameterDef("FV", typeof(double),0.0,ParameterType.Optional),
                            new ParameterDef("Due", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate), 0,ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double, double, double, GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate, double>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Financial.NPer),
                    ResultValueType = typeof(double),
                };
                // Matching comes first because every later step works from the returned funcDef
                // rather than from def. It is given the call's name and argument expressions so it
                // can check them against the declared parameters.
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                // Pairs each declared parameter of the matched definition with the argument
                // expressions. This must run after matching, because the parameter list, including
                // any optional defaults, comes from funcDef.
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                // Implement turns the bound parameters into the invoker that calls the library
                // method. Without the binding from the previous step there would be nothing to
                // feed its arguments.
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                // Wraps the invoker, the definition's result type and the original argument
                // expressions into the CompiledFunc the caller receives. The same four steps
                // repeat in every factory below.
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles IPmt, the interest part of payment number Per out of NPer periods. It
            /// follows the same match, bind, implement and wrap path as NPer.
            /// </summary>
            private static CompiledFunc MakeFunc_IPmt(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Four required doubles come first, then the optional FV (default 0.0) and Due
                // (default 0). A call with four arguments therefore reaches Financial.IPmt with FV
                // = 0.0 and Due = 0.
                var def = new FunctionDef
                {
                    Signature = "public static double IPmt(double Rate, double Per, double NPer, double PV, double FV = 0.0, DueDate Due = 0)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Rate", typeof(double),null,ParameterType.Required),
                            new ParameterDef("Per", typeof(double),null,ParameterType.Required),
                            new ParameterDef("NPer", typeof(double),null,ParameterType.Required),
                            new ParameterDef("PV", typeof(double),null,ParameterType.Required),
                            new ParameterDef("FV", typeof(double),0.0,ParameterType.Optional),
                            new ParameterDef("Due", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate), 0,ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double, double, double, double, GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate, double>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Financial.IPmt),
                    ResultValueType = typeof(double),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles FV, the future value, through the same four helper steps.
            /// </summary>
            private static CompiledFunc MakeFunc_FV(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Here the short names DueDate and Financial are used, which resolve through the
                // VisualBasicReplacement using directive. Rate, NPer, Pmt and PV are declared
                // Required, and only Due carries a default of 0.
                var def = new FunctionDef
                {
                    Signature = "public static double FV(double Rate, double NPer, double Pmt, double PV = 0.0, DueDate Due = 0)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Rate", typeof(double),null,ParameterType.Required),
                            new ParameterDef("NPer", typeof(double),null,ParameterType.Required),
                            new ParameterDef("Pmt", typeof(double),null,ParameterType.Required),
                            new ParameterDef("PV", typeof(double),null,ParameterType.Required),
                            new ParameterDef("Due", typeof(DueDate), 0,ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double, double, double, DueDate, double>(Financial.FV),
                    ResultValueType = typeof(double),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }


            /// <summary>
            /// Compiles DDB from four required doubles and an optional factor.
            /// </summary>
            private static CompiledFunc MakeFunc_DDB(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Factor defaults to 2.0. DDB(cost, salvage, life, period) with four arguments is
                // therefore evaluated as if Factor = 2.0 had been passed.
                var def = new FunctionDef
                {
                    Signature = "public static double DDB(double Cost, double Salvage, double Life, double Period, double Factor = 2.0)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Cost", typeof(double),null,ParameterType.Required),
                            new ParameterDef("Salvage", typeof(double),null,ParameterType.Required),
                            new ParameterDef("Life", typeof(double),null,ParameterType.Required),
                            new ParameterDef("Period", typeof(double),null,ParameterType.Required),
                            new ParameterDef("Factor", typeof(double), 2.0,ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double, double, double, double, double>(Financial.DDB),
                    ResultValueType = typeof(double),
                };
                // The remaining steps are identical to the other single-definition factories:
                // match against def, bind, build the invoker, wrap.
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            #region Information
            /// <summary>
            /// Compiles IsDBNull over one object argument and returns a bool evaluator backed by
            /// Information.IsDBNull.
            /// </summary>
            private static CompiledFunc MakeFunc_IsDBNull(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Of the Is* definitions here, only this argument is configured with
                // ConfigNullValueStrategy(true, true). IsError, IsNumeric, IsNothing, IsDate and
                // IsArray leave their object argument at the default configuration.
                var def = new FunctionDef
                {
                    Signature = "public static bool IsDBNull(object exp)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("exp", typeof(object),null,ParameterType.Required).ConfigNullValueStrategy(true,true),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Information.IsDBNull),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles IsError. Its single object argument uses the default null configuration,
            /// unlike IsDBNull.
            /// </summary>
            private static CompiledFunc MakeFunc_IsError(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static bool IsError(object exp)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("exp", typeof(object),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Information.IsError),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles IsNumeric. Any argument type is accepted because the parameter is typed
            /// object, and the test itself is left to Information.IsNumeric.
            /// </summary>
            private static CompiledFunc MakeFunc_IsNumeric(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static bool IsNumeric(object exp)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("exp", typeof(object),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Information.IsNumeric),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles IsNothing as a one-argument bool function over object, delegating to
            /// Information.IsNothing.
            /// </summary>
            private static CompiledFunc MakeFunc_IsNothing(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static bool IsNothing(object exp)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("exp", typeof(object),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Information.IsNothing),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles IsDate, which has the same object-to-bool shape as the other inspection
            /// functions.
            /// </summary>
            private static CompiledFunc MakeFunc_IsDate(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static bool IsDate(object exp)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("exp", typeof(object),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Information.IsDate),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles IsArray, the last of the inspection functions. It uses the same single
            /// object parameter and the same four helper steps.
            /// </summary>
            private static CompiledFunc MakeFunc_IsArray(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static bool IsArray(object exp)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("exp", typeof(object),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Information.IsArray),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Interaction
            /// <summary>
            /// Compiles Partition over four required long arguments and returns a string-typed
            /// evaluator.
            /// </summary>
            private static CompiledFunc MakeFunc_Partition(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static string Partition(long Number, long Start, long Stop, long Interval)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Number",typeof(long),null,ParameterType.Required),
                            new ParameterDef("Start",typeof(long),null,ParameterType.Required),
                            new ParameterDef("Stop",typeof(long),null,ParameterType.Required),
                            new ParameterDef("Interval",typeof(long),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<long, long, long, long, string>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Interaction.Partition),
                    ResultValueType = typeof(string),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles Switch, whose only declared parameter is a Params parameter of type
            /// object[].
            /// </summary>
            private static CompiledFunc MakeFunc_Switch(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Because the single parameter is of kind Params, every argument of the call binds
                // into the one object[] VarExpr handed to Interaction.Switch. The result is typed
                // object, since the returned value can come from any argument.
                var def = new FunctionDef
                {
                    Signature = "public static object Switch(params object[] VarExpr)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("VarExpr",typeof(object[]),null,ParameterType.Params),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object[], object>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Interaction.Switch),
                    ResultValueType = typeof(object),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles IIf through the usual four steps and then replaces the evaluator's Function
            /// with one that converts the chosen branch value to a type refined from both branch
            /// types.
            /// </summary>
            private static CompiledFunc MakeFunc_IIf(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The condition is configured with ConfigNullValueAsFalse(true). Both branches use
                // ConfigNullValueStrategy(true, true), which differs from Choose's (true, false).
                // The implementation is the local IIf below, not a library method.
                var def = new FunctionDef
                {
                    Signature = "public static object IIf(bool Expression, object TruePart, object FalsePart)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Expression",typeof(bool),null,ParameterType.Required).ConfigNullValueAsFalse(true),
                            new ParameterDef("TruePart",typeof(object),null,ParameterType.Required).ConfigNullValueStrategy(true,true),
                            new ParameterDef("FalsePart",typeof(object),null,ParameterType.Required).ConfigNullValueStrategy(true,true),
                    },
                    Implement = ExpressionCompilationHelper.Signature<bool, object, object, object>(IIf),
                    ResultValueType = typeof(object),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                var compiledFunc = ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);

                // IIf 原来的实现会让结果类型与前面的分支类型匹配，为了让 IIf 返回的类型能与 IIf 的前两个分支 trailingPart 类型兼容，需要类型转换
                var t1 = innerCompiledFuncs[1].ResultValueType;
                // Indexes 1 and 2 are the TruePart and FalsePart argument expressions, so this
                // step assumes the call supplied three arguments in that order. The types come
                // from the compiled expressions, not from the values of any row.
                var t2 = innerCompiledFuncs[2].ResultValueType;
                // Refine is called once, when the function is compiled, so every evaluation
                // converts to the same target type regardless of which branch wins.
                var compatible = GrapeCity.Enterprise.Data.DataSource.Common.DataType.DataTypeInfer.Refine(t1, t2);
                // Convert.ChangeType converts the value to the refined type. For example, if
                // Refine yields typeof(double) and the chosen branch produced the int 5, the
                // converter returns the boxed double 5.0.
                Func<object, object> trailingConverter = o =>
                {
                    var result = Convert.ChangeType(o, compatible);
                    return result;
                };
                // The current Function must be read into a local before it is replaced. A new
                // lambda that called compiledFunc.Function directly would call itself instead of
                // the evaluator BuildResultFunc produced.
                var oldTrailingFunc = compiledFunc.Function;
                // The replacement keeps the original evaluation and only post-processes its
                // result. Callers still receive the same CompiledFunc instance, with the
                // conversion applied after every call.
                compiledFunc.Function = o =>
                {
                    var result = oldTrailingFunc(o);
                    return trailingConverter(result);
                };

                return compiledFunc;
            }

            /// <summary>
            /// Plain conditional used as IIf's implementation. With Expression = true it returns
            /// TruePart, otherwise FalsePart; the other branch's value is passed in but ignored.
            /// </summary>
            private static object IIf(bool Expression, object TruePart, object FalsePart)
            {
                return Expression ? TruePart : FalsePart;
            }

            /// <summary>
            /// Compiles Choose from a double index followed by a variable number of choices.
            /// </summary>
            private static CompiledFunc MakeFunc_Choose(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The choices form one Params parameter of type object[] configured with
                // ConfigNullValueStrategy(true, false). Every argument after the index therefore
                // lands in the array that Interaction.Choose selects from using Index.
                var def = new FunctionDef
                {
                    Signature = "public static object Choose(double Index, params object[] Choices)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Index",typeof(double),null,ParameterType.Required),
                            new ParameterDef("Choice",typeof(object[]),null,ParameterType.Params).ConfigNullValueStrategy(true,false),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, object[], object>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Interaction.Choose),
                    ResultValueType = typeof(object),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }
            #endregion
            #region Math

            /// <summary>
            /// Compiles Rnd from the two overload definitions below. Unlike its neighbours this
            /// factory is an instance method rather than static.
            /// </summary>
            private CompiledFunc MakeFunc_Rnd(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // 有两个重载函数，具有相同的命名
                var defs = new[] {
                        new FunctionDef
                        {
                            // The parameterless overload binds Signature<float> to VBMath.Rnd. The
                            // second entry binds Signature<float, float> and declares one required
                            // float seed.
                            Signature = "public static float Rnd()" ,
                            Parameters = new List<ParameterDef>{ },
                            Implement = ExpressionCompilationHelper.Signature<float>(VBMath.Rnd),
                            ResultValueType = typeof(float),
                        },
                    new FunctionDef
                    {
                            Signature = "public static float Rnd(float seed)" ,
                            Parameters = new List<ParameterDef>
                            {
                                    new ParameterDef("seed", typeof(float), null,ParameterType.Required),
                            },
                            Implement = ExpressionCompilationHelper.Signature<float,float>(VBMath.Rnd),
                            ResultValueType = typeof(float),
                    },
                    };

                // MatchSignature receives both candidate definitions and returns the one that fits
                // the call. Everything after this point uses only the returned definition.
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, defs);
                // The extra argument to BindParameters is true only when the matched definition is
                // defs[0], the overload with no parameters. When the seeded overload is chosen it
                // is false.
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs, funcDef == defs[0]);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            #endregion
            #region Strings

            /// <summary>
            /// Compiles StrLikeText over two required strings, source and pattern, with a bool
            /// result from Strings.StrLikeText.
            /// </summary>
            private static CompiledFunc MakeFunc_StrLikeText(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static bool StrLikeText(string Source, string Pattern)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Source", typeof(string),null,ParameterType.Required),
                            new ParameterDef("Pattern", typeof(string),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLikeText),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }
            /// <summary>
            /// Compiles StrLikeBinary with the same two-string, bool-result shape as StrLikeText,
            /// bound instead to Strings.StrLikeBinary.
            /// </summary>
            private static CompiledFunc MakeFunc_StrLikeBinary(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static bool StrLikeBinary(string Source, string Pattern)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("Source", typeof(string),null,ParameterType.Required),
                            new ParameterDef("Pattern", typeof(string),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLikeBinary),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }
            /// <summary>
            /// Compiles StrLike, which also accepts an optional comparison mode as a third
            /// argument.
            /// </summary>
            private static CompiledFunc MakeFunc_StrLike(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The third parameter is registered as compare with a default of
                // CompareMethod.Binary. A two-argument StrLike(source, pattern) call is therefore
                // evaluated with Binary comparison.
                var def = new FunctionDef
                {
                    Signature = "public static bool StrLike(string source, string pattern, CompareMethod compareOption)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("source", typeof(string),null,ParameterType.Required),
                            new ParameterDef("pattern", typeof(string),null,ParameterType.Required),
                            new ParameterDef("compare", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.CompareMethod),CompareMethod.Binary,ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, CompareMethod, bool>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrLike),
                    ResultValueType = typeof(bool),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles UCase from two overload definitions, one for char and one for string.
            /// </summary>
            private static CompiledFunc MakeFunc_UCase(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The result type follows the matched overload. A char argument yields a
                // char-typed evaluator, while the string form yields a string-typed one, and
                // BuildResultFunc receives that choice through funcDef.
                var defs = new[] {
                    new FunctionDef
                    {
                        Signature = "public static char UCase(char value)",
                        Parameters = new List<ParameterDef>
                        {
                          new ParameterDef("value", typeof(char),null,ParameterType.Required),
                        },
                        Implement = ExpressionCompilationHelper.Signature<char, char>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.UCase),
                        ResultValueType = typeof(char),
                    },
                    new FunctionDef
                    {
                        Signature = "public static string UCase(string value)",
                        Parameters = new List<ParameterDef>
                        {
                          new ParameterDef("value", typeof(string),null,ParameterType.Required),
                        },
                        Implement = ExpressionCompilationHelper.Signature<string, string>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.UCase),
                        ResultValueType = typeof(string),
                    }
                                    };
                // Unlike Rnd, binding here takes no extra flag, because both UCase overloads have
                // exactly one required parameter.
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, defs);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles Trim over one required string, delegating to Strings.Trim.
            /// </summary>
            private static CompiledFunc MakeFunc_Trim(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static string Trim(string str)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("str", typeof(string),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.Trim),
                    ResultValueType = typeof(string),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles StrReverse over one required string and returns a string evaluator backed
            /// by Strings.StrReverse.
            /// </summary>
            private static CompiledFunc MakeFunc_StrReverse(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var def = new FunctionDef
                {
                    Signature = "public static string StrReverse(string expression)",
                    Parameters = new List<ParameterDef>
                    {
                            new ParameterDef("expression", typeof(string),null,ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrReverse),
                    ResultValueType = typeof(string),
                };
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, def);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Compiles StrDup from three overloads that share an int count and differ in the type
            /// of the character argument.
            /// </summary>
            private static CompiledFunc MakeFunc_StrDup(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The char and string forms produce a string-typed result, while the object form
                // produces an object-typed result. Which result type the evaluator reports depends
                // on the definition MatchSignature picks from this array.
                var defs = new[]{
                    new FunctionDef
                    {
                        Signature = "public static string StrDup(int number, char character)",
                        Parameters = new List<ParameterDef>
                        {
                          new ParameterDef("number", typeof(int),null,ParameterType.Required),
                          new ParameterDef("character", typeof(char),null,ParameterType.Required),
                        },
                        Implement = ExpressionCompilationHelper.Signature<int, char, string>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrDup),
                        ResultValueType = typeof(string),
                    },
                            new FunctionDef
                            {
                              Signature = "public static string StrDup(int number, string character)",
                              Parameters = new List<ParameterDef>
                              {
                                new ParameterDef("number", typeof(int),null,ParameterType.Required),
                                new ParameterDef("character", typeof(string),null,ParameterType.Required),
                              },
                              Implement = ExpressionCompilationHelper.Signature<int, string, string>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrDup),
                              ResultValueType = typeof(string),
                            },
                            new FunctionDef
                            {
                                Signature = "public static object StrDup(int number, object character)",
                                Parameters = new List<ParameterDef>
                                {
                                  new ParameterDef("number", typeof(int),null,ParameterType.Required),
                                  new ParameterDef("character", typeof(object),null,ParameterType.Required),
                                },
                                Implement = ExpressionCompilationHelper.Signature<int, object, object>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings.StrDup),
                                ResultValueType = typeof(object),
                            }
                };
                // After matching, the three overloads follow the same path: bind the chosen
                // definition's two parameters, build the invoker, and wrap it with that
                // definition's result type.
                var funcDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, defs);
                var parameterImplements = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, innerCompiledFuncs);
                var resultFuncInvoker = funcDef.Implement(parameterImplements);
                return ExpressionCompilationHelper.BuildResultFunc(funcDef, resultFuncInvoker, innerCompiledFuncs, inputType);
            }
            #endregion


        }
    }
}
