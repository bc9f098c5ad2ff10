/*
 * Template for group lookups: a subclass supplies the filter and the post-filter, CreateRequest
 * builds a search request with that filter, and ProcessResponse turns the server's reply into a
 * sorted list of group names. Callers send the request built here, then pass its response back
 * together with the same user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.SearchStrategy
{
	/// <summary>
	/// 检索用户组的搜寻策略概念类
	/// </summary>
	internal abstract class GroupSearchStrategy : SearchStrategy
	{
		protected abstract string CreateGroupFilter(UserInfo userInfo);

		protected abstract IEnumerable<GroupInfo> FilterUserGroups(UserInfo userInfo, IEnumerable<GroupInfo> groups);

		protected GroupSearchStrategy(SearchFacilityBase searchFacility)
			: base(searchFacility)
		{
		}

		/// <summary>
		/// 构建检索用户自身所属的用户组的请求信息。
		/// </summary>
		/// <param name="baseDn">检索基准的 LDAP</param>
		/// <param name="userInfo">用户信息</param>
		/// <param name="attributes">需要返回的属性名列表；未指定时或包含 * 时，则返回所有的属性名。</param>
		/// <returns>返回检索用户组的 <see cref="SearchRequest"/> 实例，若构建过程异常时返回 <see langword="null"/>。</returns>
		public SearchRequest CreateRequest(string baseDn, UserInfo userInfo, params string[] attributes)
		{
			var filter = CreateGroupFilter(userInfo);
			// A subclass may return null to signal that it has no usable filter, and the caller
			// then gets no request.
			if (filter == null)
				return null;
			var request = CreateRequest(baseDn, attributes);
			request.Filter = filter;
			// "cn" is always added on top of the caller's attributes.
			request.Attributes.Add("cn");
			return request;
		}

		/// <summary>
		/// 根据处理用户信息的检索结果用户组列表。
		/// </summary>
		/// <param name="userInfo">用户信息</param>
		/// <param name="response">用户组检索结果</param>
		/// <returns>若分析过程没有异常则返回用户属组的列表 <see cref="IEnumerable{String}"/>，否则返回 <see langword="null"/>。</returns>
		public IEnumerable<string> ProcessResponse(UserInfo userInfo, SearchResponse response)
		{
			if (userInfo == null || response == null)
				return null;

			// Deferred query: entries are filtered to groups and converted only when the result is
			// enumerated below.
			var groupInfos =
				from x in response.Entries
				where SearchFacility.IsGroupEntry(x)
				select SearchFacility.MakeGroupInfo(x);

			// Names are deduplicated and sorted ignoring case, so "Sales" and "sales" collapse
			// into one entry, the one that comes first.
			return FilterUserGroups(userInfo, groupInfos)
				.Select(x => x.Name)
				.Distinct(StringComparer.InvariantCultureIgnoreCase)
				.ToList()
				.OrderBy(x => x, StringComparer.InvariantCultureIgnoreCase);
		}
	}
}
