using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    /// <summary>
    /// Password reset requests sent by e-mail.
    /// </summary>
    public interface IResetPasswordManagementService : IModelManagementService<string, ResetPasswordModel, ResetPasswordModel>
    {
    }
}
