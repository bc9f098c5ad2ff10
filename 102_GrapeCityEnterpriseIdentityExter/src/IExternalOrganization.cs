/*
 * Read-only view of an external organization: its id, name, parent id, manager and user lists, and
 * sort order.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public interface IExternalOrganization
    {
        string Id { get; }

        string Name { get; }

        string ParentId { get; }

        IEnumerable<string> Managers { get; }

        IEnumerable<string> Users { get; }

        int Order { get; }
    }
}
