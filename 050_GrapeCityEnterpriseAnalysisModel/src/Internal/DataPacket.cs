/*
 * Holds one packet of data as text tied to an entity id, with a flag telling whether that text is
 * zip-compressed.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Internal
{
    internal sealed class DataPacket : IDataPacket
    {
        public string Id { get; set; }
        public string EntityId { get; set; }
        public string Data { get; set; }
        public bool IsZipCompressed { get; set; }
    }
}
