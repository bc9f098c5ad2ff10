/*
 * Represents an external role with a numeric id, a name and a list of user ids. The user list is
 * kept free of duplicates by ordinal, case-sensitive comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public class WeChat4WorkRole : IExternalRole
    {
        private readonly long _id;
        private readonly string _name;
        private IList<string> _users;

        public WeChat4WorkRole()
        {
            _users = new List<string>();
        }

        /// <summary>
        /// A null or empty users argument leaves the list empty.
        /// </summary>
        public WeChat4WorkRole(long id, string name, IEnumerable<string> users = null): this()
        {
            _id = id;
            _name = name;
            AddUsers(users);
        }

        /// <summary>
        /// The parameterless constructor leaves the id at 0, so Id returns "0" and Name is null.
        /// </summary>
        public string Id => _id.ToString();

        public long RoleId => _id;

        // 角色/标签名称
        public string Name => _name;

        public IEnumerable<string> Users => _users;

        public void AddUsers(IEnumerable<string> users)
        {
            if (users != null && users.Any())
            {
                // Each call builds a new list instead of changing the old one, so an enumerable
                // already taken from Users keeps the earlier contents. For example, ["a","b"] plus
                // ["b","B"] gives a, b and B.
                _users = _users.Concat(users).Distinct(StringComparer.Ordinal).ToList();
            }
        }
    }
}
