using System.Collections.Generic;
using Grapecity.Enterprise.Reporting.Plugin.Collections;

namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
	/// <summary>
	/// Contract for saved export-setting templates; Add returns a string, which Remove and Update
	/// identify by. ApplyMigration rewrites stored templates for the edition named by isEnEdition.
	/// </summary>
	public interface IExportSettingTemplateService
	{
		/// <summary>
		/// 添加模板
		/// </summary>
		string Add(ExportSettingTemplate template);

		/// <summary>
		/// 获取模板
		/// </summary>
		IEnumerable<ExportSettingTemplate> Get();
		/// <summary>
		/// 更新模板
		/// </summary>
		ExportSettingTemplate Update(ExportSettingTemplate template);
		/// <summary>
		/// 删除模板
		/// </summary>
		bool Remove(string id);

		/// <summary>
		/// 迁移模板
		/// </summary>
		void ApplyMigration(bool isEnEdition, MigrationType migrationType);

		/// <summary>
		/// 返回迁移数据
		/// </summary>
		IEnumerable<ExportSettingTemplate> GetMigration(IEnumerable<string> usedTemplateIds, bool isEnEdition);
	}
}
