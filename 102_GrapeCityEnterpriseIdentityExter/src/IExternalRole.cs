/*
 * Read-only view of an external role: its id, its name and its users.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public interface IExternalRole
    {
        string Id { get; }

        string Name { get; }

        IEnumerable<string> Users { get; }
    }
}
