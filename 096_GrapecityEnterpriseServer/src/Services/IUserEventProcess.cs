/*
 * Callback contract run when a user is deleted, with an untyped argument.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public interface IUserEventProcess
    {
        void OnUserDeleted(object arg);
    }
}
