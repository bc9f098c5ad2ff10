using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces
{
    /// <summary>
    /// 自定义多语言包内容的接口内容
    /// </summary>
    public interface ICustomLanguagePackageContentService
    {
        /// <summary>
        /// 根据 PackageId 获取多语言包的翻译数据
        /// </summary>
        Task<List<LocalData>> GetLocaleDataByPackageIdAsync(string packageId, string targetKey);

        ///<summary>
        ///将自定义多语言包写入数据库
        /// </summary>
        Task<bool> AddPackageLocaleAsync(string packageId, string lngCode,
            string referenceLngCode, Stream packageStream);

        ///<summary>
        ///删除数据库中的自定义多语言包
        /// </summary>
        Task<bool> DeletePackageLocaleAsync(string packageId);

#nullable enable
        ///<summary>
        ///根据语言代码从数据库中读取自定义多语言包的数据
        /// </summary>
        Task<List<LocalData>> GetLocaleDataByLanguageCodeAsync(string lngCode, string targetKey);
#nullable disable
    }
}
