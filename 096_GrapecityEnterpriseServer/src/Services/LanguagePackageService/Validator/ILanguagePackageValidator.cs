/*
 * Links language package validators into a chain: SetNext attaches the following validator and
 * GetNext reads it back, while ValidateAsync checks one unpacked package instance.
 */
using System.IO.Compression;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    public interface ILanguagePackageValidator
    {
        ILanguagePackageValidator GetNext();

        void SetNext(ILanguagePackageValidator nextValidator);

        /// <summary>
        /// 对 ZipArchive 格式化后的语言包数据进行验证
        /// </summary>
        Task<ValidateResult> ValidateAsync(LanguagePackageInstance packageInstance);
    }
}
