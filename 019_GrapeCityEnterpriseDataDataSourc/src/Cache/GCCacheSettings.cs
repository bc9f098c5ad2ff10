/*
 * Connection-level cache switch, off by default, plus the scan interval in minutes (5 by default)
 * by which GCCacheFactory chooses a shared MemoryCache.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Cache
{
    public class GCCacheSettings
    {
        private readonly int DefaultExpirationScanFrequency = 5;

        public  GCCacheSettings()
        {
            this.Enabled = false;
            this.ExpirationScanFrequence = DefaultExpirationScanFrequency;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public int ExpirationScanFrequence { get; set; }
    }
}
