/*
 * Represents a DingTalk role that belongs to a named group and carries the user ids assigned to
 * it. AddUsers merges incoming ids into the list without duplicates, and Id and Name derive their
 * text from the group and role fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkRole : IExternalRole
    {
        private readonly long _groupId;
        private readonly string _groupName;
        private readonly long _id;
        private readonly string _name;
        private IList<string> _users;

        public DingTalkRole()
        {
            _users = new List<string>();
        }

        public DingTalkRole(long groupId, string groupName, long id, string name)
            : this()
        {
            _groupId = groupId;
            _groupName = groupName;
            _id = id;
            _name = name;
        }

        public void AddUsers(IEnumerable<string> users)
        {
            // A null or empty input leaves the list unchanged.
            if (users != null && users.Any())
            {
                // The merge builds a new list, comparing ids case-sensitively. For example,
                // ["a","b"] plus ["b","c","c"] gives ["a","b","c"].
                _users = _users.Concat(users).Distinct(StringComparer.Ordinal).ToList();
            }
        }

        public long GroupId => _groupId;
        public long RoleId => _id;
        /// <summary>
        /// With groupId 3 and id 7, Id gives "3:7".
        /// </summary>
        public string Id => $"{_groupId}:{_id}";
        /// <summary>
        /// With group "Sales" and role "Manager", Name gives "[Sales]Manager". The parameterless
        /// constructor leaves both names null, which gives "[]".
        /// </summary>
        public string Name => "[" + _groupName + "]" + _name;
        public IEnumerable<string> Users => _users;
    }
}
