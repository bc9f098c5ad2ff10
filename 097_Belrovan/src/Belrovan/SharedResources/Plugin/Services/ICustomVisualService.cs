/*
 * Declares the contract for custom visual licensing: an asynchronous license lookup by visual id,
 * version and token, and a synchronous mapping from a validation model to a validation status.
 */
using System.Threading.Tasks;
using Belrovan.SharedResources.Plugin.Models;

namespace Belrovan.SharedResources.Plugin.Services
{
    public interface ICustomVisualService
    {
        /// <summary>
        /// 获取视觉组件的授权状态
        /// </summary>
        Task<CustomVisualLicenseModel> GetLicenseStatusAsync(string visualId, string visualVersion, string token);

        /// <summary>
        /// 验证
        /// </summary>
        CVLicenseValidateStatus GetValidateStatus(ValidateModel model);
    }
}
