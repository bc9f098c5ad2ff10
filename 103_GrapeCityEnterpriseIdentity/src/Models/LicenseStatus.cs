namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// Status with no trial states; values are fixed numbers, so reordering members is harmless.
    /// </summary>
    public enum PureLicenseStatus
    {
        None = 0,

        Expired = 1,

        VersionNotMatch = 2,
        /// <summary>
        /// 维保期,此段时间续费、升级继续享受产品服务。
        /// </summary>
        GracePeriod = 3,

        /// <summary>
        /// Licensed has the same value 4 in both enums; the other numbers differ between them.
        /// </summary>
        Licensed = 4,
    }

    public enum LicenseStatus
    {
        None = 0,
        /// <summary>
        /// 试用期
        /// </summary>
        InTrial = 1,
        /// <summary>
        /// 维保期,此段时间续费、升级继续享受产品服务。
        /// </summary>
        GracePeriod = 2,
        /// <summary>
        /// 失效期，不可用，需续费、升级
        /// </summary>
        TrialExpired = 3,
        /// <summary>
        /// 使用授权
        /// </summary>
        Licensed = 4,
        /// <summary>
        /// 已过期
        /// </summary>
        KeyExpired = 5,

        /// <summary>
        /// Values 1-6 are plain states and must not be OR-ed together.
        /// </summary>
        PerpetualLicenseVerionNotMatch = 6,

        /// <summary>
        /// Bit 16 sits above the state values, so it can be OR-ed onto a state and tested on its
        /// own.
        /// </summary>
        CNVersionNotMatch = 1 << 16
    }
}
