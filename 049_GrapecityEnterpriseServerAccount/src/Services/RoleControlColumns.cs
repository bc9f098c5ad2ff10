/*
 * A read-only pair of a role and the document columns it may see, built inside the assembly. The
 * column list is copied at construction, so later changes to the caller's list do not show through
 * Columns.
 */
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Account.Services;

namespace Grapecity.Enterprise.Server.Account.Services
{
    public class RoleControlColumns : IRoleControlColumns
    {
        private string _role;
        private List<string> _columns;

        internal RoleControlColumns(string role, IList<string> columns)
        {
            _role = role;
            // The List constructor throws ArgumentNullException when columns is null.
            _columns = new List<string>(columns);
        }

        public string Role => _role;
        public IReadOnlyList<string> Columns => _columns;
    }
}
