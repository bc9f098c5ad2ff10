/*
 * Requests every group with the facility's fixed AllGroupFilter, whatever the user, and leaves it
 * to the facility's FilterUserGroups to keep only the groups this user belongs to.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.SearchStrategy
{
	/// <summary>
	/// 检索所有用户组的搜寻策略概念类；
	/// </summary>
	internal class AllGroupSearchStrategy : GroupSearchStrategy
	{
		public AllGroupSearchStrategy(SearchFacilityBase searchFacility) : base(searchFacility)
		{
		}

		protected override string CreateGroupFilter(UserInfo userInfo)
		{
			return SearchFacility.AllGroupFilter;
		}

		protected override IEnumerable<GroupInfo> FilterUserGroups(UserInfo userInfo, IEnumerable<GroupInfo> groups)
		{
			return SearchFacility.FilterUserGroups(userInfo, groups);
		}
	}
}
