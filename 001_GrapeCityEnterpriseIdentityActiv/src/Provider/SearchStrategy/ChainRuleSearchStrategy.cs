/*
 * Asks the directory for the user's groups with the facility's UserGroupFilter, whose only
 * placeholder {0} receives the escaped user DN, and passes the results through the facility's
 * FilterUserGroups.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.SearchStrategy
{
	/// <summary>
	/// 级联方式检索用户组的搜寻策略概念类；
	/// </summary>
	internal class ChainRuleSearchStrategy : GroupSearchStrategy
	{
		public ChainRuleSearchStrategy(SearchFacilityBase searchFacility) : base(searchFacility)
		{
		}

		protected override string CreateGroupFilter(UserInfo userInfo)
		{
			return string.Format(SearchFacility.UserGroupFilter, Utils.EscapeFilterValue(userInfo.Dn));
		}

		protected override IEnumerable<GroupInfo> FilterUserGroups(UserInfo userInfo, IEnumerable<GroupInfo> groups)
		{
			return SearchFacility.FilterUserGroups(userInfo, groups);
		}
	}
}
