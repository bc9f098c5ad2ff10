/*
 * Tracks when each COT key was last used by keeping one CotUseRecord per key in storage, and joins
 * those records with the stored CotEntry and CotSearchEntry data for listing and cleanup.
 * AddOrUpdateLastUsedTimeAsync creates the record on first use and afterwards rewrites it only
 * when it is more than an hour old. GetCotEntries reports each record's Modified stamp as
 * LastUsedTime. Deletion and removal methods change the records and commit them in a single
 * ApplyChangesAsync call. The execution limit is read from configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    internal class CotUseRecordService : ICotUseRecordService
        {
            private readonly ILogger _logger;
            private readonly IConfiguration _configuration;
            private const string ConfigPath = "server:queue";
            private const string LockCategory = "CotEntry";
            /// <summary>
            /// One hour in ticks: 3600 s × 10,000,000 ticks per second = 36,000,000,000. It
            /// throttles how often a use record is rewritten.
            /// </summary>
            private static readonly long DURATION_TICKS = TimeSpan.FromHours(1).Ticks;

            private readonly IStorageSessionFactory _sessionFactory;

        public CotUseRecordService(IConfiguration configuration, IStorageSessionFactory sessionFactory, ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory?.CreateLogger<ICotUseRecordService>() ?? NullLogger<ICotUseRecordService>.Instance;
            _configuration = configuration;
            _sessionFactory = sessionFactory;
        }

        /// <summary>
        /// Deletes every id on the caller's session and commits them together with one
        /// ApplyChangesAsync. An empty sequence returns without touching the session. On failure it
        /// logs the ids and rethrows.
        /// </summary>
        public async Task DeleteCotUseRecordAsync(IStorageSession adminSession, IEnumerable<string> toBeDeletedIds)
        {
            if (toBeDeletedIds.Any())
            {
                try
                {
                    foreach (var id in toBeDeletedIds)
                    {
                        await adminSession.DeleteAsync<CotUseRecord>(id);
                    }

                    await adminSession.ApplyChangesAsync();
                }
                catch (Exception ex)
                {
                    _logger.LogWarning("Delete cot use record failed, ids:" + string.Join(",", toBeDeletedIds) + ", exception:" + ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// The timestamp is taken once, before any session is opened. Without a caller session, a
        /// local-admin session is opened and disposed after the write.
        /// </summary>
        public async Task AddOrUpdateLastUsedTimeAsync(string cotKey, IStorageSession useSession = null)
        {
            var now = DateTime.Now.Ticks;

            if (useSession != null)
            {
                await AddOrUpdateCotUseRecord(cotKey, useSession, now);
            }
            else
            {
                using (var adminSession = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    await AddOrUpdateCotUseRecord(cotKey, adminSession, now);
                }
            }
        }

        /// <summary>
        /// Any storage failure here is logged as a warning and swallowed, so a caller never sees
        /// it.
        /// </summary>
        private async Task AddOrUpdateCotUseRecord(string cotKey, IStorageSession session, long now)
        {
            try
            {
                var cotUseRecord = await session.ReadCacheOrFetchAsync<CotUseRecord>("CotKey", cotKey);

                if (cotUseRecord == null)
                {
                    _logger.LogDebug("Cannot find CotUsedRecord on CotKey: {key}, adding now", cotKey);

                    await session.AddAsync(new CotUseRecord
                    {
                        CotKey = cotKey
                    }, null, null);
                    await session.ApplyChangesAsync();
                }
                else if (now - cotUseRecord.Modified.Ticks > DURATION_TICKS)
                {
                    // The record is rewritten with its own unchanged value. Its Modified stamp is
                    // what the hour check above compares against.
                    await session.UpdateAsync(cotUseRecord.Id, cotUseRecord.Value, null, null, true);
                    await session.ApplyChangesAsync();
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning("Add or update cot use record failed, cotKey:" + cotKey + ", exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Loads all use records, search entries and COT entries, then builds one result per
        /// CotEntry. A missing record or search entry leaves those fields null.
        /// </summary>
        public async Task<IReadOnlyList<CotUseRecordEntry>> GetCotEntries(CancellationToken token)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            // ToDictionary throws if two use records share a CotKey.
            var records = (await session.Query<CotUseRecord>().AsAsync(session).ToListAsync()).ToDictionary(r => r.Value.CotKey);
            // Search entries without a key are dropped. Where several share a key, only the first
            // is kept.
            var searchEntries = (await session.Query<CotSearchEntry>().AsAsync(session).ToListAsync())
                .Where(s => s.Value.CotKey != null).GroupBy(s => s.Value.CotKey).ToDictionary(g => g.Key, g => g.First().Value);
            return (await session.Query<CotEntry>().AsAsync(session).ToListAsync()).Select(entry =>
            {
                records.TryGetValue(entry.Value.CotKey, out var record);
                searchEntries.TryGetValue(entry.Value.CotKey, out var searchEntry);
                return new CotUseRecordEntry
                {
                    CotUseRecordId = record?.Id,
                    CotEntry = entry,
                    LastUsedTime = record?.Modified,
                    Created = entry.Value.CotCreatedAt.LocalDateTime,
                    TenantContextValue = searchEntry?.TenantContextValue,
                    DatasetId = searchEntry?.DatasetId
                };
            }).ToList();
        }

        /// <summary>
        /// The stored entry is looked up by key only to obtain its Id, then overwritten with the
        /// passed cotEntry. The update and the optional record delete are committed together.
        /// </summary>
        public async Task RemoveCotEntry(string cotUseRecordId, CotEntry cotEntry)
        {
            using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
            var cotEntryEnv = await session.ReadCacheOrFetchAsync<CotEntry>("CotKey", cotEntry.CotKey);
            await session.UpdateAsync(cotEntryEnv.Id, cotEntry);
            if (cotUseRecordId != null)
            {
                await session.DeleteAsync<CotUseRecord>(cotUseRecordId);
            }
            await session.ApplyChangesAsync();
        }

        public TimeSpan GetExecuteLimit()
        {
            // Seconds under server:queue:maxExecLimit. A missing value gives 0, so TimeSpan.Zero.
            return TimeSpan.FromSeconds(_configuration.GetSection(ConfigPath).GetValue<int>("maxExecLimit"));
        }
    }
}
