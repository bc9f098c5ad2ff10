/*
 * Stores and reads custom language package text in storage, with every session opened as the local
 * admin user. AddPackageLocaleAsync splits an uploaded package stream into locale data per target
 * key and saves each part as a UTF-8 JSON LanguagePackageFile record tagged with package id,
 * language code and target key. DeletePackageLocaleAsync removes every record of a package, and
 * the two getters find one record by package id or by language code plus target key and turn its
 * JSON back into a List<LocalData>. Add and delete log failures and return false, while the
 * getters log and rethrow.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Users = GrapeCity.Enterprise.Storage.Facade.Users;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService
{
    /// <summary>
    /// 自定义语言包业务逻辑.
    /// </summary>
    public class CustomLanguagePackageContentService : ICustomLanguagePackageContentService
    {
        /// <summary>
        /// 插件语言资源配置文件名
        /// </summary>
        private readonly string _LanguageConfigFileName = "language-resources.json";

        /// <summary>
        /// 日志对象.
        /// </summary>
        public readonly ILogger<CustomLanguagePackageContentService> _logger;

        /// <summary>
        /// 文件句柄.
        /// </summary>
        private readonly IStorageSessionFactory _storageSessionFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomLanguagePackageContentService"/> class.
        /// 初始化 <see cref="CustomLanguagePackageContentService"/> 类的新实例.
        /// </summary>
        /// <param name="logger">日志输出对象.</param>
        /// <param name="storageSessionFactory">文件句柄.</param>
        public CustomLanguagePackageContentService(ILogger<CustomLanguagePackageContentService> logger,
                                                   IStorageSessionFactory storageSessionFactory)
        {
            _logger = logger;
            _storageSessionFactory = storageSessionFactory;
        }

        /// <summary>
        /// 添加语言包语言.
        /// </summary>
        /// <param name="packageId">语言包Id.</param>
        /// <param name="lngCode">需要新增匹配的语言编码.</param>
        /// <param name="referenceLngCode">参考语言编码(用作优先级获取).</param>
        /// <param name="packageStream">语言包文件数据流.</param>
        /// <returns>是否新增成功.</returns>
        public async Task<bool> AddPackageLocaleAsync(string packageId, string lngCode, string referenceLngCode, Stream packageStream)
        {
            try
            {
                // The reference language code steers what the helper pulls from the stream, and
                // each key of the returned dictionary becomes a record's TargetKey; a null result
                // stops the method before any session is opened or any record is written.
                var localeDataWithTargetKey = await Utils.ExtractLocaleDataWithTargetKeyAsync(referenceLngCode, packageStream);
                if (localeDataWithTargetKey == null)
                {
                    _logger.LogWarning("[CustomLanguagePackageContentService] extract locale error.");
                    return false;
                }

                using (var storageSession = _storageSessionFactory.OpenSession(Users.LocalAdmin))
                {
                    int count = 0;
                    foreach (var key in localeDataWithTargetKey.Keys)
                    {
                        var localeData = localeDataWithTargetKey[key];
                        // Null properties are left out of the stored JSON, so when the getters
                        // read a record back those properties keep their default values.
                        var serializeLocaleData = JsonSerializer.Serialize(localeData, new JsonSerializerOptions() { IgnoreNullValues = true });
                        byte[] localeDataByteArray = System.Text.Encoding.UTF8.GetBytes(serializeLocaleData);

                        LanguagePackageFile file = new LanguagePackageFile()
                        {
                            LanguageCode = lngCode,
                            LanguagePackageId = packageId,
                            Data = localeDataByteArray,
                            TargetKey = key
                        };

                        await storageSession.AddAsync(file);
                        // Changes are applied in batches of 20 records; for example 45 target keys
                        // give applies after the 20th and 40th records, and the last 5 are applied
                        // after the loop.
                        if (++count == 20)
                        {
                            count = 0;
                            await storageSession.ApplyChangesAsync();
                        }
                    }

                    // This applies the remainder that did not fill a batch; with no target keys at
                    // all nothing is applied and the method still returns true.
                    if (count != 0)
                    {
                        await storageSession.ApplyChangesAsync();
                    }

                    return true;
                }
            }
            catch (System.Exception e)
            {
                // Only the exception message is logged and the caller just sees false, even if
                // some batches were already applied before the failure.
                _logger.LogWarning("[CustomLanguagePackageContentService] add package locale data error message:{0}", e.Message);
            }

            return false;
        }

        /// <summary>
        /// 删除语言包语言.
        /// </summary>
        /// <param name="packageId">语言包Id.</param>
        /// <returns>是否删除成功.</returns>
        public async Task<bool> DeletePackageLocaleAsync(string packageId)
        {
            try
            {
                using (var storageSession = _storageSessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Only the record ids are loaded, and each one is then deleted by id; all
                    // deletions are applied together by the single ApplyChangesAsync below, so a
                    // package with no records still returns true.
                    var files = await storageSession.AsAsync(storageSession.Query<LanguagePackageFile>()
                        .Where(pf => pf.Value.LanguagePackageId == packageId)
                        .Select(pf => pf.Id))
                        .ToListAsync();

                    foreach (var fileId in files)
                    {
                        await storageSession.DeleteAsync<LanguagePackageFile>(fileId);
                    }

                    await storageSession.ApplyChangesAsync();
                    return true;
                }
            }
            catch (System.Exception e)
            {
                _logger.LogWarning("[CustomLanguagePackageContentService] delete package files error. message:{0}", e.Message);
            }

            return false;
        }

        /// <summary>
        /// 获取语言内容.
        /// </summary>
        /// <param name="packageId">语言包Id.</param>
        /// <param name="targetKey">目标key(对应语言包插件配置文件中的target).</param>
        /// <returns>语言数据.</returns>
        public async Task<List<LocalData>> GetLocaleDataByPackageIdAsync(string packageId, string targetKey)
        {
            try
            {
                using (var storageSession = _storageSessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Records from every language code of the package match here if
                    // AddPackageLocaleAsync was called more than once for it, and FirstOrDefault
                    // returns whichever the query yields first.
                    var languagePackageFile = storageSession.Query<LanguagePackageFile>().FirstOrDefault(l => l.Value.LanguagePackageId == packageId && l.Value.TargetKey == targetKey);
                    if (languagePackageFile == null)
                    {
                        // Null means no record matched, which differs from the error path that
                        // rethrows.
                        return null;
                    }

                    // Data holds the UTF-8 JSON bytes written by AddPackageLocaleAsync, read
                    // through a memory stream.
                    using (var dbLocaleData = new MemoryStream(languagePackageFile.Value.Data))
                    {
                        return await JsonSerializer.DeserializeAsync<List<LocalData>>(dbLocaleData);
                    }
                }
            }
            catch (System.Exception e)
            {
                _logger.LogWarning("[CustomLanguagePackageContentService] get package files error with id: {0} and target key: {1}. message:{2}", packageId, targetKey, e.Message);
                // Unlike add and delete, the error reaches the caller after logging, so a
                // deserialisation or storage failure is not turned into null.
                throw;
            }
        }

        /// <summary>
        /// 获取语言内容.
        /// </summary>
        /// <param name="lngCode">语言编码.</param>
        /// <param name="targetKey">目标key(对应语言包插件配置文件中的target).</param>
        /// <returns>语言数据.</returns>
        public async Task<List<LocalData>> GetLocaleDataByLanguageCodeAsync(string lngCode, string targetKey)
        {
            try
            {
                using (var storageSession = _storageSessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // The lookup ignores the package id, so when several packages hold the same
                    // language code and target key only the first match from the query is used.
                    var languagePackageFile = storageSession.Query<LanguagePackageFile>().FirstOrDefault(l => l.Value.LanguageCode == lngCode && l.Value.TargetKey == targetKey);
                    if (languagePackageFile == null)
                    {
                        return null;
                    }

                    using (var dbLocaleData = new MemoryStream(languagePackageFile.Value.Data))
                    {
                        return await JsonSerializer.DeserializeAsync<List<LocalData>>(dbLocaleData);
                    }
                }
            }
            catch (System.Exception e)
            {
                _logger.LogWarning("[CustomLanguagePackageContentService] get package files error with language code: {0} and target key: {1}. message:{2}", lngCode, targetKey, e.Message);
                // Same rethrow rule as the package id lookup: null only means no match.
                throw;
            }
        }
    }
}
