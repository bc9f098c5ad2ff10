/*
 * Reads who created a stored entity (and its version) and sets row-level ACL owners for it. The
 * two read methods share one pattern: when the envelope cache supports the type, the envelope is
 * taken from the cache, or loaded without tracking while skipping soft-deleted rows and then
 * cached, and _ApplyFilter is run over that single envelope in memory. Otherwise the filter and
 * soft-delete skip are run in the database query, which projects only the needed columns. An
 * entity that is absent or excluded by the filter throws EntityNotFoundException. SetAclAsync
 * updates an existing RowAcl row, or else creates one inside a transaction.
 */
using System.Runtime;
using System.Linq.Expressions;
using System.Text.Json;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using GrapeCity.Enterprise.Storage.Dependency;
using GrapeCity.Enterprise.Storage.Query;
using GrapeCity.Enterprise.Storage.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal partial class StorageSession : IStorageSession, IExtendedStorageSession, IExtendedStorageSession10282021, IExtendedStorageSession11152021, IExtendedStorageSession01042022, IExtendedStorageSession01062022, ILowLevelStorage
    {
        public async Task<string> GetCreatedByAsync<TEntity>(string id)
        {
            if (_envelopeCache?.SupportCache<TEntity>() == true)
            {
                // On a miss the envelope is loaded and cached before any filter runs, so the
                // filter check below applies on every call, hits included.
                if (!_envelopeCache.TryGetEnvelope<TEntity>(id, out var eet, false))
                {
                    eet = await _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id))
                        .FirstOrDefaultAsync();
                    if (eet is null)
                        throw new EntityNotFoundException<TEntity>(id);
                    _envelopeCache.SetEnvelope(eet, false);
                }

                // Wraps the one envelope in a queryable so the same filter expression can run in
                // memory; an envelope the filter rejects is reported as not found.
                if (!_ApplyFilter(new[] { eet }.AsQueryable()).Any())
                    throw new EntityNotFoundException<TEntity>(id);
                return eet.CreatedBy;
            }

            // Uncached path: the lookup, soft-delete skip and filter all run in one query that
            // reads only CreatedBy.
            var entity = await _ApplyFilter(_SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id)))
                .AsNoTracking().Select(e => new { e.CreatedBy })
                .FirstOrDefaultAsync();
            if (entity is null)
                throw new EntityNotFoundException<TEntity>(id);
            return entity.CreatedBy;
        }

        /// <summary>
        /// Same lookup as GetCreatedByAsync, but also returns the envelope's Version.
        /// </summary>
        public async Task<(string CreatedBy, int Version)> GetCreatedByAndVersionAsync<TEntity>(string id)
        {
            if (_envelopeCache?.SupportCache<TEntity>() == true)
            {
                if (!_envelopeCache.TryGetEnvelope<TEntity>(id, out var eet, false))
                {
                    eet = await _SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id))
                        .FirstOrDefaultAsync();
                    if (eet is null)
                        throw new EntityNotFoundException<TEntity>(id);
                    _envelopeCache.SetEnvelope(eet, false);
                }

                if (!_ApplyFilter(new[] { eet }.AsQueryable()).Any())
                    throw new EntityNotFoundException<TEntity>(id);
                return (eet.CreatedBy, eet.Version);
            }

            var envelope = await _ApplyFilter(_SkipSoftDeleted(_dbContext.Set<Envelope<TEntity>>().AsNoTracking().Where(e => e.Id == id)))
                .AsNoTracking()
                .Select(e => new { e.Version, e.CreatedBy })
                .FirstOrDefaultAsync();
            if (envelope is null)
                throw new EntityNotFoundException<TEntity>(id);
            return (envelope.CreatedBy, envelope.Version);
        }

        /// <summary>
        /// Each bit set in operations assigns createdBy to its matching owner field, and unset bits
        /// leave fields alone; for example, Read|Grant sets only ReadBy and ControlBy. Returns true
        /// whenever it does not throw.
        /// </summary>
        public async Task<bool> SetAclAsync<TEntity>(string id, Operations operations, string createdBy)
        {
            // Loaded with tracking, so field changes below are written by SaveChangesAsync.
            var ls = await _dbContext.Set<RowAcl<TEntity>>().Where(e => e.Id == id).ToListAsync();
            var acl = ls.Count > 0 ? ls[0] : null;

            if (acl is not null)
            {
                if ((operations & Operations.Read) != 0)
                    acl.ReadBy = createdBy;
                if ((operations & Operations.Write) != 0)
                    acl.WriteBy = createdBy;
                if ((operations & Operations.Delete) != 0)
                    acl.DeleteBy = createdBy;
                if ((operations & Operations.DIED) != 0)
                    acl.DIEDBy = createdBy;
                if ((operations & Operations.Grant) != 0)
                    acl.ControlBy = createdBy;
                await _dbContext.SaveChangesAsync();
                return true;
            }

            // With no ACL row yet, the envelope must exist, since the new row takes its CreatedBy.
            var envelope = await _dbContext.FindAsync<Envelope<TEntity>>(id);
            if (envelope is null)
                throw new EntityNotFoundException<TEntity>(id);

            await using var transaction = await _dbContext.Database.BeginTransactionAsync();
            // Marks the envelope Modified, so the save writes the envelope row alongside the new
            // ACL row in the same transaction.
            _dbContext.Entry(envelope).State = EntityState.Modified;
            if (ls.Count == 0)
            {
                // The new row copies the envelope's creator; the owner fields are then set from
                // the operation bits.
                acl ??= new RowAcl<TEntity>()
                {
                    Id = id,
                    CreatedBy = envelope.CreatedBy,
                };

                if ((operations & Operations.Read) != 0)
                    acl.ReadBy = createdBy;
                if ((operations & Operations.Write) != 0)
                    acl.WriteBy = createdBy;
                if ((operations & Operations.Delete) != 0)
                    acl.DeleteBy = createdBy;
                if ((operations & Operations.DIED) != 0)
                    acl.DIEDBy = createdBy;
                if ((operations & Operations.Grant) != 0)
                    acl.ControlBy = createdBy;
                _dbContext.Add(acl);
            }

            await _dbContext.SaveChangesAsync();

            // If the save throws, commit is never reached and the transaction is disposed
            // uncommitted.
            await transaction.CommitAsync();
            return true;
        }
    }
}
