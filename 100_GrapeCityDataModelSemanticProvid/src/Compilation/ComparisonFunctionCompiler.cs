/*
 * Validates comparison-function calls by requiring their arguments to have compatible types,
 * adding InconsistentArgumentTypes errors to the shared list after the base checks. The first
 * argument whose type is not DataType.Any sets the reference type. If that type is
 * numeric-or-null, any mix of numeric-or-null arguments is accepted. Otherwise every argument that
 * is not Any must match the reference type exactly.
 */
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    /// <summary>
    /// 比較関数の編集器を表すクラスです。
    /// </summary>
    internal class ComparisonFunctionCompiler : FunctionCompiler
    {
        #region コンストラクタ

        /// <summary>
        /// 命令編集管理オブジェクトと編集器生成元の関数記述子を指定して、初期化します。
        /// </summary>
        /// <param name="functionCompilerManager">命令編集管理オブジェクト</param>
        /// <param name="functionDescriptor">編集器生成元の関数記述子</param>
        internal ComparisonFunctionCompiler(
            FunctionCompilerManager functionCompilerManager,
            FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        #endregion

        #region オーバーライド メソッド

        #region コンパイル ヘルパー メソッド

        /// <summary>
        /// 式中で使用されている引数の個数・型検査を行います。
        /// </summary>
        /// <param name="arguments">式で使用されている引数を格納したリスト</param>
        /// <param name="agrumentCompilationResults">引数の編集結果のリスト</param>
        /// <param name="compilationErrorList">
        /// 式のコンパイル処理で発生した全てのエラーまたは警告を格納したリスト
        /// </param>
        protected override void CheckArguments(
            ArgumentCollection arguments,
            ExpressionCompilationResult[] agrumentCompilationResults,
            IList<ExpressionError> compilationErrorList)
        {
            base.CheckArguments(arguments, agrumentCompilationResults, compilationErrorList);

            // Null は数値型とのみ評価可能
            // 引数の型が全部同じであるかをみて、違ったらエラー
            var type = DataType.Any;
            // Arguments typed Any are skipped while choosing the reference type, so a leading null
            // does not decide the comparison type; if all arguments are Any, the type stays Any.
            foreach (var r in agrumentCompilationResults)
            {
                if (r.DataType != DataType.Any)
                {
                    type = r.DataType;
                    // Only the first non-Any type is used; later arguments are compared against it
                    // below.
                    break;
                }
            }

            // For a numeric reference type, differing numeric types do not conflict; only an
            // argument that is not numeric-or-null is reported.
            if (FunctionCompiler.IsNumericOrNull(type))
            {
                for (var i = 0; i < arguments.Count; ++i)
                {
                    if (!FunctionCompiler.IsNumericOrNull(agrumentCompilationResults[i].DataType))
                    {
                            // Each offending argument gets its own error attached to that
                            // argument.
                            compilationErrorList.Add(new ExpressionError(
                                ErrorLevel.Error,
                                arguments[i],
                                ErrorMessages.InconsistentArgumentTypes));
                    }
                }
            }
            else
            {
                for (var i = 0; i < arguments.Count; ++i)
                {
                    // Any is exempt here, so null may be compared with a non-numeric type. If
                    // every argument is Any, neither branch reports an error: either Any passes
                    // IsNumericOrNull, or this branch skips it.
                    if (agrumentCompilationResults[i].DataType != DataType.Any)
                    {
                        // For arguments typed Any, T and U, where T is not numeric-or-null, the
                        // reference becomes T; Any is skipped, T matches, and U gets one error.
                        if (type != agrumentCompilationResults[i].DataType)
                        {
                            compilationErrorList.Add(new ExpressionError(
                                ErrorLevel.Error,
                                arguments[i],
                                ErrorMessages.InconsistentArgumentTypes));
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
