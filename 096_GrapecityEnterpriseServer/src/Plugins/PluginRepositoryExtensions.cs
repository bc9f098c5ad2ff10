using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Extensions;
using Grapecity.Enterprise.Server.Plugins;
using Microsoft.AspNetCore.Builder;
using IdentityCustomRole = GrapeCity.Enterprise.Identity.Models.CustomRole;
using IdentityCustomRoleActions = GrapeCity.Enterprise.Identity.Models.CustomRoleActions;

namespace Grapecity.Enterprise.Server
{
    public static class PluginRepositoryExtensions
    {
        /// <summary>
        /// Hands the custom roles every plug-in declares to the in-process identity service, which
        /// adds them to its role list.
        /// </summary>
        public static IApplicationBuilder RegisterCustomRoles(this PluginRepository plugins, IApplicationBuilder app)
        {
            var customRoles = plugins.Modules
                .SelectMany(module => module.CustomRoles ?? Enumerable.Empty<CustomRole>())
                .Select(role => new IdentityCustomRole
                {
                    Name = role.Name,
                    Category = role.Category,
                    Order = role.Order,
                    Actions = new KeyValuePair<IdentityCustomRoleActions, IEnumerable<string>>((IdentityCustomRoleActions)(int)role.Actions.Key, role.Actions.Value)
                })
                .ToList();
            return app.RegisterCustomRoles(customRoles);
        }
    }
}
