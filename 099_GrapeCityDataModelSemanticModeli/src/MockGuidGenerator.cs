using System;

namespace GrapeCity.DataModel.SemanticModeling
{
	/// <summary>
	/// Guid generator that returns sequential guids for testing.
	/// </summary>
	internal class MockGuidGenerator : GuidGenerator
	{
		#region Instance fields
		private uint lastOrdinal;
		#endregion
	
		#region Methods
		/// <summary>
		/// Generates a new guid starting from "00000000-0bad-ffff-ffff-ffffffffffff".
		/// </summary>
		internal override Guid NewGuid()
		{
			// Returns the value before incrementing, so the first guid's leading field is 0 and
			// the next is 1.
			return new Guid(lastOrdinal++, 0x0BAD, 0xFFFF, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff);
		}
		#endregion
	}
}
