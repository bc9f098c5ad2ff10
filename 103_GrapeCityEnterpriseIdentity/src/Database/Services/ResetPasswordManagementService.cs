/*
 * Manages password-reset records by reusing the generic model management base, with string keys
 * and ResetPasswordModel as both model type arguments.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Services;

/// <summary>
/// 重置密码服务
/// </summary>
public class ResetPasswordManagementService :
    ModelManagementServiceBase<string, ResetPasswordModel, ResetPasswordModel>,
    IResetPasswordManagementService
{
    /// <summary>
    /// Only forwards the context to the base class; all behavior is inherited.
    /// </summary>
    public ResetPasswordManagementService(ISDbContext dbContext) : base(dbContext)
    {
    }
}
