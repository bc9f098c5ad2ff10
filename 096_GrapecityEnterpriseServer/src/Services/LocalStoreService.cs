/*
 * Stores uploaded content in the distributed cache under a new GUID and keeps its filename,
 * content type and expiration as LocalStoreIndexEntry records in a storage session. A file is
 * visible only while its index entry exists and its policy is still valid. At construction, a
 * background SyncFiles pushes any files still in the disk folder into the cache, deletes them from
 * disk, and then sets _syncState to 1; GetFile, RemoveFile and CleanupStorage spin until that flag
 * is set. A timer runs CleanupStorage every five minutes to drop expired or over-age entries from
 * both the index and the cache. ExpirationPolicyDTO translates between StoreExpirationPolicy and
 * the stored type and date fields.
 */
using System.Linq.Expressions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using NewLife.Caching;
using NewLife.Serialization;
using NewLife;
using NewLife.Model;
using NewLife.Collections;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Represents store of plain files on server side.
    /// </summary>
    public class LocalStoreService : ILocalStoreService
    {
        /// <summary>
        /// Cache entries are written only with this absolute expiration of 1 January 3000 UTC, so
        /// the cache does not evict them by time. Expiry is decided by the index entry's policy and
        /// carried out by CleanupStorage or RemoveFile.
        /// </summary>
        private static readonly DateTimeOffset Forever = new DateTimeOffset(3000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private readonly ILogger<LocalStoreService> _logger;
        private readonly Timer _timer;
        private readonly IStorageSessionFactory _sessionFactory;
        /// <summary>
        /// Folder used when LocalDeployment:RelativePath is not set; files stay here only until
        /// SyncFiles moves them into the cache.
        /// </summary>
        private readonly string _defaultStoragePath = Path.Combine(Directory.GetCurrentDirectory(), "data", "deployment");
        private readonly string _storagePath;
        private readonly IFennetixDistributedCacheService _distributedCacheService;

        /// <summary>
        /// Creates new instance of <see cref="LocalStoreService"/>.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="logger">A logger instance.</param>
        /// <param name="sessionFactory">The storage session factory instance.</param>
        /// <param name="distributedCacheService">The distributed cache service.</param>
        public LocalStoreService(IConfiguration configuration, ILogger<LocalStoreService> logger, IStorageSessionFactory sessionFactory, IFennetixDistributedCacheService distributedCacheService)
        {
            _logger = logger;
            _sessionFactory = sessionFactory;

            // set storage folder
            string deploymentPath = configuration["LocalDeployment:RelativePath"];
            // A relative setting is resolved against the current directory; Path.Combine returns
            // its second argument when that is rooted, so an absolute setting is used as given.
            if (string.IsNullOrEmpty(deploymentPath))
                _storagePath = this._defaultStoragePath;
            else
                _storagePath = Path.Combine(Directory.GetCurrentDirectory(), deploymentPath);
            logger.LogInformation("LocalStoreService storage path set to {@path}.", _storagePath);

            // The value is a JSON DurationSettings object with Unit and Count; when it is missing
            // or blank, the unit stays Forever.
            string maxInterval = configuration["server:scheduleSettings:storageIntervalSettings"];
            DurationSettings intervalSettings = new DurationSettings {Unit = DurationUnit.Forever};
            if (!string.IsNullOrWhiteSpace(maxInterval))
            {
                intervalSettings =
                    JsonConvert.DeserializeObject<DurationSettings>(maxInterval);
            }

            // When ToSeconds yields null, CleanupStorage applies no global retention; otherwise
            // entries older than that many seconds are removed.
            MaxStorageIntervalSec = intervalSettings.ToSeconds();

            // SyncFiles runs on the thread pool and is not awaited, so the constructor returns
            // before migration finishes; _syncState is what makes readers wait for it.
            Task.Run(this.SyncFiles);

            // start new timer
            _timer = new Timer(CleanupStorage, null, 0, ExpirationCheckPeriodSecs * 1000);
            _distributedCacheService = distributedCacheService;
        }

        private readonly double? MaxStorageIntervalSec;
        /// <summary>
        /// 5 * 60 = 300 seconds between cleanup runs, multiplied by 1000 because the timer period
        /// is in milliseconds.
        /// </summary>
        private const int ExpirationCheckPeriodSecs = 5 * 60;

        /// <summary>
        /// 同步stored files 的状态
        /// </summary>
        private async Task SyncFiles()
        {
            // Each indexed file that still exists on disk is streamed into the cache under its
            // LsId and then deleted from disk; entries with no file on disk are skipped.
            try
            {
                _logger.LogDebug("Synchronizing local store...");

                using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
                var indexEntries = session.Query<LocalStoreIndexEntry>().ToList();
                foreach (Envelope<LocalStoreIndexEntry> env in indexEntries)
                {
                    var path = this.GetFilePathById(env.Value.LsId);
                    if (!File.Exists(path)) continue;
                    await this._distributedCacheService.SetStreamAsync(env.Value.LsId, this.GetFileStream(path),
                        GetCacheExpiredOptions(env.Value.ExpirationType, env.Value.ExpireAtDate));

                    this.DeleteFileFromDisk(env.Value.LsId);
                }
            }
            catch (Exception e)
            {
                // Any exception stops migration of the remaining files, which stay on disk until
                // SyncFiles runs again when the service is next constructed.
                _logger.LogError(e, "sync stored files failed");
            }
            finally
            {
                _logger.LogDebug("Local store synchronized.");
                // Set in finally so the flag reaches 1 even after a failure; otherwise every
                // GetFile, RemoveFile and cleanup would spin without end.
                Interlocked.Exchange(ref this._syncState, 1);
            }
        }

        /// <summary>
        /// Deploys data to local storage.
        /// </summary>
        /// <param name="data">Data stream.</param>
        /// <param name="fileDescription">File description object.</param>
        /// <param name="expirationPolicy">Expiration policy.</param>
        /// <returns>Unique ID of deployed object. </returns>
        /// <exception cref="ArgumentNullException">Either <paramref name="fileDescription"/> or <paramref name="expirationPolicy"/> should not be null.</exception>
        public async Task<string> DeployAsync(Stream data, StoreDataDescription fileDescription,
            StoreExpirationPolicy expirationPolicy)
        {
            // validation
            if (fileDescription == null) throw new ArgumentNullException(nameof(fileDescription));
            if (expirationPolicy == null) throw new ArgumentNullException(nameof(expirationPolicy));
            // A date already past is rejected before anything is stored: for example,
            // ExpirationDateUtc 09:00 with UtcNow 10:00 gives a Compare result below zero and
            // throws.
            if (expirationPolicy is StoreExpirationPolicy.ExpireAtDate expireAt)
            {
                if (DateTime.Compare(expireAt.ExpirationDateUtc, DateTime.UtcNow) < 0)
                    throw new ArgumentException("Expiration time have already passed.");
            }

            string id = Guid.NewGuid().ToString();
            // Content is cached first and the index entry added second; readers find a file only
            // through its index entry, so it becomes visible once ApplyChangesAsync commits.
            await _distributedCacheService.SetStreamAsync(id, data, GetCacheExpiredOptions(expirationPolicy));

            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            // The ExpirationPolicy setter splits the DTO into the ExpirationType and ExpireAtDate
            // fields that are actually stored.
            await session.AddAsync(
                new LocalStoreIndexEntry
                {
                    LsId = id,
                    Filename = fileDescription.Filename,
                    ContentType = fileDescription.ContentType,
                    ExpirationPolicy = new ExpirationPolicyDTO(expirationPolicy)
                },
                null, null);
            await session.ApplyChangesAsync();

            return id;
        }

        /// <summary>
        /// Returns true when the file was deleted or was already absent (with a warning logged),
        /// and false when access is denied or an IO error occurs; other exceptions propagate.
        /// </summary>
        private bool DeleteFileFromDisk(string id)
        {
            string path = this.GetFilePathById(id);
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else
                {
                    _logger.LogWarning("Trying to remove stored file with id <" + id +
                                      "> but file doesn't exist on disk!");
                }

                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.LogError(ex, "Failed to remove file id <" + id + ">.");
            }
            catch (IOException ex)
            {
                _logger.LogWarning("Failed to remove file id <" + id + ">. Reason: " + ex.Message);
            }

            return false;
        }

        private string GetFilePathById(string id)
        {
            // The id is used directly as the file name inside _storagePath.
            string path = Path.Combine(_storagePath, id);
            return path;
        }

        private Stream GetFileStream(string path)
        {
            // The file is opened read-only with FileShare.Read, so other readers can open it too;
            // the caller owns the returned stream and must dispose it.
            var fileStream = new FileStream(
                path,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read,
                bufferSize: 8192,
                FileOptions.SequentialScan | FileOptions.Asynchronous);

            return fileStream;
        }

        /// <summary>
        /// Obtains file by storage ID. 
        /// </summary>
        /// <param name="id">Unique resource ID. </param>
        /// <returns>Stream with file content, NULL if file not found.</returns>
        public Stream GetFile(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException(nameof(id));
            // Blocks until startup migration has moved disk files into the cache, so content still
            // on disk at startup is not reported missing.
            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref this._syncState, 0, 0) == 1);

            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var entry = (from env in session.Query<LocalStoreIndexEntry>()
                where env.Value.LsId.Equals(id)
                select env.Value).FirstOrDefault();

            // Null is returned both for unknown ids and for entries whose policy has expired but
            // which cleanup has not yet removed, even though the cache may still hold their
            // content.
            if (entry == null)
                return null;

            if (entry.ExpirationPolicy.ValidInstance() == null)
                return null;

            var data = this._distributedCacheService.GetStream(id);
            // An index entry without cache content is an error rather than a null result, so
            // callers can tell a missing file from an entry with no content.
            if (data == null) throw new InvalidOperationException("Failed to get stream on distributed cache for reading.");

            return data;
        }

        /// <summary>
        /// Updates expiration policy for stored file.
        /// </summary>
        /// <param name="id">Unique resource ID.</param>
        /// <param name="expirationPolicy">New expiration policy.</param>
        /// <returns>TRUE if update was successful, otherwise FALSE.</returns>
        /// <exception cref="ArgumentException">Expiration time have already passed.</exception>
        public bool UpdateExpirationPolicy(string id, StoreExpirationPolicy expirationPolicy)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException(nameof(id));
            if (expirationPolicy == null) throw new ArgumentNullException(nameof(expirationPolicy));

            if (expirationPolicy is StoreExpirationPolicy.ExpireAtDate expireAt)
            {
                if (DateTime.Compare(expireAt.ExpirationDateUtc, DateTime.UtcNow) < 0)
                    throw new ArgumentException("Expiration time have already passed.");
            }

            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var entry = session.Query<LocalStoreIndexEntry>()
                    .Where(entry => entry.Value.LsId.Equals(id))
                    .FirstOrDefault();

                if (entry == null)
                    return false;

                // An entry that has already expired cannot be revived with a new policy; false is
                // returned and cleanup will remove it.
                if (entry.Value.ExpirationPolicy.ValidInstance() == null)
                    return false;

                // Only the index changes. The cache entry keeps its Forever expiration, so the new
                // policy takes effect through the ValidInstance checks and CleanupStorage.
                entry.Value.ExpirationPolicy = new ExpirationPolicyDTO(expirationPolicy);

                session.Update(entry);
                session.ApplyChanges();
            }

            return true;
        }

        /// <summary>
        /// Gets stored file description.
        /// </summary>
        /// <param name="id">Unique resource ID.</param>
        /// <returns>Instance if file found, otherwise <c>null</c>.</returns>
        public StoreDataDescription GetFileDescription(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException(nameof(id));

            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var fileEntry = (from env in session.Query<LocalStoreIndexEntry>()
                where env.Value.LsId.Equals(id)
                select env.Value).FirstOrDefault();

            // Expired entries are treated as absent here as well, matching GetFile.
            if (fileEntry == null || fileEntry.ExpirationPolicy.ValidInstance() == null)
                return null;

            return new StoreDataDescription
            {
                Filename = fileEntry.Filename,
                ContentType = fileEntry.ContentType
            };
        }

        /// <summary>
        /// Removes file by unique ID.
        /// </summary>
        /// <param name="id">Unique resource ID.</param>
        /// <returns>TRUE is file was removed, otherwise FALSE.</returns>
        public bool RemoveFile(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException(nameof(id));
            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref this._syncState, 0, 0) == 1);

            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var fileEntry = session.Query<LocalStoreIndexEntry>().FirstOrDefault(entry => entry.Value.LsId.Equals(id));
                if (fileEntry == null)
                    return false;

                // Expired entries report false and are left for CleanupStorage to delete.
                if (fileEntry.Value.ExpirationPolicy.ValidInstance() == null)
                    return false;

                // Cache content is removed immediately, while the index deletion takes effect only
                // at ApplyChanges.
                session.Delete(fileEntry);
                _distributedCacheService.Remove(id);

                session.ApplyChanges();
            }

            return true;
        }

        private void CleanupStorage(object state)
        {
            // Waits for migration so that cleanup never deletes index entries whose files are
            // still being copied from disk.
            SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref this._syncState, 0, 0) == 1);

            _logger.LogDebug("Cleaning up local store...");
            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var indexEntries = session.Query<LocalStoreIndexEntry>().ToList();
                foreach (var entry in indexEntries)
                {
                    // ValidInstance returns null for an ExpireAtDate policy whose date is missing
                    // or already past.
                    var expired = entry.Value.ExpirationPolicy.ValidInstance() == null;
                    string description;
                    
                    // Server配置可能给所有本地硬盘存放的文件设置一个统一的保留时间：如果硬盘上存放一个文件的时间已经超过了设定的允许文件在硬盘上存活的最长时间，那么文件需要被强制删除（即便其本身尚未过期）
                    // Server configuration may assign a unified retention duration to files stored on local disks: if the duration of a file on a local disk has already exceeded the maximum survival time allowed by the configuration, then the file should be force deleted (even if it has not reached its own maximum survival time)

                    if (expired)
                    {
                        description = "is outdated";
                    }
                    else if (MaxStorageIntervalSec.HasValue 
                        && entry.Created < DateTime.Now.Subtract(TimeSpan.FromSeconds(MaxStorageIntervalSec!.Value)))
                    {
                        expired = true;
                        description = "falls under global retention policy";
                    }
                    else
                    {
                        continue;
                    }

                    _logger.LogInformation($"Stored file {entry.Value.Filename} with id <{entry.Value.LsId}> ${description} and will be removed.");

                    // Cache removal happens at once for each entry, but the index deletions are
                    // committed together by the single ApplyChanges after the loop.
                    this._distributedCacheService.Remove(entry.Value.LsId);
                    session.Delete(entry);
                }

                session.ApplyChanges();
            }

            _logger.LogDebug("Local store cleaned up.");
        }

        /// <summary>
        /// Both overloads produce an absolute expiration at Forever; an entry's lifetime is
        /// governed by its index record instead (see Forever).
        /// </summary>
        private DistributedCacheEntryOptions GetCacheExpiredOptions(ExpirationPolicyType expirationType,
            DateTimeOffset? expireAtDate)
        {
            return new DistributedCacheEntryOptions()
            {
                AbsoluteExpiration = Forever
            };
        }

        private DistributedCacheEntryOptions GetCacheExpiredOptions(StoreExpirationPolicy expirationPolicy)
        {
            return new DistributedCacheEntryOptions()
            {
                AbsoluteExpiration = Forever
            };
        }

        #region SyncStatus

        /// <summary>
        /// Holds 0 until SyncFiles finishes and 1 after that. It is read with CompareExchange(ref,
        /// 0, 0), which leaves the value unchanged and serves as an atomic read.
        /// </summary>
        private int _syncState;

        #endregion
    }

    /// <summary>
    /// Deserialized from server:scheduleSettings:storageIntervalSettings and converted to seconds
    /// by ToSeconds.
    /// </summary>
    class DurationSettings
    {
        public DurationUnit Unit { get; set; }

        public int Count { get; set; }
    }

    /// <summary>
    /// Index record for one stored file; LsId is the GUID used both as the cache key and as the
    /// disk file name.
    /// </summary>
    class LocalStoreIndexEntry
    {
        [Index(true)]
        public string LsId { get; set; }

        public string Filename { get; set; }

        public string ContentType { get; set; }

        public ExpirationPolicyType ExpirationType { get; set; }

        public DateTimeOffset? ExpireAtDate { get; set; }

        /// <summary>
        /// Not stored itself: it is rebuilt from ExpirationType and ExpireAtDate on every get, so
        /// changing the returned object does not alter the entry. A null value on set is ignored.
        /// </summary>
        [NotMapped]
        public ExpirationPolicyDTO ExpirationPolicy
        {
            get
            {
                return new ExpirationPolicyDTO()
                {
                    ExpirationType = this.ExpirationType,
                    ExpireAtDate = this.ExpireAtDate?.UtcDateTime
                };
            }

            set
            {
                if (value != null)
                {
                    this.ExpirationType = value.ExpirationType;
                    // Example: a local DateTime of 18:00 at UTC+8 is stored as 10:00 with a zero
                    // offset; ToUniversalTime treats a DateTime of Unspecified kind as local.
                    this.ExpireAtDate = value.ExpireAtDate.HasValue
                        ? new DateTimeOffset(value.ExpireAtDate.Value.ToUniversalTime())
                        : null;
                }
            }
        }
    }

    /// <summary>
    /// Bridges the StoreExpirationPolicy subtypes and the flat type-and-date pair persisted on
    /// LocalStoreIndexEntry.
    /// </summary>
    class ExpirationPolicyDTO
    {
        public ExpirationPolicyType ExpirationType { get; set; }

        public DateTime? ExpireAtDate { get; set; }

        public ExpirationPolicyDTO()
        {
        }

        public ExpirationPolicyDTO(StoreExpirationPolicy storePolicy)
        {
            // Only NeverExpire and ExpireAtDate are supported; any other subtype throws
            // NotImplementedException.
            if (storePolicy is StoreExpirationPolicy.NeverExpire)
            {
                this.ExpirationType = ExpirationPolicyType.Forever;
                this.ExpireAtDate = null;
            }
            else if (storePolicy is StoreExpirationPolicy.ExpireAtDate expireAt)
            {
                this.ExpirationType = ExpirationPolicyType.ExpireAtDate;
                this.ExpireAtDate = expireAt.ExpirationDateUtc;
            }
            else
            {
                throw new NotImplementedException(
                    $"Store expiration policy {storePolicy.GetType()} not implemented!");
            }
        }

        /// <summary>
        /// Returns the policy while it is in force and null once it has expired, and each expiry
        /// check in LocalStoreService uses that null as its test. Forever always yields
        /// NeverExpire, and an unknown type throws.
        /// </summary>
        public StoreExpirationPolicy ValidInstance()
        {
            switch (ExpirationType)
            {
                case ExpirationPolicyType.Forever:
                    return new StoreExpirationPolicy.NeverExpire();

                case ExpirationPolicyType.ExpireAtDate:
                {
                    // Normalizes the stored date to UTC in place before comparing it with UtcNow;
                    // for example, an ExpireAtDate one hour before UtcNow makes the method return
                    // null.
                    ExpireAtDate = ExpireAtDate?.ToUniversalTime();
                    if (ExpireAtDate is not {} expireAtDate) return default;
                    if (DateTime.Compare(expireAtDate, DateTime.UtcNow) < 0)
                        return default;

                    return new StoreExpirationPolicy.ExpireAtDate(expireAtDate);
                }
                default:
                    throw new NotImplementedException(
                        $"Expiration type {this.ExpirationType} not implemented!");
            }
        }
    }
}
