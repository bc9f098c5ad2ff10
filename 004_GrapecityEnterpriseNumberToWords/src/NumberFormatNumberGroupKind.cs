namespace Grapecity.Enterprise.NumberToWords
{
    /// <summary>
    ///     定义数字组的类型。
    /// </summary>
    enum NumberFormatNumberGroupKind
    {
        /// <summary>
        ///     未知类型。
        /// </summary>
        Unknown,

        /// <summary>
        ///     所有数字位均为0。
        /// </summary>
        Zero,

        /// <summary>
        ///     所有数字均非0。
        /// </summary>
        NonZero,

        /// <summary>
        ///     起始数位等于0。
        /// </summary>
        IsNaN,
    }
}
