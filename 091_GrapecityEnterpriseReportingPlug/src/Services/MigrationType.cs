/*
 * Selects which template migration ApplyMigration on IExportSettingTemplateService carries out,
 * each with a fixed numeric value.
 */
namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
	public enum MigrationType
	{
		Init = 0,
		AddExcelData = 1,
		LocalizeZHExcelData = 2,
	}
}
