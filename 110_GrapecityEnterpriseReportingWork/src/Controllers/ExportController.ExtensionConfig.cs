/*
 * Describes one export format as plain data: the file extension and content type to announce,
 * default settings that request settings are merged over, an Export delegate that writes an
 * IReport to an IStreamProvider, and a Prerender delegate that may swap the rendered IReport
 * before export. Instances sit in the static registry filled by the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    public partial class ExportController
    {
        internal const string DefaultReportName = "Report";
        internal const string SnapshotEntryName = "snapshot.json";
        internal const string ReferencesStorageEntryName = "referencesStorage.json";
        private static readonly string DefaultRenderExtension;

        internal class ExtensionConfig
        {
            public string FileExtension;

            public NameValueCollection DefaultSettings = new NameValueCollection();

            public Action<
                    IReport,
                    IStreamProvider,
                    NameValueCollection,
                    IFontsFactory,
                    CancellationToken>
                Export;

            /// <summary>
            /// Receives the already rendered IReport together with the inputs used to render it, so
            /// an implementation can prepare and render again; the IReport it returns is what
            /// Export receives.
            /// </summary>
            public Func<
                    IReport,
                    NameValueCollection,
                    ReportDataSnapshot,
                    DataParameter[],
                    ActionKey[],
                    ResourceLocator,
                    CancellationToken,
                    DataTreeBuilderConfig,
                    IReadOnlyDictionary<string, Func<CustomContextArgs, object>>,
                    ReportInformationService,
                    IReport>
                Prerender;
            public bool ForceCancel;
            public string ContentType;

            /// <summary>
            /// Shallow copy: the clone shares DefaultSettings and the delegates, so reassign fields
            /// on it but never mutate its DefaultSettings, or the registry entry changes too.
            /// </summary>
            public ExtensionConfig Clone()
            {
                return (ExtensionConfig)this.MemberwiseClone();
            }
        }
    }
}
