/*
 * Scheduler task type identified by the unique type string "data-model-reload-cache".
 */
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Models;

public class CacheModeReload : TaskType
{
    public override string UniqueType => "data-model-reload-cache";
}
