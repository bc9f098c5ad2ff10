/*
 * Storage exception recording the entity type and version of a revision deletion that was refused,
 * reported under a fixed error code.
 */
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// 当尝试删除非有效Revision并通知底层存储时抛出的异常.
    /// 错误码为10208.
    /// </summary>
    public sealed class CannotDeleteLatestRevisionException<TEntity>: StorageException
    {
        public CannotDeleteLatestRevisionException(int violatedVersion)
        {
            ViolatedVersion = violatedVersion;
            // Taken from the generic argument, not from any instance.
            EntityType = typeof(TEntity);
        }
        public Type EntityType { get; }
        public int ViolatedVersion { get; }
        public override int ErrorCode => 10208;
    }
}
