using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// A tenant property value that failed its check, and why.
    /// </summary>
    public class InvalidTenantPropValueModel
    {
        public InvalidTenantPropValueErrorType ErrorType { get; set; }

        public TenantPropValueBizModel Model { get; set; }
    }
}
