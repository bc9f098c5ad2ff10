using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// 表示能够创建模型生成器的提供器。
/// </summary>
/// <remarks>SessionFactory的静态实例并非服务提供器，故必需该接口。</remarks>
internal interface IModelBuilderProvider
{
	/// <summary>
	/// 创建模型生成器。
	/// </summary>
	/// <returns>Action(ModelBuilder) 或 Null</returns>
	Action<ModelBuilder> CreateModelBuilder(string pluginName);
}
