namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    public partial class ExportController
    {
    }
}
