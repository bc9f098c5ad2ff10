/*
 * Enumerations for license key kinds, license check outcomes and activation results.
 */
namespace GrapeCity.Enterprise.Identity.Services.License
{
    public enum KeyTypeUS
    {
        Trial = 1,
        Perpetual = 2,
        Annual = 3,
    }

    /// <summary>
    /// License验证结果
    /// </summary>
    public enum LicenseStatus : int
    {
        None = 0,
        InTrial = 1,
        GracePeriod = 2,
        TrialExpired = 3,
        Licensed = 4,
        KeyExpired = 5,
        PerpetualLicenseVerionNotMatch = 6,
        /// <summary>
        /// These two are single-bit values far above the small codes: 128 &lt;&lt; 10 is 131072 and
        /// 128 &lt;&lt; 9 is 65536.
        /// </summary>
        CNExpired = 128 << 10,
        CNVersionNotMatch = 128 << 9,
    }

    public enum ActiveResulEnum
    {
        Succeed = 0,
        Failed = 1,
        NeedOfflineActive = 2,
    }
}
