/*
 * Holds one stored version of a value with its audit data and comment; RefId points at the entity
 * the version belongs to.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade
{
    public class Revision<T>
    {
        /// <summary>
        /// Id is internal, so only this assembly can read or set it; outside code tells revisions
        /// apart by RefId and Version.
        /// </summary>
        internal string Id { get; set; }
        public string RefId { get; internal set; }
        public DateTime Created { get; internal set; }
        public string CreatedBy { get; internal set; }
        public string ModifiedBy { get; internal set; }
        public DateTime Modified { get; internal set; }
        public int Version { get; internal set; }
        public string Comment { get; internal set; }
        public T Value { get; internal set; }
        public string AttachmentId { get; internal set; }
    }
}
