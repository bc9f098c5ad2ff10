/*
 * Defines what a proxied connection needs from its proxy: a URI, a liveness check and an
 * authentication header. It also defines the key names used to describe custom columns.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Proxy
{
    public interface IProxyProvider
    {
        string ProxyUri { get; }

        bool IsAlive();

        System.Net.Http.Headers.AuthenticationHeaderValue AuthenticationHeaderValue { get; }
    }

    internal static class ProxyConstant
    {
        public static class CustomColumn
        {
            public const string COLUMN_NAME = "columnName";
            public const string SOURCE_TYPE = "sourceType";
            public const string TRANS_TYPE = "transType";
            public const string TARGET_TYPE = "targetType";
        }
    }
}
