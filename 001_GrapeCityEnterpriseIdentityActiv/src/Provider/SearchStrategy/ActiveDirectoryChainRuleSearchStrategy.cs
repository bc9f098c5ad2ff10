/*
 * Builds the group filter for Active Directory by filling the facility's UserGroupFilter with the
 * user's primary group SID as {0} and the escaped user DN as {1}.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.SearchStrategy
{
	/// <summary>
	/// 针对 ActiveDirectory 服务器优化的 ChainRuleSearchStrategy 子类；
	/// </summary>
	internal class ActiveDirectoryChainRuleSearchStrategy : ChainRuleSearchStrategy
	{
		public ActiveDirectoryChainRuleSearchStrategy(SearchFacilityBase searchFacility) 
			: base(searchFacility)
		{
		}

		protected override string CreateGroupFilter(UserInfo userInfo)
		{
			return string.Format(SearchFacility.UserGroupFilter,
				ConvertPrimaryGroupSid(userInfo.PrimaryGroupSid),
				Utils.EscapeFilterValue(userInfo.Dn));
		}

		private static string ConvertPrimaryGroupSid(IEnumerable<byte> primaryGroupSid)
		{
			// Writes each SID byte as a backslash and two lowercase hex digits, the LDAP filter
			// escape for binary values: bytes 1, 5, 255 become "\01\05\ff".
			return string.Join("", primaryGroupSid.Select(x => @"\" + x.ToString("x2")).ToArray());
		}
	}
}
