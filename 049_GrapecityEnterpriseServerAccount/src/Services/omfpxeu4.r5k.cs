/*
 * Keeps, per role, the list of document columns that role may use, stored as one
 * RoleDocumentColumn row per role and column pair and accessed through a caller-supplied
 * IStorageSession. Read methods return one role's columns or all roles grouped. Write methods
 * sync, import or delete rows, then call ApplyChangesAsync once. If an exception is thrown they
 * log it and return false. The _allowedColumn whitelist filters which columns may be added.
 */
using Grapecity.Enterprise.Server.Account.Model;

using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Account.Services
{
    public class RoleDocumentColumnServices : IRoleDocumentColumnServices
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Only these names are ever added by update or import. Rows already stored with other
        /// names are still returned and can still be deleted.
        /// </summary>
        private readonly List<string> _allowedColumn = new List<string>() { "type", "updateBy", "updated", "createBy", "created", "description", "references", "permissions", "categories" };

        public RoleDocumentColumnServices(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory?.CreateLogger<RoleDocumentColumnServices>();
        }
        public IReadOnlyList<string> AllowedColumn
        {
            get { return _allowedColumn; }
        }
        /// <summary>
        /// Exact match on the role string. Returns the stored columns unfiltered, with no
        /// de-duplication, so duplicate rows show up twice.
        /// </summary>
        public async Task<List<string>> GetRoleDocumentColumnByRoleAsync(IStorageSession session, string role)
        {
            var query = session.Query<RoleDocumentColumn>()
                .Where(item => item.Value.Role.Equals(role))
                .Select(item => item.Value.Column);

            var roleDocsColumn = await session.AsAsync(query).ToListAsync();
            return roleDocsColumn;
        }

        /// <summary>
        /// Distinct drops repeated role and column pairs before grouping. Example: rows (a,type),
        /// (a,created), (b,type) give a:[type, created] and b:[type].
        /// </summary>
        public async Task<List<IRoleControlColumns>> GetRoleDocumentColumnsAsync(IStorageSession session)
        {
            var query = session.Query<RoleDocumentColumn>()
                .Select(item => new { item.Value.Role, item.Value.Column })
                .Distinct();

            var items = await session.AsAsync(query).ToListAsync();
            var res = new Dictionary<string, List<string>> { };
            foreach(var item in items)
            {
                // The first pair seen for a role creates its list, and later pairs append to it.
                if (res.TryGetValue(item.Role,out var columns))
                    columns.Add(item.Column);
                else
                    res.Add(item.Role, new List<string>{ item.Column});
            }

            return res.Select((kp)=> new RoleControlColumns(kp.Key,kp.Value)).ToList<IRoleControlColumns>();

        }

        /// <summary>
        /// 更新role的文档数据权限
        /// </summary>
        public async Task<bool> UpdateRoleDocumentColumnsAsync(IStorageSession session, string role, List<string> columns)
        {
            try
            {
                var query = session.Query<RoleDocumentColumn>()
                    .Where(item => item.Value.Role == role)
                    .Select(item => new { item.Id, item.Value.Column });
                var existColumns = await session.AsAsync(query).ToListAsync();
                var existColumnNames = existColumns.Select(item => item.Column).ToList();

                // Example: stored {type, created} with requested {type, description, foo} adds
                // description only. foo is not whitelisted, and type already exists.
                var addColumns = columns
                    .Where(c => _allowedColumn.Contains(c) && existColumnNames.Contains(c) == false)
                    .ToList();
                foreach (var c in addColumns)
                {
                    await session.AddAsync(new RoleDocumentColumn
                    {
                        Role = role,
                        Column = c
                    });
                }


                // Removal ignores the whitelist. In the example above, created is deleted, and so
                // is any stored column missing from the request.
                var removeColumns = existColumns.Where(c => columns.Contains(c.Column) == false).ToList();
                foreach (var column in removeColumns)
                {
                    await session.DeleteAsync<RoleDocumentColumn>(column.Id);
                }

                // Adds and deletes are queued on the session and committed together here. Without
                // this call, nothing is persisted.
                await session.ApplyChangesAsync();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"UpdateRoleDocumentColumnsAsync failed");
                return false;
            }
        }

        /// <summary>
        /// 导入role的文档数据权限
        /// </summary>
        public async Task<bool> ImportRoleDocumentColumnsAsync(IStorageSession session, IRolesColumnImportModel roleColumns)
        {
            try
            {
                var query = session.Query<RoleDocumentColumn>()
                    //只导入gloal$的数据
                    .Where(item => item.Value.Role.StartsWith("global$"))
                    .Select(item => new { item.Value.Role, item.Value.Column })
                    .Distinct();

                var existColumns = await session.AsAsync(query).ToListAsync();

                foreach (var role in roleColumns.Roles)
                {
                    // Roles with a TenantId, or with null or empty Columns, are skipped silently.
                    if (string.IsNullOrEmpty(role.TenantId) && role.Columns != null && role.Columns.Length >= 1)
                    {
                        // A role named admin is stored as global$admin, matching the prefix filter
                        // of the query above.
                        var roleId = "global$" + role.Name;
                        // Skips pairs already stored and non-whitelisted names. Distinct stops a
                        // column repeated in the import from being added twice.
                        var newColumns = role.Columns.Where(c => _allowedColumn.Contains(c) && existColumns.Any((ec) => ec.Role == roleId && ec.Column == c) == false).Distinct();
                        foreach (var c in newColumns)
                        {
                            await session.AddAsync(new RoleDocumentColumn
                            {
                                Role = roleId,
                                Column = c
                            });
                        }
                    }

                }

                await session.ApplyChangesAsync();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"ImportRoleDocumentColumnsAsync failed");
                return false;
            }
        }

        /// <summary>
        /// 删除Role的文档数据权限
        /// </summary>
        public async Task<bool> RemoveRoleDocumentColumnsAsync(IStorageSession session, string role)
        {
            try
            {
                var query = session.Query<RoleDocumentColumn>()
                    .Where(item => item.Value.Role == role)
                    .Select(item => item.Id);

                var items = await session.AsAsync(query).ToListAsync();
                foreach (var item in items)
                {
                    await session.DeleteAsync<RoleDocumentColumn>(item);
                }
                await session.ApplyChangesAsync();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"RemoveRoleDocumentColumnsAsync failed,Role:{role}");
                return false;
            }
        }
    }

}
