/*
 * Record of a removed entity: its creation data, id, version and value, plus who removed it and
 * when. Implicit conversions build one from a storage Envelope or Revision.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public class Remove<T>
    {
        public DateTime Created { get; set; }

        public string CreatedBy { get; set; }

        public string Id { get; set; }

        public DateTime Removed { get; set; }

        public string RemovedBy { get; set; }

        public T Value { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Copies the creation data, id, value and version; Removed and RemovedBy keep their
        /// defaults, DateTime.MinValue and null.
        /// </summary>
        public static implicit operator Remove<T>(Envelope<T> envelope)
        {
            return new Remove<T>
            {
                Created = envelope.Created,
                CreatedBy = envelope.CreatedBy,
                Id = envelope.Id,
                Value = envelope.Value,
                Version = envelope.Version
            };
        }

        /// <summary>
        /// Takes Id from RefId; as with the Envelope conversion, Removed and RemovedBy keep their
        /// defaults.
        /// </summary>
        public static implicit operator Remove<T>(Revision<T> revision)
        {
            return new Remove<T>
            {
                Created = revision.Created,
                CreatedBy = revision.CreatedBy,
                Id = revision.RefId,
                Value = revision.Value,
                Version = revision.Version
            };
        }

    }
}
