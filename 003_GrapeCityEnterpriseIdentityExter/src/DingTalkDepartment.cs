/*
 * Holds one DingTalk department as an external organization. Its numeric id and parent id are
 * stored as longs but exposed as strings. Its manager and user id lists only grow. The full
 * constructor chains to the parameterless one, so both lists exist before AddManagers and AddUsers
 * merge into them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkDepartment : IExternalOrganization
    {
        private readonly long _id;
        private readonly string _name;
        private long? _parentId;
        private int _order;
        private IList<string> _managers;
        private IList<string> _users;

        public DingTalkDepartment()
        {
            _managers = new List<string>();
            _users = new List<string>();
        }
        public DingTalkDepartment(long id,
            string name,
            long? parentId = null,
            int order = 1,
            IEnumerable<string>? managers = null,
            IEnumerable<string>? users = null) : this()
        {
            _id = id;
            _name = name;
            _parentId = parentId;
            _order = order;
            AddManagers(managers);
            AddUsers(users);
        }

        public IEnumerable<string> Managers => _managers;

        public IEnumerable<string> Users => _users;

        public string Id => _id.ToString();

        public string Name => _name;

        /// <summary>
        /// Null when no parent was given, so the department reports no parent.
        /// </summary>
        public string? ParentId => _parentId?.ToString();

        public int Order => _order;

        public void SetParentId(int parentId)
        {
            _parentId = parentId;
        }

        public void SetOrder(int order)
        {
            _order = order;
        }

        /// <summary>
        /// Replaces the list with a new ordinal-distinct union that keeps first-seen order, so [a]
        /// plus [a, A] gives [a, A]. Null or empty input leaves the list untouched.
        /// </summary>
        public void AddManagers(IEnumerable<string>? managers)
        {
            if (managers is not null && managers.Any())
                _managers = _managers.Concat(managers).Distinct(StringComparer.Ordinal).ToList();
        }

        public void AddUsers(IEnumerable<string>? users)
        {
            if (users is not null && users.Any())
                _users = _users.Concat(users).Distinct(StringComparer.Ordinal).ToList();
        }
    }
}
