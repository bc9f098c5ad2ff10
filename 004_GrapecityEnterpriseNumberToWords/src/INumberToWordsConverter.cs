namespace Grapecity.Enterprise.NumberToWords
{
    /// <summary>
    ///     提供将数字转换为文本的表示方式。
    /// </summary>
    interface INumberToWordsConverter
    {
        /// <summary>
        ///     返回此实例中数字的 <see cref="T:System.String" /> 表示形式。
        /// </summary>
        /// <param name="number">要转换的数字</param>
        /// <returns>此实例中数字的 <see cref="T:System.String" /> 表示形式。</returns>
        string Convert(double number);
    }
}
