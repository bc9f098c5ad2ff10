/*
 * Declares the contracts for an output target that holds one primary stream and any number of
 * secondary streams, with page counting as a separate interface.
 */
using GrapeCity.ActiveReports.Core.Rendering;

namespace Grapecity.Enterprise.ReportingWorker.Controllers {
    interface IPageCountingStreamProvider {
        /// <summary>
        /// Gets the number of pages of a document
        /// </summary>
        int PageCount { get; }
    }

    interface IStreamProvider {
        StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension);
        StreamInfo GetPrimaryStream();
        /// <summary>
        /// Each secondary stream is also given a relative name, which the primary stream lacks.
        /// </summary>
        StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension);
        StreamInfo[] GetSecondaryStreams();
    }
}
