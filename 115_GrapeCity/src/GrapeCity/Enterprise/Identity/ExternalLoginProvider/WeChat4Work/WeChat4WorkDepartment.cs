/*
 * Holds one department as read from the platform: a numeric id, a name, an optional parent id, a
 * sort order, and lists of manager and user ids. The id is exposed as a long (DepartmentId) and as
 * a string (Id), and the parent id likewise. The provider creates departments first and then
 * merges their members in through AddManagers and AddUsers. Both lists stay free of duplicates
 * under ordinal comparison.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public class WeChat4WorkDepartment : IExternalOrganization
    {
        private readonly long _id;

        private readonly string _name;
        private long? _parentId;
        private int _order;
        private IList<string> _managers;
        private IList<string> _users;

        public WeChat4WorkDepartment()
        {
            _managers = new List<string>();
            _users = new List<string>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that _managers and _users exist before
        /// AddManagers and AddUsers concatenate onto them. A null managers or users argument leaves
        /// its list empty.
        /// </summary>
        public WeChat4WorkDepartment(long id, string name, long? parentId = null,
            int order = 1, IEnumerable<string> managers = null, IEnumerable<string> users = null) : this()
        {
            _id = id;
            _name = name;
            _parentId = parentId;
            _order = order;
            this.AddManagers(managers);
            this.AddUsers(users);
        }

        public long DepartmentId => _id;

        public long? ParentDepartmentId => _parentId;

        public string ParentId
        {
            get
            {
                // A missing parent gives null rather than an empty string. A parent of 7 gives
                // "7".
                if (!_parentId.HasValue)
                {
                    return null;
                }

                return _parentId.Value.ToString();
            }
        }

        public IEnumerable<string> Managers => _managers;

        public IEnumerable<string> Users => _users;

        #region IExternalOrganization

        public int Order => _order;

        public string Name => _name;

        public string Id => _id.ToString();

        #endregion IExternalOrganization

        public void SetParentId(int parentId) => _parentId = parentId;

        public void SetOrder(int order) => _order = order;

        public void AddManagers(IEnumerable<string> managers)
        {
            // Null or empty input leaves the list untouched. Otherwise the old ids and the new ids
            // are concatenated, duplicates are dropped with case-sensitive ordinal comparison, and
            // a new list replaces the old one. For example, [a] plus [a, A] gives [a, A].
            if (managers != null && managers.Any())
            {
                _managers = _managers.Concat(managers)
                    .Distinct(System.StringComparer.Ordinal)
                    .ToList();
            }
        }

        public void AddUsers(IEnumerable<string> users)
        {
            // Same merge rule as AddManagers: null or empty input is ignored, and ids are
            // deduplicated case-sensitively.
            if (users != null && users.Any())
            {
                _users = _users.Concat(users)
                    .Distinct(System.StringComparer.Ordinal)
                    .ToList();
            }
        }
    }
}
