/*
 * Defines error codes as string constants whose values equal their own names, so a code reads the
 * same in output text as in source; being const, they are copied into calling assemblies at
 * compile time.
 */
namespace ServiceMonitor.Utils
{
    /// <summary>
    /// 错误代码
    /// </summary>
    public class ErrorCode
    {
        public const string InvalidParameter = "InvalidParameter";

        public const string EmptyConfigName = "EmptyConfigName";

        public const string GetConfigFailed = "GetConfigFailed";

        public const string SetConfigFailed = "SetConfigFailed";

        public const string SaveConfigFailed = "SaveConfigFailed";

        public const string EmptyServiceName = "EmptyServiceName";

        public const string ServiceNotExist = "ServiceNotExist";

        public const string FailedRestartAllServices = "FailedRestartAllServices";

        public const string FailedRestartService = "FailedRestartService";
    }
}
