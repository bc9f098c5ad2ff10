/*
 * Declares one method that receives a callback for setting up plugin tables.
 */
namespace GrapeCity.Enterprise.Storage.Servicing;

internal interface IPluginTableInitializer
{
	void Initialize(Action initPluginTables);
}
