using GrapeCity.Enterprise.Storage.Servicing.InternalMigration;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// 数据库内部迁移程序
/// </summary>
internal interface IStorageInternalMigrator
{
	/// <summary>
	/// 创建系统版本信息表
	/// </summary>
	void CreateSysVersionTable();

	/// <summary>
	/// 迁移数据模型到较新的版本
	/// </summary>
	void MigrateToLatestVersion();
}
