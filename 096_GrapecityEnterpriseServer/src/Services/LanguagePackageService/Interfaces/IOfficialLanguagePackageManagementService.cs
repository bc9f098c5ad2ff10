/*
 * Manages official server language packages, each identified by a language code and a product
 * version. Packages can be imported from a stream or listed. A single package can be looked up as
 * metadata in an Envelope, or opened as a zip archive.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces
{
    /// <summary>
    /// 服务端多语言包服务
    /// </summary>
    public interface IOfficialLanguagePackageManagementService
    {
        ///<summary>
        ///根据 cyravexVersion和LanguageCode 获取服务器端多语言包
        /// </summary>
        Task<Envelope<OfficialLanguagePackage>> GetAsync(string lngCode, string cyravexVersion);

        /// <summary>
        /// Takes the version first and the language code second, the reverse of GetAsync's order,
        /// and opens the package content as a ZipArchive.
        /// </summary>
        Task<ZipArchive> ReadAsync(string cyravexVersion, string languageCode);

        ///<summary>
        ///获取全部服务器端多语言包
        /// </summary>
        Task<List<Envelope<OfficialLanguagePackage>>> GetAllAsync();

        ///<summary>
        ///导入服务器端多语言包
        ///步骤：
        /// 1.检查包格式
        /// 2.根据语言代码和wyn的版本，从数据库中查询是否有新版本包
        /// a.如果有，则更新包的数据；
        /// b.没有，则直接将包数据导入数据库
        /// </summary>
        Task ImportAsync(Stream packageStream);
    }
}
