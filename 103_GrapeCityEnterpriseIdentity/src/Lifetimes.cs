namespace GrapeCity.Enterprise.Identity
{
    /// <summary>
    /// Lifetimes
    /// </summary>
    public static class Lifetimes
    {
        /// <summary>
        /// OAuth 2.0 授权码模式返回的授权码有效期，默认300秒。
        /// </summary>
        public const int DefaultAuthCodeLifetime = 300;

        /// <summary>
        /// OIDC Identity token默认有效期300秒。
        /// </summary>
        public const int DefaultIdentityTokenLifetime = 300;

        /// <summary>
        /// OAuth 2.0默认Token的有效期，60秒。设置为1即为客户端启用无感知刷新 Token 。
        /// </summary>
        public const int DefaultAccessTokenLifetime = 60;

        /// <summary>
        /// OAuth 2.0客户端模式默认AccessToken的有效期, 7天
        /// </summary>
        public const int DefaultAccessTokenLifetimeForClientCridential = 60 * 60 * 24 * 7;

        /// <summary>
        /// 10年
        /// </summary>
        public const int TenYears = 60 * 60 * 24 * 365 * 10;

        /// <summary>
        /// All values in this class are in seconds; for example, 7 days is 604800 and the reset
        /// code period is 86400.
        /// </summary>
        public const int FiveMinutes = 300;

        /// <summary>
        /// 默认密码重置验证代码的有效期
        /// </summary>
        public const int DefaultResetPasswordCodeValidityPeriod = 60 * 60 * 24;

        /// <summary>
        /// 一小时
        /// </summary>
        public const int OneHour = 3600;
    }
}
