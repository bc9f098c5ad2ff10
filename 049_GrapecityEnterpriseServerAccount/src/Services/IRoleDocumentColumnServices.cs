using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Account.Services
{
    /// <summary>
    /// Which document columns each role sees, kept in the storage.
    /// </summary>
    public interface IRoleDocumentColumnServices
    {
        IReadOnlyList<string> AllowedColumn { get; }
        Task<List<string>> GetRoleDocumentColumnByRoleAsync(IStorageSession session, string role);
        Task<List<IRoleControlColumns>> GetRoleDocumentColumnsAsync(IStorageSession session);
        Task<bool> UpdateRoleDocumentColumnsAsync(IStorageSession session, string role, List<string> columns);
        Task<bool> ImportRoleDocumentColumnsAsync(IStorageSession session, IRolesColumnImportModel roleColumns);
        Task<bool> RemoveRoleDocumentColumnsAsync(IStorageSession session, string role);
    }
}
