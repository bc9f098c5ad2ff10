/*
 * An ordered list of roles that only this assembly can create.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    public sealed class RoleCollection : Collection<Role>
    {
        internal RoleCollection() : base()
        {
        }

        public override string ToString()
        {
            // Joins each role's text with commas; an empty collection prints as [].
            return String.Format("[{0}]", String.Join(", ", this.Select(r => r.ToString()).ToArray()));
        }
    }
}
