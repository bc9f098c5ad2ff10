/*
 * Mutable ILocalDataPacket: Id is matched to an entity's Binding, EntityId to its Id, and rows are
 * positional.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
	public class LocalDataPacketImpl : ILocalDataPacket
	{
		public string Id { get; set; }
		public string EntityId { get; set; }
		public IEnumerable<IEnumerable<string>> Data { get; set; }
	}
}
