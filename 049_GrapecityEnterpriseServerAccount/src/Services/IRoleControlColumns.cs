using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Account.Services
{
    public interface IRoleControlColumns
    {
        string Role { get; }
        IReadOnlyList<string> Columns { get; }
    }
}
