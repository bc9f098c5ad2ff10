/*
 * Provides a lock shared across processes, kept as a single row in the database under a fixed
 * engine key. AcquireDbLockImpl polls that row and takes the lock either by inserting it when it
 * is absent or by resetting it once it has expired. The primary key and the Start concurrency
 * token let only one competing writer win. The Start value of the winning row goes to a DbLock,
 * which checks that the row still carries it and then extends its expiry on a background task.
 * Disposing the DbLock cancels the refresh and deletes the row; a lock that is never released
 * becomes available again once it expires.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Database locks come in handy when a shared storage is used by multiple StorageSessionFactory instances concurrently,
    /// because all metadata initialization (including underlying database schema changes) can be performed safely only one-by-one.
    /// </summary>
    internal class DbLockFactory : IDbLockFactory
    {
        /// <summary>
        /// Primary key of the one lock row that every factory using the same database competes for.
        /// </summary>
        private const string EngineIdentifier = "Fennetix.Storage";

        /// <summary>
        /// The lock can be obtained and locked within <c>MAX_WAIT_TIME</c> only. After that, lock acquisition operation fails.
        /// </summary>
        private static readonly TimeSpan MAX_WAIT_TIME = TimeSpan.FromMinutes(10);
        /// <summary>
        /// The lock gets forcibly released after <c>LOCK_TIME_WINDOW</c> is exhausted - in case of lock releasing failure.
        /// </summary>
        private static readonly TimeSpan LOCK_TIME_WINDOW = TimeSpan.FromSeconds(10);
        /// <summary>
        /// The lock gets refreshed once in every <c>LOCK_REFRESH_INTERVAL</c>, if there's enough time left to work.
        /// </summary>
        private static readonly TimeSpan LOCK_REFRESH_INTERVAL = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Time interval used to wait and check lock state: either the lock is released by others, or if this session factory stucks.
        /// </summary>
        private static readonly TimeSpan LOCK_CHECK_INTERVAL = TimeSpan.FromSeconds(4);

        private readonly StorageLoggerConfig _loggerConfig;
        private readonly ILogger<DbLockFactory> _logger;

        private readonly IDatabaseOptionsBuilder _databaseBuilder;

        private readonly string _factoryIdentifier;

        public DbLockFactory(ISessionFactoryIdentifier factoryIdentifier, StorageLoggerConfig loggerConfig, IDatabaseOptionsBuilder databaseBuilder)
        {
            _loggerConfig = loggerConfig;
            _logger = _loggerConfig.LoggerFactory.CreateLogger<DbLockFactory>();

            _databaseBuilder = databaseBuilder;

            _factoryIdentifier = factoryIdentifier.Identifier;
        }

        /// <summary>
        /// Completes once the lock row is held; a null timeout falls back to MAX_WAIT_TIME. The
        /// DbLock constructor checks the row and starts refreshing before the lock is handed back.
        /// </summary>
        public async Task<IDbLock> WaitAndAcquireLock(TimeSpan? operationTimeout)
        {
            return new DbLock(await AcquireDbLockImpl(operationTimeout), _loggerConfig, _databaseBuilder, _factoryIdentifier);
        }
        /// <summary>
        /// Returns the Start value of the row this call wrote, which later marks that row as ours
        /// for refreshing and deleting. Throws StorageInitializationException if no round succeeds
        /// before the deadline.
        /// </summary>
        private async Task<DateTimeOffset> AcquireDbLockImpl(TimeSpan? operationTimeout)
        {
            // With a null operationTimeout the deadline is now plus 10 minutes, about 150 rounds
            // at the 4-second check interval. The deadline is tested only at the top of each
            // round, so the wait can overrun it by up to one interval plus database time.
            DateTimeOffset timeoutAt = DateTimeOffset.Now + (operationTimeout ?? MAX_WAIT_TIME);
            DateTimeOffset concurrencyToken = default;

            using (var context = new InitStatusDbContext(null /*no log*/, _databaseBuilder))
            {
                bool lockAcquired = false;
                while (DateTimeOffset.Now < timeoutAt && !lockAcquired)
                {
                    var rec = context.Set<InitStatus>().Find(EngineIdentifier);
                    if (rec == null) // lock is not initialized
                    {
                        // The primary key on Engine makes the INSERT fail for all but one factory
                        // when several see no row at the same moment.
                        var newRec = InitStatus.CreateNew(LOCK_TIME_WINDOW);
                        try
                        {
                            context.Add(newRec);
                            context.SaveChanges();
                            lockAcquired = true;

                            concurrencyToken = newRec.Start;

                            break;
                        }
                        catch
                        {
                            // Any failure, not only a key conflict, counts as losing the race and
                            // is retried after the wait.
                            _logger.LogDebug("SessionFactory {@factoryIdentifier}: Failed to obtain DbLock by INSERT. Waiting for the next round.", _factoryIdentifier);
                        }
                    }
                    else if (DateTimeOffset.Now > rec.ExpireAt)
                    {
                        // The row exists but has expired, so its holder is taken to have stopped
                        // refreshing. Start is a concurrency token, so EF filters the UPDATE by
                        // the Start value first read. If another factory reset the row first, no
                        // row matches and the DbUpdateConcurrencyException, a DbUpdateException,
                        // is caught below.
                        rec.Reset(LOCK_TIME_WINDOW);
                        try
                        {
                            context.Update(rec);
                            context.SaveChanges(); // using DB concurrency to guarantee that only one of concurrently running threads wins
                            lockAcquired = true;

                            concurrencyToken = rec.Start;

                            break;
                        }
                        catch (DbUpdateException)
                        {
                            _logger.LogDebug("SessionFactory {@factoryIdentifier}: Failed to obtain DbLock by UPDATE. Waiting for the next round.", _factoryIdentifier);
                        }
                    }
                    // Reached when the row is held and unexpired or when this round's write lost;
                    // both cases wait the same interval.
                    _logger.LogTrace("SessionFactory {@factoryIdentifier}: Waiting for other session factories to finish initialization...", _factoryIdentifier);
                    await Task.Delay(LOCK_CHECK_INTERVAL);

                    if (rec != null)
                    {
                        // A single context serves every round, and Find returns an entity it
                        // already tracks without querying, so without detaching, a release or
                        // refresh by another factory would never be seen.
                        context.Entry(rec).State = EntityState.Detached; // clear cache
                    }
                }
                if (lockAcquired)
                {
                    _logger.LogDebug("SessionFactory {@factoryIdentifier}: DbLock {@obtained}. Initializing the storage ...", _factoryIdentifier, "obtained");

                    return concurrencyToken;
                }
                _logger.LogError("SessionFactory {@factoryIdentifier}: Failed to initialize the storage: time out", _factoryIdentifier);
                throw new StorageInitializationException($"SessionFactory {_factoryIdentifier}: Failed to initialize the storage: time out");
            }
        }
        
        /// <summary>
        /// Holds the acquired lock: keeps extending the row's expiry in the background so others
        /// treat it as live, and removes the row on Dispose.
        /// </summary>
        private class DbLock : IDbLock
        {
            private readonly ILogger<DbLockFactory.DbLock> _logger;

            private readonly IDatabaseOptionsBuilder _databaseBuilder;

            private readonly string _factoryIdentifier;

            private Task _task;
            private readonly CancellationTokenSource _cts = new CancellationTokenSource();

            /// <summary>
            /// Every query here filters on this Start value, so a row that another factory has
            /// reset is never refreshed or deleted as ours.
            /// </summary>
            private readonly DateTimeOffset _concurrencyToken;

            public DbLock(DateTimeOffset concurrencyToken, StorageLoggerConfig loggerConfig, IDatabaseOptionsBuilder databaseBuilder, string factoryIdentifier)
            {
                _logger = loggerConfig.LoggerFactory.CreateLogger<DbLockFactory.DbLock>();

                _databaseBuilder = databaseBuilder;

                _factoryIdentifier = factoryIdentifier;

                _concurrencyToken = concurrencyToken;

                StartRefreshTask(concurrencyToken);
            }
            /// <summary>
            /// Cancels refreshing before deleting. The refresh loop checks cancellation only
            /// between rounds and its delay does not take the token, so it stops after its current
            /// delay rather than at once.
            /// </summary>
            public void Dispose()
            {
                _cts.Cancel();

                try
                {
                    using (var context = new InitStatusDbContext(null /*no log*/, _databaseBuilder))
                    {
                        // Removes the lock row only while it still carries this holder's Start.
                        var rec = context.Set<InitStatus>().Where(i => i.Engine == EngineIdentifier && i.Start == _concurrencyToken).First();
                        context.Remove(rec);
                        _ = context.SaveChanges();
                        _logger.LogDebug("SessionFactory {@factoryIdentifier}: DbLock {@released}.", _factoryIdentifier, "released");
                    }
                }
                catch
                {
                    // Reached when no matching row remains, since First throws on an empty result,
                    // or when the database call fails; any row left behind can be reset by another
                    // factory after it expires.
                    _logger.LogDebug("SessionFactory {@factoryIdentifier}: DbLock {@released} with errors. It can be acquired again within approximate {@LOCK_TIME_WINDOW} seconds.", _factoryIdentifier, "released", LOCK_TIME_WINDOW.TotalSeconds);
                }
            }
            /// <summary>
            /// Checks synchronously that the row still carries the acquired Start before starting,
            /// so a lost lock surfaces as an exception from the DbLock constructor and so from
            /// WaitAndAcquireLock.
            /// </summary>
            private void StartRefreshTask(DateTimeOffset concurrencyToken)
            {
                using (var context = new InitStatusDbContext(null /*no log*/, _databaseBuilder))
                {
                    if (context.Set<InitStatus>().Where(i => i.Engine == EngineIdentifier && i.Start == concurrencyToken).FirstOrDefault() == null)
                    {
                        throw new StorageInitializationException("Critical error: acquired DbLock lost");
                    }
                }

                // The loop keeps one context for its whole life, so the row stays tracked and each
                // UPDATE is checked against the last saved Start. The token given to Task.Run only
                // keeps the loop from starting if cancellation came first.
                _task = Task.Run(async () =>
                               {
                                   using (var ctx = new InitStatusDbContext(null /*no log*/, _databaseBuilder))
                                   {
                                       var rec = ctx.Set<InitStatus>().Where(i => i.Engine == EngineIdentifier && i.Start == concurrencyToken).FirstOrDefault()
                                               ?? throw new StorageInitializationException("Critical error: acquired DbLock lost");

                                       while (!_cts.Token.IsCancellationRequested)
                                       {
                                           // The 5-second refresh is half the 10-second window, so
                                           // if each extension moves expiry a full window ahead,
                                           // one failed round still leaves the lock live.
                                           rec.ExtendExpiryTime(LOCK_TIME_WINDOW);

                                           try
                                           {
                                               ctx.Update(rec);
                                               ctx.SaveChanges();
                                               _logger.LogTrace("SessionFactory {@factoryIdentifier}: DbLock {@refreshed}.", _factoryIdentifier, "refreshed");
                                           }
                                           catch (DbUpdateConcurrencyException)
                                           {
                                               // A concurrency failure means the row no longer
                                               // carries the tracked Start, so another factory has
                                               // taken or deleted it; the loop ends by throwing
                                               // instead of retrying.
                                               _logger.LogError("SessionFactory {@factoryIdentifier}: Failed to refresh obtained DbLock.", _factoryIdentifier);
                                               throw new StorageInitializationException("Critical error: failed to refresh obtained DbLock");
                                           }
                                           catch (Exception)
                                           {
                                               // Other errors, such as a dropped connection, are
                                               // treated as passing and retried after the usual
                                               // delay.
                                               _logger.LogWarning("SessionFactory {@factoryIdentifier}: Failed to refresh obtained DbLock. Retrying in the next round.", _factoryIdentifier);
                                           }
                                           await Task.Delay(LOCK_REFRESH_INTERVAL);

                                       }
                                   }
                               },
                               _cts.Token);
            }
        }
    }
}
