/*
 * Mutable ILocalEntity: Binding selects its data packet by Id, and Attributes fixes the column
 * order.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
	public class LocalEntityImpl : ILocalEntity
	{
		public string Id { get; set; }
		public string Binding { get; set; }
		public IReadOnlyList<ILocalAttribute> Attributes { get; set; }
	}
}
