/*
 * Compiles and validates the arguments of aggregate-function calls, reporting problems by
 * appending ExpressionError entries to the caller's list instead of throwing. CompileAgruments
 * compiles each argument through the shared FunctionCompilerManager against the context entity,
 * producing results in argument order. CheckArguments then reads those results by the same index:
 * it runs the base checks, rejects nested aggregates unless the function is named "Aggregate", and
 * rejects arguments whose type is DataType.Any.
 */
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    /// <summary>
    /// 集計関数の編集器を表すクラスです。
    /// </summary>
    internal class AggregateFunctionCompiler : FunctionCompiler
    {
        #region コンストラクタ

        /// <summary>
        /// 命令編集管理オブジェクトと編集器生成元の関数記述子を指定して、初期化します。
        /// </summary>
        /// <param name="functionCompilerManager">命令編集管理オブジェクト</param>
        /// <param name="functionDescriptor">編集器生成元の関数記述子</param>
        internal AggregateFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        #endregion

        #region オーバーライド メソッド

        #region コンパイル ヘルパー メソッド

        /// <summary>
        /// 関数の編集時に使用される補助メソッドです。
        /// 命令コンテキスト エンティティと、引数群を指定して、引数の型検査を行います。
        /// </summary>
        /// <param name="contextEntity">対象エンティティ</param>
        /// <param name="arguments">編集対象である式を表す引数群</param>
        /// <param name="compilationErrorList">
        /// 関数の式コンパイル処理で発生した全てのエラー
        /// または警告を格納したリスト
        /// </param>
        /// <returns>引数群の編集結果</returns>
        protected override ExpressionCompilationResult[] CompileAgruments(Entity contextEntity, ArgumentCollection arguments, IList<ExpressionError> compilationErrorList)
        {
            // The array is sized to the argument count, so result[i] always belongs to
            // arguments[i]; CheckArguments relies on this pairing by index.
            var result = new ExpressionCompilationResult[arguments.Count];
            for (var i = 0; i < arguments.Count; ++i)
            {
                // Each argument gets its own new context built from the same entity with the flag
                // set to true, and every error found while compiling it goes into the same shared
                // list.
                result[i] = this.FunctionCompilerManager.Compile(arguments[i], new ExpressionCompilationContext(contextEntity, true), compilationErrorList);
            }

            return result;
        }

        /// <summary>
        /// 式中で使用されている引数の個数・型検査を行います。
        /// 集計関数であれば、アグリゲートやneverを返す引数が含まれていないかもチェックします。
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
            // The base checks run first, so their errors come before the aggregate-specific ones
            // in the list.
            base.CheckArguments(arguments, agrumentCompilationResults, compilationErrorList);

            // 集計関数でないときだけ、引数の中に集計関数を含むものはエラー
            if (this.FunctionName != "Aggregate")
            {
                for (var i = 0; i < arguments.Count; ++i)
                {
                    // A call such as Sum over an argument that is itself an aggregate fails here;
                    // only "Aggregate" may wrap aggregate arguments.
                    if (agrumentCompilationResults[i].IsAggregate)
                    {
                        compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.NestedAggregate));
                    }
                }
            }

            // null の引数はエラー
            for (var i = 0; i < arguments.Count; ++i)
            {
                // DataType.Any is the type this check treats as null, and each such argument adds
                // its own error, so two null arguments give two errors.
                if (agrumentCompilationResults[i].DataType == DataType.Any)
                {
                    compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, arguments[i], ErrorMessages.NullInAggregateFunction));
                }
            }
        }

        #endregion

        #endregion
    }
}
