using System;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// How long a file deployed to the local store is kept: forever, or until a UTC date.
    /// </summary>
    public abstract class StoreExpirationPolicy
    {
        private StoreExpirationPolicy() { }

        public sealed class NeverExpire : StoreExpirationPolicy
        {
        }

        public sealed class ExpireAtDate : StoreExpirationPolicy
        {
            public DateTime ExpirationDateUtc { get; }

            public ExpireAtDate(DateTime expirationDateUtc)
            {
                ExpirationDateUtc = expirationDateUtc.ToUniversalTime();
            }
        }
    }
}
