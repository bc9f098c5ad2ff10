/*
 * Describes one versioned migration step that turns a plugin name, a model structure and a SQL
 * generator into a sequence of SQL statements.
 */
using GrapeCity.Enterprise.Storage.Databases;

namespace GrapeCity.Enterprise.Storage.Servicing.InternalMigration;

/// <summary>
/// 数据库内部数据模型迁移接口
/// </summary>
internal interface IStorageMigration
{
	int Version
	{
		get;
	}

	string Description
	{
		get;
	}

	IEnumerable<string> CreateMigrationSQLs(string pluginName, ModelStructure entityModel, INativeSQLGenerator nativeSQLGenerator);
}
