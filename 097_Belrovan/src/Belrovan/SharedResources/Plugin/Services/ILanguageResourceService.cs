using System.Collections.Generic;
using System.Threading.Tasks;
using Belrovan.SharedResources.Plugin.ErrorHandling;
using Belrovan.SharedResources.Plugin.ViewModels;

namespace Belrovan.SharedResources.Plugin.Services
{
    /// <summary>
    /// LanguageResourceService
    /// </summary>
    public interface ILanguageResourceService
    {
        /// <summary>
        /// GetSupportLanguages
        /// </summary>
        /// <returns>The <see cref="List{String}"/></returns>
        Task<List<string>> GetSupportLanguages();
        
        /// <summary>
        /// Validate LanguageResourceViewModel
        /// </summary>
        /// <returns>The <see cref="Task{ErrorModel}"/></returns>
        Task<ErrorModel> CheakLanguageResourceViewModel(LanguageResourceViewModel model);
    }
}
