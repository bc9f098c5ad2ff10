/*
 * Compiles SQL-style math function calls such as ABS, ROUND or RAND into CompiledFunc delegates.
 * MakeFunc compiles every argument expression recursively, rejects arguments that yield multiple
 * values, and works out one input type for the call from its arguments' input types. It then
 * dispatches on the upper-cased name to a builder. Each builder below describes one or more
 * candidate FunctionDef overloads, lets ExpressionCompilationHelper.MatchSignature pick one for
 * the compiled arguments, binds the arguments, applies Implement, and wraps the result with
 * BuildResultFunc. The builders share no state; the only shared object is the Random that RAND's
 * overloads use within one compiled call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {
        private partial class ExecuteMathFunctionContext: ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Compiles one math function call. Argument compilation, the argument-shape check and
            /// input-type derivation happen here once, so each builder only has to match a
            /// signature and assemble the delegate. Throws GcException with
            /// FunctionParameterTypeNotMatch when an argument yields multiple values, and with
            /// FunctionNameDoesNotExist when the name is not in the switch. Errors raised inside
            /// the builders propagate unchanged.
            /// </summary>
            public override CompiledFunc MakeFunc()
            {
                // The null-forgiving operator on the next statement means this context is used for
                // FunctionExpression nodes. SubExpressions supplies the call's arguments in
                // written order.
                var functionExpression = Expression as FunctionExpression;
                // Each argument is compiled recursively through a new ExecuteContext over the same
                // DataContext. So in ROUND(SQRT(x), 2), SQRT(x) becomes a CompiledFunc before
                // ROUND is built. ToList fixes the argument order that MatchSignature and
                // BindParameters later pair with parameters.
                var innerCompiledFuncs = functionExpression!.SubExpressions
                    .Select(f=>new ExecuteContext<TSourceRow>(DataContext,f).MakeFunc()).ToList();
                string funcName = functionExpression.FunctionName;
                // This check runs before the name is looked up. A call to an unknown name whose
                // argument yields multiple values therefore reports FunctionParameterTypeNotMatch
                // rather than FunctionNameDoesNotExist. Only single-valued arguments reach the
                // builders.
                if (innerCompiledFuncs.Any(f=>f.FunctionOutputType==CompiledFunctionOutputType.MultipleValues))
                {
                    throw new GcException(GcErrorCode.FunctionParameterTypeNotMatch).AddInfo("FunctionName", funcName);
                }
                // The call's input type comes from its arguments with a fixed precedence:
                // DataScope first, then Constant, then DataRow. Builders pass it on to
                // BuildResultFunc, except PI and RAND, which choose their own.
                CompiledFunctionInputType inputType;
                if (innerCompiledFuncs.Any(f=>f.FunctionInputType==CompiledFunctionInputType.DataScope))
                {
                    // One DataScope argument makes the whole call DataScope, whatever the other
                    // arguments are. For example, a DataScope argument beside a Constant 2 still
                    // gives DataScope.
                    inputType = CompiledFunctionInputType.DataScope;
                }
                else if (innerCompiledFuncs.All(f=>f.FunctionInputType==CompiledFunctionInputType.Constant))
                {
                    // All is true for an empty list, so a call with no arguments lands here as
                    // Constant. With arguments, every one of them must be Constant, for example
                    // POWER(2, 10).
                    inputType = CompiledFunctionInputType.Constant;
                }
                else
                {
                    // Reached when no argument is DataScope and at least one is not Constant. For
                    // example, ROUND(price, 2), where price is a DataRow argument and 2 a
                    // Constant, gives DataRow.
                    inputType = CompiledFunctionInputType.DataRow;
                }
                // Names are matched without regard to case, so "abs" and "Abs" both reach ABS.
                // ToUpperInvariant() keeps the match independent of the current culture.
                switch (funcName.ToUpperInvariant())
                {
                    case "ABS":
                    {
                        return MakeMathAbsFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "ACOS":
                    {
                        return MakeMathACosFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "ASIN":
                    {
                        return MakeMathASinFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "ATAN":
                    {
                        return MakeMathATanFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "ATN2":
                    {
                        return MakeMathAtn2Func(innerCompiledFuncs, funcName, inputType);
                    }
                    case "CEILING":
                    {
                        return MakeMathCeilingFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "COS":
                    {
                        return MakeMathCosFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "COT":
                    {
                        return MakeMathCotFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "DEGREES":
                    {
                        return MakeMathDegreesFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "EXP":
                    {
                        return MakeMathExpFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "FLOOR":
                    {
                        return MakeMathFloorFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "LOG":
                    {
                        return MakeMathLogFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "LOG10":
                    {
                        return MakeMathLog10Func(innerCompiledFuncs, funcName, inputType);
                    }
                    // PI gets no inputType; its builder passes Constant to BuildResultFunc.
                    case "PI":
                    {
                        return MakeMathPiFunc(innerCompiledFuncs, funcName);
                    }
                    case "POWER":
                    {
                        return MakeMathPowerFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "RADIANS":
                    { 
                        return MakeMathRadiansFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    // RAND gets no inputType; its builder passes DataRow, even for RAND(), where
                    // the derivation above would have given Constant.
                    case "RAND":
                    {
                        return MakeMathRandFunc(innerCompiledFuncs, funcName);
                    }
                    case "ROUND":
                    {
                        return MakeMathRoundFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "SIGN":
                    {
                        return MakeMathSignFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "SIN":
                    {
                        return MakeMathSinFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "SQRT":
                    {
                        return MakeMathSqrtFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "SQUARE":
                    {
                        return MakeMathSquareFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    case "TAN":
                    {
                        return MakeMathTanFunc(innerCompiledFuncs, funcName, inputType);
                    }
                    // Any name not listed above ends here. The error info carries funcName as
                    // written, not the upper-cased form.
                    default:
                    {
                        throw new GcException(GcErrorCode.FunctionNameDoesNotExist).AddInfo("FunctionName", funcName);
                    }
                }
            }
            /// <summary>
            /// Builds TAN as a single double overload over Math.Tan, which takes its argument in
            /// radians; for example, TAN(PI()/4) gives about 1.0. The four steps below (match,
            /// bind, implement, wrap) recur in every builder in this class.
            /// </summary>
            private static CompiledFunc MakeMathTanFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The FunctionDef describes one candidate. Signature is readable C#-style text,
                // Parameters lists names and types in argument order, Implement is produced from
                // the delegate by ExpressionCompilationHelper.Signature, and ResultValueType is
                // the type of the value the call yields.
                var tanFunc = new FunctionDef
                {
                    Signature = "public static double Tan(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Tan),
                    ResultValueType = typeof(double)
                };

                // MatchSignature receives the function name, the compiled arguments and the
                // candidate definitions. It returns the definition whose Parameters and Implement
                // the next steps use.
                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    tanFunc);

                // BindParameters pairs the matched definition's parameters with the compiled
                // arguments in list order. The flag true is passed the same way in every builder
                // below.
                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                // Implement is applied to the bound parameters, giving the implementation that
                // evaluates the math call.
                var impl = matchedFunc.Implement(parameters);
                // BuildResultFunc combines the matched definition, the implementation, the
                // compiled arguments and the derived inputType into the CompiledFunc that MakeFunc
                // returns.
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// SQUARE is Math.Pow(x, 2) over a double, so the result is always a double, even for
            /// whole inputs: SQUARE(3) gives 9.0 and SQUARE(-1.5) gives 2.25.
            /// </summary>
            private static CompiledFunc MakeMathSquareFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var squareFunc = new FunctionDef
                {
                    Signature = "public static double Square(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(x=>Math.Pow(x,2)),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    squareFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// SQRT uses Math.Sqrt on a double. Math.Sqrt returns NaN for negative input instead of
            /// throwing, so SQRT(-4) yields NaN while SQRT(16) yields 4.0.
            /// </summary>
            private static CompiledFunc MakeMathSqrtFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var sqrtFunc = new FunctionDef
                {
                    Signature = "public static double Sqrt(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Sqrt),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    sqrtFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// SIN maps to Math.Sin with the argument in radians, so SIN(RADIANS(30)) gives about
            /// 0.5, while SIN(30) treats 30 as radians.
            /// </summary>
            private static CompiledFunc MakeMathSinFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var sinFunc = new FunctionDef
                {
                    Signature = "public static double Sin(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Sin),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    sinFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// SIGN offers seven overloads, one for each of decimal, short, float, long, int, sbyte
            /// and double. Each returns an int of -1, 0 or 1 from the matching Math.Sign overload;
            /// for example, SIGN(-2.5) gives -1 and SIGN(0) gives 0. Math.Sign throws
            /// ArithmeticException for a float or double NaN, so SIGN of NaN fails when evaluated.
            /// </summary>
            private static CompiledFunc MakeMathSignFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var signFunc1 = new FunctionDef
                {
                    Signature = "public static int Sign(decimal number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(decimal)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal, int>(Math.Sign),
                    ResultValueType = typeof(int)
                };
                
                var signFunc2 = new FunctionDef
                {
                    Signature = "public static int Sign(short number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(short)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<short, int>(Math.Sign),
                    ResultValueType = typeof(int)
                };
                
                var signFunc3 = new FunctionDef
                {
                    Signature = "public static int Sign(float number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(float)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<float, int>(Math.Sign),
                    ResultValueType = typeof(int)
                };
                
                var signFunc5 = new FunctionDef
                {
                    Signature = "public static int Sign(long number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(long)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<long, int>(Math.Sign),
                    ResultValueType = typeof(int)
                };
                
                var signFunc6 = new FunctionDef
                {
                    Signature = "public static int Sign(int number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(int)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, int>(Math.Sign),
                    ResultValueType = typeof(int)
                };
                
                var signFunc7 = new FunctionDef
                {
                    Signature = "public static int Sign(sbyte number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(sbyte)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<sbyte, int>(Math.Sign),
                    ResultValueType = typeof(int)
                };
                
                var signFunc8 = new FunctionDef
                {
                    Signature = "public static int Sign(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, int>(Math.Sign),
                    ResultValueType = typeof(int)
                };

                // All seven candidates are offered together. MatchSignature picks one from the
                // compiled argument, and the result type is int whichever one wins.
                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    signFunc1, signFunc2, signFunc3,signFunc5,signFunc6, signFunc7, signFunc8);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// ROUND has six overloads: value only, value with digits, and value with digits and
            /// MidpointRounding, each for double and for decimal. A matched decimal overload
            /// returns decimal. Math.Round without a mode rounds midpoints to even, so ROUND(2.5)
            /// gives 2, ROUND(3.5) gives 4, and a decimal 2.345 rounded to 2 digits gives 2.34.
            /// </summary>
            private static CompiledFunc MakeMathRoundFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var roundFunc1 = new FunctionDef
                {
                    Signature = "public static double Round(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Round),
                    ResultValueType = typeof(double)
                };
                
                // Math.Round accepts digits only from 0 to 15 for double and 0 to 28 for decimal,
                // and throws ArgumentOutOfRangeException otherwise. So ROUND(x, -1) fails when
                // evaluated instead of rounding to tens.
                var roundFunc2 = new FunctionDef
                {
                    Signature = "public static double Round(double value, int digits);",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("value", typeof(double)),
                        new ParameterDef("digits", typeof(int)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, int, double>(Math.Round),
                    ResultValueType = typeof(double)
                };
                
                var roundFunc3 = new FunctionDef
                {
                    Signature = "public static double Round(double value, int digits, MidpointRounding mode)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("value", typeof(double)),
                        new ParameterDef("digits", typeof(int)),
                        new ParameterDef("mode", typeof(MidpointRounding)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double,int,MidpointRounding,double>(Math.Round),
                    ResultValueType = typeof(double)
                };
                
                var roundFunc4= new FunctionDef
                {
                    Signature = "public static decimal Round(decimal number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(decimal)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal, decimal>(Math.Round),
                    ResultValueType = typeof(decimal)
                };
                
                var roundFunc5 = new FunctionDef
                {
                    Signature = "public static decimal Round(decimal value, int digits);",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("value", typeof(decimal)),
                        new ParameterDef("digits", typeof(int)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal, int, decimal>(Math.Round),
                    ResultValueType = typeof(decimal)
                };
                
                var roundFunc6 = new FunctionDef
                {
                    Signature = "public static decimal Round(decimal value, int digits, MidpointRounding mode)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("value", typeof(decimal)),
                        new ParameterDef("digits", typeof(int)),
                        new ParameterDef("mode", typeof(MidpointRounding)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal,int,MidpointRounding,decimal>(Math.Round),
                    ResultValueType = typeof(decimal)
                };

                // The candidates differ in arity and in value type, and MatchSignature tells them
                // apart from the compiled arguments.
                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    roundFunc1, roundFunc2, roundFunc3,roundFunc4,roundFunc5, roundFunc6);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// RAND builds three overloads over one Random created when the call is compiled.
            /// RAND() returns a double in [0, 1), and RAND(n) an int in [0, n). Random.Next throws
            /// ArgumentOutOfRangeException when n is negative, or when minValue is greater than
            /// maxValue, so those calls fail at evaluation.
            /// </summary>
            private static CompiledFunc MakeMathRandFunc(List<CompiledFunc> innerCompiledFuncs, string funcName)
            {
                // This Random is captured by all three lambdas, so every evaluation of the
                // compiled RAND draws the next number from the same sequence without reseeding.
                // Each RAND occurrence in an expression is compiled separately and gets its own
                // instance.
                var rnd = new Random();
                
                // The empty parameter list makes this the candidate for a call with no arguments.
                var randFunc1 = new FunctionDef
                {
                    Signature = "public static double Rand()",
                    Parameters = new List<ParameterDef>
                    {
                        
                    },
                    Implement = ExpressionCompilationHelper.Signature<double>(rnd.NextDouble),
                    ResultValueType = typeof(double)
                };
                
                var randFunc2 = new FunctionDef
                {
                    Signature = "public static int Rand(int maxValue)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("maxValue", typeof(int)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, int>((x) => rnd.Next(x)),
                    ResultValueType = typeof(int)
                };
                
                // Random.Next(minValue, maxValue) includes minValue and excludes maxValue, so
                // RAND(1, 7) gives 1 to 6 and RAND(5, 5) gives 5.
                var randFunc3 = new FunctionDef
                {
                    Signature = "public static int Rand(int minValue, int maxValue)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("minValue", typeof(int)),
                        new ParameterDef("maxValue", typeof(int)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, int, int>((x, y) => rnd.Next(x, y)),
                    ResultValueType = typeof(int)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    randFunc1, randFunc2, randFunc3);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                // DataRow is passed instead of a derived input type. Even RAND() with no
                // arguments, which MakeFunc would class as Constant, is therefore built with the
                // same input type as a call that reads row data.
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, CompiledFunctionInputType.DataRow);

                return realFunc;
            }

            /// <summary>
            /// RADIANS multiplies degrees by PI / 180; for example, RADIANS(180) gives Math.PI and
            /// RADIANS(90) gives about 1.5708.
            /// </summary>
            private static CompiledFunc MakeMathRadiansFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                Func<double, double> radiansConvert=(o)=>Convert.ToDouble(o) * (Math.PI / 180);
                
                var radiansFunc = new FunctionDef
                {
                    Signature = "public static double Radians(double degrees)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("degrees", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(radiansConvert),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    radiansFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// POWER has a single double overload over Math.Pow, so POWER(2, 10) gives 1024.0.
            /// Math.Pow returns NaN instead of throwing for a negative base with a fractional
            /// exponent, for example POWER(-8, 0.5).
            /// </summary>
            private static CompiledFunc MakeMathPowerFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var powerFunc = new FunctionDef
                {
                    Signature = "public static double Power(double x, double y)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("x", typeof(double)),
                        new ParameterDef("y", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double,double,double>(Math.Pow),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    powerFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// PI takes no arguments and returns Math.PI, about 3.14159. The Signature helper is
            /// called here without explicit type arguments, so C# infers them from the lambda.
            /// </summary>
            private static CompiledFunc MakeMathPiFunc(List<CompiledFunc> innerCompiledFuncs, string funcName)
            {
                var piFunc = new FunctionDef()
                {
                    Signature = "public static double PI()",
                    Parameters = new List<ParameterDef>
                    {
                        
                    },
                    Implement = ExpressionCompilationHelper.Signature(() => Math.PI),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    piFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                // Constant is passed directly. MakeFunc's derivation would also give Constant for
                // an empty argument list, because All is true for an empty sequence.
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, CompiledFunctionInputType.Constant);

                return realFunc;
            }

            /// <summary>
            /// LOG10 maps to Math.Log10: LOG10(100) gives 2, LOG10(0) gives negative infinity, and
            /// a negative argument gives NaN. None of these throws.
            /// </summary>
            private static CompiledFunc MakeMathLog10Func(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var logFunc = new FunctionDef
                {
                    Signature = "public static double Log10(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Log10),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    logFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// LOG offers two double overloads. One argument gives the natural logarithm through
            /// Math.Log(x); for example, LOG(EXP(1)) gives 1. Two arguments give the logarithm of
            /// number in newBase through Math.Log(number, newBase), with the base second; for
            /// example, LOG(8, 2) gives 3.
            /// </summary>
            private static CompiledFunc MakeMathLogFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var logFunc1 = new FunctionDef
                {
                    Signature = "public static double Log(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Log),
                    ResultValueType = typeof(double)
                };
                
                var logFunc2 = new FunctionDef
                {
                    Signature = "public static double Log(double number, double newBase)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                        new ParameterDef("newBase",typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double,double,double>(Math.Log),
                    ResultValueType = typeof(double)
                };

                // The two candidates differ only in parameter count, which is how one-argument and
                // two-argument calls reach different Math.Log overloads.
                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    logFunc1,logFunc2);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// FLOOR has a double and a decimal overload, both rounding toward negative infinity:
            /// FLOOR(2.7) gives 2 and FLOOR(-2.5) gives -3. When the decimal overload is matched,
            /// the result stays decimal.
            /// </summary>
            private static CompiledFunc MakeMathFloorFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var floorFunc = new FunctionDef
                {
                    Signature = "public static double Floor(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Floor),
                    ResultValueType = typeof(double)
                };
                
                var floorDecimalFunc = new FunctionDef
                {
                    Signature = "public static decimal Floor(decimal number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(decimal)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal, decimal>(Math.Floor),
                    ResultValueType = typeof(decimal)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    floorFunc, floorDecimalFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc; 
            }

            /// <summary>
            /// EXP maps to Math.Exp, raising e to the argument. EXP(0) gives 1 and EXP(1) about
            /// 2.71828, while large arguments such as EXP(1000) give positive infinity rather than
            /// an error.
            /// </summary>
            private static CompiledFunc MakeMathExpFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var expFunc = new FunctionDef
                {
                    Signature = "public static double Exp(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Exp),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    expFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// DEGREES multiplies radians by 180 / PI; for example, DEGREES(PI()) gives 180 and
            /// DEGREES(1) gives about 57.2958. This factor is the inverse of the one RADIANS uses.
            /// </summary>
            private static CompiledFunc MakeMathDegreesFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                Func<double, double> degreesConvert = (value) => value * (180 / Math.PI);
                
                var degreesFunc = new FunctionDef
                {
                    Signature = "public static double Degrees(double radians)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("radians", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(degreesConvert),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    degreesFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// COT is computed as 1 / Math.Tan(value), with a zero argument rejected first.
            /// Math.Tan(0) is 0, so the division would give infinity instead of an error.
            /// </summary>
            private static CompiledFunc MakeMathCotFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The zero check runs inside the delegate, so it fires for each evaluated value,
                // not at compile time. It throws InvalidOperationException, not GcException.
                Func<double, double> cotFuncBody = value => {
                    // CompareTo(0) compares against 0.0, so both 0.0 and -0.0 throw. NaN compares
                    // as less than 0 and passes, giving NaN. A tiny nonzero value such as 1e-300
                    // also passes and gives a huge result.
                    if (value.CompareTo(0) == 0)
                    {
                        throw new InvalidOperationException("The parameter value should not be 0 in cot function.");
                    }
                    // For example, COT(PI()/4) gives about 1.0. At PI()/2, Math.Tan returns a
                    // large finite double, so the result is close to 0 rather than exactly 0.
                    return 1 / Math.Tan(value);
                };

                var cotFunc = new FunctionDef
                {
                    Signature = "public static double Cot(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(cotFuncBody),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    cotFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }

            /// <summary>
            /// COS maps to Math.Cos with the argument in radians: COS(0) gives 1 and COS(PI())
            /// gives -1.
            /// </summary>
            private static CompiledFunc MakeMathCosFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var cosFunc = new FunctionDef
                {
                    Signature = "public static double Cos(double number)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("number", typeof(double)),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Cos),
                    ResultValueType = typeof(double)
                };

                var matchedFunc = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    cosFunc);

                var parameters =
                    ExpressionCompilationHelper.BindParameters(matchedFunc.Parameters, innerCompiledFuncs, true);

                var impl = matchedFunc.Implement(parameters);
                var realFunc = ExpressionCompilationHelper.BuildResultFunc(matchedFunc,
                    impl, innerCompiledFuncs, inputType);

                return realFunc;
            }
        }
    }
}
