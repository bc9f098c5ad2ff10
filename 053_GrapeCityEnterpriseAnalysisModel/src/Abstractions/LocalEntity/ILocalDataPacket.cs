using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
	/// <summary>
	/// 本地实体构建数据包
	/// </summary>
	public interface ILocalDataPacket
	{
		/// <summary>
		/// 数据包Id
		/// </summary>
		string Id { get; }
		/// <summary>
		/// 数据包对应的LocalEntityId
		/// </summary>
		string EntityId { get; }
		/// <summary>
		/// 数据包对应的记录集
		/// </summary>
		IEnumerable<IEnumerable<string>> Data { get; }
	}
}
