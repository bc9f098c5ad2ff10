/*
 * Request models for role document column endpoints. RoleBizModel and RolesColumnImportModel
 * implement the service-layer interfaces so the import body can go straight to the service.
 */
using Grapecity.Enterprise.Server.Account.Services;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Account.Controllers
{
    public class RoleControlColumnViewModel
    {
        public string Role { get; set; }
        public List<string> Columns { get; set; }
    }

    public class RoleBizModel : IRoleBizModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string TenantId { get; set; }
        public string[] Columns { get; set; }
    }

    public class RolesColumnImportModel : IRolesColumnImportModel
    {
        public RoleBizModel[] Roles { get; set; }
        /// <summary>
        /// The explicit interface member exposes the concrete array as IRoleBizModel[] through
        /// array covariance, so the model binder fills a concrete type while the service sees only
        /// the interface.
        /// </summary>
        IRoleBizModel[] IRolesColumnImportModel.Roles => this.Roles;
    }
}
