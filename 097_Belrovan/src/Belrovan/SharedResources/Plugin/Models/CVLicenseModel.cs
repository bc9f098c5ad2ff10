namespace Belrovan.SharedResources.Plugin.Models
{
    /// <summary>
    /// CVLicenseStatus
    /// </summary>
    public enum CVLicenseStatus
    {
        /// <summary>
        /// Zero is None, so a default or uninitialised status reads as None rather than Normal or
        /// Expired.
        /// </summary>
        None = 0,
        Normal,
        Expired,
    }

    /// <summary>
    /// NoLicense is zero, so an unset validate status means no licence, never Trial or Licensed.
    /// </summary>
    public enum CVLicenseValidateStatus
    {
        /// <summary>
        /// 没有授权
        /// </summary>
        NoLicense = 0,

        /// <summary>
        /// 试用版
        /// </summary>
        Trial,

        /// <summary>
        /// 试用版已过期
        /// </summary>
        TrialExpired,

        /// <summary>
        /// 已授权
        /// </summary>
        Licensed,

        /// <summary>
        /// Trial use has ended for this visual.
        /// </summary>
        TrialEnd

    }
}
