/*
 * Compiles arithmetic-function calls by deriving the result from the already compiled arguments.
 * The result type is the DataType with the lowest enum value among the arguments. Nullability
 * comes from the base CalculateIsNullable helper, and the aggregate flag from
 * CalculateIsAggregate, both applied to the same argument results.
 */
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    /// <summary>
    /// 算術関数の編集器を表すクラスです。
    /// </summary>
    internal class ArithmeticFunctionCompiler : FunctionCompiler
    {
        #region コンストラクタ

        /// <summary>
        /// 命令編集管理オブジェクトと編集器生成元の関数記述子を指定して、初期化します。
        /// </summary>
        /// <param name="functionCompilerManager">命令編集管理オブジェクト</param>
        /// <param name="functionDescriptor">編集器生成元の関数記述子</param>
        internal ArithmeticFunctionCompiler(
            FunctionCompilerManager functionCompilerManager,
            FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        #endregion

        #region オーバーライド メソッド

        #region コンパイル ヘルパー メソッド

        /// <summary>
        /// 関数の編集時に使用される補助メソッドです。
        /// コンパイル結果を生成して返します。
        /// </summary>
        /// <param name="agrumentCompilationResults">引数の編集結果のリスト。</param>
        /// <param name="compilationErrorList">
        /// 関数の式コンパイル処理で発生した全てのエラー
        /// または警告を格納したリスト。
        /// </param>
        /// <returns>式から生成されたコンパイル結果。</returns>
        protected override ExpressionCompilationResult CreateResultDescriptor(
            ExpressionCompilationResult[] agrumentCompilationResults,
            IList<ExpressionError> compilationErrorList)
        {
            // Errors collected so far are passed into the result rather than thrown, and the
            // fourth constructor argument is always false for arithmetic calls.
            return new ExpressionCompilationResult(
                compilationErrorList,
                CalculateReturnType(agrumentCompilationResults),
                FunctionCompiler.CalculateIsNullable(agrumentCompilationResults),
                false,
                CalculateIsAggregate(agrumentCompilationResults));
        }

        #endregion

        #endregion

        #region プライベート ヘルパー メソッド

        /// <summary>
        /// 返値の型を、引数から算出します。
        /// </summary>
        /// <param name="agrumentCompilationResults">引数</param>
        /// <returns>引数から算出した返値の型</returns>
        private static DataType CalculateReturnType(
            ExpressionCompilationResult[] agrumentCompilationResults)
        {
            // Indexing element 0 requires at least one argument; an empty array would throw here.
            var result = agrumentCompilationResults[0].DataType;

            // The loop revisits element 0 as well, which leaves the result unchanged because the
            // minimum of a value with itself is that value.
            foreach (var r in agrumentCompilationResults)
            {
                // Folding pairwise gives the overall minimum; for arguments whose enum values are
                // 5, 2 and 4, the result goes 5, 2, 2, 2.
                result = GetHigherPrecedenceType(result, r.DataType);
            }

            return result;
        }

        private static DataType GetHigherPrecedenceType(DataType dataType1, DataType dataType2)
        {
            // "Higher precedence" means the smaller enum value, so the declaration order of
            // DataType decides which type wins.
            return dataType1 < dataType2 ? dataType1 : dataType2;
        }

        #endregion
    }
}
