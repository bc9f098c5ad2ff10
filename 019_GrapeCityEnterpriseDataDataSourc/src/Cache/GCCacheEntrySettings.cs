/*
 * Per-entry expiration settings that ToCacheEntryOptions turns into MemoryCacheEntryOptions.
 * Expiration is in minutes, and whether it acts as sliding or relative-to-now depends on
 * ExpirationMode.
 */
using System;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Microsoft.Extensions.Caching.Memory;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Cache
{
    public class GCCacheEntrySettings
    {
        /// <summary>
        /// Never assigned, so it holds the enum's default value.
        /// </summary>
        private readonly CacheExpirationMode DefaultExpirationMode;

        private readonly int DefaultExpirationTime = 30;

        public GCCacheEntrySettings()
        {
            this.ExpirationMode = DefaultExpirationMode;
            this.Expiration = DefaultExpirationTime;
            this.Priority = CacheItemPriority.Normal;
        }

        public CacheExpirationMode ExpirationMode { get; set; }

        public DateTime? AbsoluteExpiration { get; set; }

        public int? Expiration { get; set; }

        public CacheItemPriority Priority { get; set; }

        public MemoryCacheEntryOptions ToCacheEntryOptions()
        {
            var options = new MemoryCacheEntryOptions();

            // Copied in every mode, so a configured absolute date also bounds sliding and relative
            // entries.
            options.AbsoluteExpiration = this.AbsoluteExpiration;
            switch (this.ExpirationMode)
            {
                case CacheExpirationMode.Sliding:
                    // Example: the default Expiration of 30 gives a 30-minute sliding window.
                    options.SlidingExpiration = TimeSpan.FromMinutes(this.Expiration.Value);
                    break;
                case CacheExpirationMode.AbsoluteRelativeToNow:
                    options.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(this.Expiration.Value);
                    break;
                case CacheExpirationMode.Absolute:
                    // Absolute mode relies solely on AbsoluteExpiration and fails if that date is
                    // missing.
                    if (!AbsoluteExpiration.HasValue)
                    {
                        throw new GcException(GcErrorCode.MissingConfig).AddInfo("ConfigName", "CacheExpirationMode." + CacheExpirationMode.Absolute.ToString());
                    }
                    break;
                default:
                    break;
            }
            return options;
        }
    }
}
