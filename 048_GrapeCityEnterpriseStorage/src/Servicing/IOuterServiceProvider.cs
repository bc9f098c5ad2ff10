namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// 表示能够获取应用程序外层服务提供器的提供器。
/// </summary>
internal interface IOuterServiceProvider
{
	/// <summary>
	/// 应用程序外层服务提供器。
	/// </summary>
	IServiceProvider OuterServices
	{
		// Services from the application's outer container, distinct from the storage layer's own.
		get;
	}
}
