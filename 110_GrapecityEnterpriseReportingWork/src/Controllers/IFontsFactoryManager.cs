/*
 * Declares how an IFontsFactory is built from a backend server and a list of document references.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Drawing.Core;
using FontCollection = System.Collections.Generic.Dictionary<string, string>;
using GrapeCity.ActiveReports;
using Grapecity.Enterprise.WorkerApp;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    public interface IFontsFactoryManager
    {
        IFontsFactory MakeBelrovanFontsFactory(IBackendServer server, List<DocumentReference> documentReferences);
    }
}
