using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Services
{
    /// <summary>
    /// 目前自定义语言的翻译问题只有两种解决方案：
    /// 1.各服务端自行提供多语言的外部文件，这份外部文件会对每个服务产生影响
    /// 2.通过服务层提供接口支持，这种方式各个server均可访问，不会产生影响，且接口可拓展性较强
    /// 本类就是提供解决方案2相关服务的接口
    /// </summary>
    public interface IIdentityCustomLanguageService
    {
        /// <summary>
        /// GetSupportedLanguages from the server of languages
        /// </summary>
        /// <returns></returns>
        List<CustomLanguage> GetSupportedLanguages();

        /// <summary>
        /// get language resources from the server of languages
        /// </summary>
        /// <param name="languageCode">example:'zh_CN'</param>
        /// <param name="nameSpace"></param>
        /// <returns></returns>
        Task<List<string>> GetLanguageResourcesAsync(string languageCode, string nameSpace);
    }
}
