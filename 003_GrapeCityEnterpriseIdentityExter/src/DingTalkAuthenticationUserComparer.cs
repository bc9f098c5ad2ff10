/*
 * Treats two users as equal when their UserId strings match ordinally, ignoring all other fields;
 * two nulls count as equal.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkAuthenticationUserComparer : IEqualityComparer<DingTalkAuthenticationUser>
    {
        public bool Equals(DingTalkAuthenticationUser x, DingTalkAuthenticationUser y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }
            return string.Equals(x.UserId, y.UserId, System.StringComparison.Ordinal);
        }

        public int GetHashCode(DingTalkAuthenticationUser obj)
        {
            // Hashes only UserId, matching what Equals compares.
            return obj.UserId.GetHashCode();
        }
    }
}
