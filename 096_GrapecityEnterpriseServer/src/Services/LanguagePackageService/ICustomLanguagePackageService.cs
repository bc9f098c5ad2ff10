/*
 * Manages custom language packages kept in the system database. AddAsync stores a package's
 * details together with its content stream and returns the new package id. GetByIdAsync,
 * RemoveAsync and UpdateAsync then take that id. Lookups can also go by language code, or list
 * every package. Each read, removal and update returns the package wrapped in an Envelope from the
 * storage layer.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService
{
    public interface ICustomLanguagePackageService
    {
        /// <summary>
        /// 添加多语言包到云系统数据库
        /// </summary>
        /// <param name="pack">自定义多语言包的相关信息</param>
        /// <param name="stream">自定义多语言包</param>
        /// <returns>包ID</returns>
        Task<string> AddAsync(CustomLanguagePackage pack, MemoryStream stream);

        ///<summary>
        ///根据语言获取自定义多语言包信息
        ///</summary>
        Task<Envelope<CustomLanguagePackage>> GetByLanguageCode(string lngCode);

        ///<summary>
        ///根据包ID获取自定义多语言包信息
        ///</summary>
        Task<Envelope<CustomLanguagePackage>> GetByIdAsync(string packId);

        ///<summary>
        ///获取所有的自定义多语言包信息
        /// </summary>
        Task<IEnumerable<Envelope<CustomLanguagePackage>>> GetAllAsync();

        ///<summary>
        ///删除指定ID的自定义多语言包
        /// </summary>
        Task<Envelope<CustomLanguagePackage>> RemoveAsync(string packageId);

        ///<summary>
        ///更新自定义多语言包信息
        /// </summary>
        Task<Envelope<CustomLanguagePackage>> UpdateAsync(string packageId, CustomLanguagePackage newPack);
    }
}
