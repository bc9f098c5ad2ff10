using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService
{
    /// <summary>
    /// Custom language packages in the storage: the package description as the entity, the package
    /// (zip) as its attachment. Every call opens its own local-admin session (the service is a
    /// singleton) and commits before returning. Language codes compare case-insensitively.
    /// Written for the build from the interface and its callers.
    /// </summary>
    public class CustomLanguagePackageService : ICustomLanguagePackageService
    {
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly ISupportLanguageService _supportLanguageService;
        private readonly ICustomLanguagePackageContentService _contentService;

        public CustomLanguagePackageService(IStorageSessionFactory sessionFactory, ISupportLanguageService supportLanguageService, ICustomLanguagePackageContentService contentService)
        {
            _sessionFactory = sessionFactory;
            _supportLanguageService = supportLanguageService;
            _contentService = contentService;
        }

        public async Task<string> AddAsync(CustomLanguagePackage pack, MemoryStream stream)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            stream.Position = 0;
            var attachmentId = await session.UploadAttachmentAsync<CustomLanguagePackage>(stream);
            var env = session.Add(pack, attachmentId, "Custom language package added");
            await session.ApplyChangesAsync();
            // The package's texts, read from the files its reference language lists, stored per target.
            stream.Position = 0;
            await _contentService.AddPackageLocaleAsync(env.Id, pack.LanguageCode, pack.ReferenceLanguage, stream);
            _supportLanguageService.Clear();
            return env.Id;
        }

        public Task<Envelope<CustomLanguagePackage>> GetByLanguageCode(string lngCode)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var env = session.Query<CustomLanguagePackage>().ToList()
                .FirstOrDefault(p => string.Equals(p.Value.LanguageCode, lngCode, StringComparison.OrdinalIgnoreCase));
            return Task.FromResult(env);
        }

        public Task<Envelope<CustomLanguagePackage>> GetByIdAsync(string packId)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            return Task.FromResult(string.IsNullOrEmpty(packId) ? null : session.Fetch<CustomLanguagePackage>(packId));
        }

        public Task<IEnumerable<Envelope<CustomLanguagePackage>>> GetAllAsync()
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            return Task.FromResult<IEnumerable<Envelope<CustomLanguagePackage>>>(session.Query<CustomLanguagePackage>().ToList());
        }

        public async Task<Envelope<CustomLanguagePackage>> RemoveAsync(string packageId)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var env = session.Get<CustomLanguagePackage>(packageId);
            // Deleting the entry removes its attachment too.
            var removed = session.Delete(env);
            await session.ApplyChangesAsync();
            _supportLanguageService.Clear();
            return removed;
        }

        public async Task<Envelope<CustomLanguagePackage>> UpdateAsync(string packageId, CustomLanguagePackage newPack)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var env = string.IsNullOrEmpty(packageId) ? null : session.Fetch<CustomLanguagePackage>(packageId);
            if (env == null)
            {
                return null;
            }
            // The package content (attachment) stays; only the description changes.
            var updated = session.Update(packageId, newPack, env.AttachmentId, "Custom language package modified");
            await session.ApplyChangesAsync();
            return updated;
        }
    }

    /// <summary>
    /// The official (server) language packages in the storage, one per language code and product
    /// version: the description from the package's manifest.txt as the entity, the zip as its
    /// attachment. ImportAsync replaces the package of the same language and version, or adds it.
    /// Written for the build from the interface and its callers.
    /// </summary>
    public class OfficialLanguagePackageManagementService : IOfficialLanguagePackageManagementService
    {
        private readonly IStorageSessionFactory _sessionFactory;

        public OfficialLanguagePackageManagementService(IStorageSessionFactory sessionFactory)
        {
            _sessionFactory = sessionFactory;
        }

        private static Envelope<OfficialLanguagePackage> Find(IStorageSession session, string lngCode, string cyravexVersion)
        {
            return session.Query<OfficialLanguagePackage>().ToList()
                .FirstOrDefault(p => string.Equals(p.Value.LanguageCode, lngCode, StringComparison.OrdinalIgnoreCase)
                                     && string.Equals(p.Value.CyravexVersion, cyravexVersion, StringComparison.OrdinalIgnoreCase));
        }

        public Task<Envelope<OfficialLanguagePackage>> GetAsync(string lngCode, string cyravexVersion)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            return Task.FromResult(Find(session, lngCode, cyravexVersion));
        }

        public async Task<ZipArchive> ReadAsync(string cyravexVersion, string languageCode)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var env = Find(session, languageCode, cyravexVersion);
            if (env == null || string.IsNullOrEmpty(env.AttachmentId))
            {
                return null;
            }
            var buffer = new MemoryStream();
            using (var content = session.GetAttachmentContent(env))
            {
                await content.CopyToAsync(buffer);
            }
            buffer.Position = 0;
            return new ZipArchive(buffer, ZipArchiveMode.Read, false);
        }

        public Task<List<Envelope<OfficialLanguagePackage>>> GetAllAsync()
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            return Task.FromResult(session.Query<OfficialLanguagePackage>().ToList());
        }

        public async Task ImportAsync(Stream packageStream)
        {
            var buffer = new MemoryStream();
            await packageStream.CopyToAsync(buffer);
            buffer.Position = 0;

            // 1. The package must be a zip with a manifest.txt naming its language (throws otherwise).
            var manifest = await Utils.ExtractManifestAsync(buffer);
            if (manifest == null)
            {
                throw new InvalidDataException("The language package is empty.");
            }
            var pack = manifest.ToOfficialLanguagePack();

            // 2. Same language and version: replace; otherwise add.
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            buffer.Position = 0;
            var attachmentId = await session.UploadAttachmentAsync<OfficialLanguagePackage>(buffer);
            var existing = Find(session, pack.LanguageCode, pack.CyravexVersion);
            if (existing == null)
            {
                session.Add(pack, attachmentId, "Official language package imported");
            }
            else
            {
                var oldAttachment = existing.AttachmentId;
                session.Update(existing.Id, pack, attachmentId, "Official language package updated");
                if (!string.IsNullOrEmpty(oldAttachment))
                {
                    session.DeleteAttachmentById<OfficialLanguagePackage>(oldAttachment);
                }
            }
            await session.ApplyChangesAsync();
        }
    }
}
