/*
 * Request body that carries the roles to import.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class RolesImportModel
    {
        public System.Collections.Generic.List<RoleBizModel> Roles { get; set; }
    }
}
