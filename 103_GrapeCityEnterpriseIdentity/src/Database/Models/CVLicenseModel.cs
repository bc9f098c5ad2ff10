using System.ComponentModel.DataAnnotations;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Values are equal to the member names, so they can be stored and compared as plain text.
    /// </summary>
    public static class CVLicenseType
    {
        public const string Trial = nameof(Trial);
        public const string Perpetual = nameof(Perpetual);
    }

    /// <summary>
    /// Validation results as text; Existed is a separate value from Valid and must be handled on
    /// its own.
    /// </summary>
    public static class CVLicenseValidityType
    {
        public const string Disabled = nameof(Disabled);
        /// <summary>
        /// 格式不正确或验签失败
        /// </summary>
        public const string Invalid = nameof(Invalid);
        /// <summary>
        /// 过期
        /// </summary>
        public const string Expired = nameof(Expired);
        /// <summary>
        /// 已存在
        /// </summary>
        public const string Existed = nameof(Existed);
        /// <summary>
        /// 未过期
        /// </summary>
        public const string Valid = nameof(Valid);
    }

    /// <summary>
    /// Ordinals follow declaration order, None being 0; inserting members shifts stored values.
    /// </summary>
    public enum CVLicenseStatus
    {
        /// <summary>
        /// 未提供license
        /// </summary>
        None,
        /// <summary> 
        /// 有可用的license，没有License能够解析，这种情况下，检查当前license
        /// 1. 是否在验证期内，
        /// 2. 是否相应的特性
        /// </summary>
        Normal,
        /// <summary> 
        /// 没有能解析的license, 且 当前license 已经过期
        /// </summary>
        Expired,
    }
}
