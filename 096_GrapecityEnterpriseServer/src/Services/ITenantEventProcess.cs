/*
 * Callback contract run when a tenant is deleted, with an untyped argument.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public interface ITenantEventProcess
    {
        void OnTenantDeleted(object arg);
    }
}
