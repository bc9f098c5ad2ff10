namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    /// <summary>
    /// Options of tenant queries.
    /// </summary>
    public class TenantOptions
    {
    }

    /// <summary>
    /// Options of role queries.
    /// </summary>
    public class RoleOptions
    {
    }
}
