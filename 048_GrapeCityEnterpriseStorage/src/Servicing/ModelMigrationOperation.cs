namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
/// 数据模型迁移操作枚举
/// </summary>
internal enum ModelMigrationOperation
{
	/// <summary>
	/// 未产生变化
	/// </summary>
	NothingChanged,

	/// <summary>
	/// 创建全新的数据表，无历史数据导入。初始化模型版本号
	/// </summary>
	CreateNewTables_InitVersionNo,

	/// <summary>
	/// 模型数据迁移，无法保持模型版本，需要更新数据模型JSON数据、模型版本号
	/// </summary>
	MigrateModels_UpdateVersionNo,

	/// <summary>
	/// 无需迁移模型数据，仅更新模型数据JSON数据、模型版本号
	/// </summary>
	UpdateVersionNo,

	/// <summary>
	/// 采用增量方式迁移模型数据，不需要更新数据模型JSON数据、模型版本号
	/// </summary>
	IncrementalUpdate_KeepVersionNo
}
