/*
 * Treats two users as equal by an ordinal, case-sensitive comparison of UserId and hashes that
 * same UserId, so equal users share a hash code.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public class WeChat4WorkAuthenticationUserComparer : IEqualityComparer<WeChat4WorkAuthenticationUser>
    {
        public bool Equals(WeChat4WorkAuthenticationUser x, WeChat4WorkAuthenticationUser y)
        {
            return string.Equals(x.UserId, y.UserId, System.StringComparison.Ordinal);
        }

        public int GetHashCode(WeChat4WorkAuthenticationUser obj)
        {
            return obj.UserId.GetHashCode();
        }
    }
}
