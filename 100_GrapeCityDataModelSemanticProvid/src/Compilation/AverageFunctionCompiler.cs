/*
 * Compiles Average calls by reusing the aggregate compiler's argument compilation and its
 * nested-aggregate and null checks. Only the return-type calculation is replaced, so that it comes
 * from the function's declared return descriptor instead of the argument types.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    /// <summary>
    /// Average 関数の編集器を表すクラスです。
    /// </summary>
    internal class AverageFunctionCompiler : AggregateFunctionCompiler
    {
        #region コンストラクタ

        /// <summary>
        /// 命令編集管理オブジェクトと編集器生成元の関数記述子を指定して、初期化します。
        /// </summary>
        /// <param name="functionCompilerManager">命令編集管理オブジェクト。</param>
        /// <param name="functionDescriptor">編集器生成元の関数記述子。</param>
        public AverageFunctionCompiler(
            FunctionCompilerManager functionCompilerManager,
            FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor)
        {
        }

        #endregion

        #region オーバーライド メソッド

        /// <summary>
        /// 返値の型を、引数から算出します。
        /// 本メソッドの内容は各関数で異なるため、
        /// このメソッドを実装した、具体的な関数生成クラスを定義して
        /// メソッドの内容を実装します。
        /// </summary>
        /// <param name="agrumentCompilationResults">引数</param>
        /// <returns>引数から算出した返値の型</returns>
        protected override DataType CalculateReturnType(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            // The argument results are ignored, so the result type is the one declared in
            // ReturnDescriptor, whatever the argument types are.
            return ReturnDescriptor.DataType;
        }

        #endregion
    }
}
