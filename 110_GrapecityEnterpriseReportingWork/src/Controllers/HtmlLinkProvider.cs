using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.ReportingWorker.Controllers 
{
    /// <summary>
    /// Turns report actions into the small JSON payloads the web viewer reads from the data-action
    /// attribute; an empty string means the element gets no action.
    /// </summary>
    internal sealed class HtmlLinkProvider : ILinkProvider
    {
        private readonly ILogger _logger;
        private readonly IBackendServer _server;

        private const string ToggleKey = ".toggle";
        private const string SortKey = ".sorting";
        private const string InteractivityKey = ".Interactivity";
        private const string CollapsedStateName = "Collapsed";

        private readonly ReferencesCollector _referenceCollector;
        private string? _collapsedImage;
        private string? _expandedImage;
        private string? _sortingAscImage;
        private string? _sortingDescImage;
        private string? _sortingNoneImage;
        private const string base64ImagePrefix = "data:image/png;base64,";

        public HtmlLinkProvider(ReferencesCollector referenceCollector, ILogger logger, IBackendServer server)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._server = server;
            this._referenceCollector = referenceCollector ?? throw new ArgumentNullException(nameof(referenceCollector));
        }

        #region Implementation of ILinkProvider

        /// <summary> 
        /// Generates an html link for a bookmark based on the specified defaults.
        /// </summary>
        /// <param name="entry">Defines the bookmark metadata.</param>
        /// <returns>An external link.</returns>       
        public string? BookmarkLink(IMetadataDictionaryEntry entry)
        {
            if (entry == null) 
            {
                return String.Empty;
            }
            // The page number is written with the invariant culture so the viewer always gets
            // plain digits, whatever the worker's locale.
            return JsonSerializer.Serialize(new { action = "bookmark", data = new { target = this.BookmarkLinkTarget(entry.ID), page = entry.LayoutArea.Page.PageNumber.ToString(CultureInfo.InvariantCulture) } });
        }

        /// <summary> 
        /// Generates an html target for a bookmark based on the specified defaults.
        /// </summary>
        /// <param name="targetName">Defines the bookmark target name.</param>
        /// <returns>An external link target.</returns>       
        public string? BookmarkLinkTarget(string? targetName) => targetName;

        /// <summary>
        /// Generates an html link for a document map entry based on the specified defaults.
        /// </summary>
        /// <param name="dictionaryEntry">Defines the document map metadata.</param>
        /// <returns>An external link.</returns>
        public string? DocumentMapLink(IMetadataDictionaryEntry? dictionaryEntry) => string.Empty;

        /// <summary>
        /// Generates an html target for a document map entry based on the specified defaults.
        /// </summary>
        /// <param name="targetName">Defines the document map target name.</param>
        /// <returns>An external link target.</returns>
        public string? DocumentMapTarget(string targetName) => string.Empty;

        /// <summary>
        ///     Generates an html link for a drillthrough action
        ///     based on the specified defaults.
        /// </summary>
        /// <param name="action">Defines the drillthrough action.</param>
        /// <returns>An external link.</returns>
        public string? DrillthroughLink(IAction? action)
        {
            // Throws rather than returning a null id, so a bad root key stops drill-through link
            // generation instead of yielding a broken link.
            static StorageDocumentId ToStorageDocumentId(string docId)
            {
                if (!StorageDocumentId.TryParse(docId, out var clientDocId))
                {
                    throw new InvalidOperationException("Failed to parse document ID " + docId + " when resolving report references!");
                }
                return clientDocId;
            }

            string ResolveDocId(string targetName) {
                try {
                    var encodedTargetName = WebUtility.UrlEncode(targetName);
                    // Blocks on the HTTP call with .Result, so every drill-through link costs one
                    // synchronous round trip to the server.
                    using var reportResourceId = _server.Get(new Uri($"/api/reporting/resolve/{encodedTargetName}", UriKind.Relative)).Result;
                    using var docIdResponse = reportResourceId.Content.ReadAsStreamAsync().Result;
                    using var doc = JsonSerializer.Deserialize<JsonDocument>(docIdResponse);
                    string? resourceId = null;
                    // Revision defaults to 1 when the response has no revision, so an id "abc"
                    // with no revision becomes "abc.1".
                    int? revision = 1;
                    if (doc!.RootElement.TryGetProperty("id", out var resourceIdElement))
                    {
                        resourceId = resourceIdElement.GetString();
                    }
                    if (doc!.RootElement.TryGetProperty("revision", out var revisionIdElement))
                    {
                        revision = revisionIdElement.GetInt32();
                    }
                    return $"{resourceId}.{revision}";
                } catch (Exception ex) when (ex.InnerException is FileLoadException || ex.InnerException is FileNotFoundException || ex.InnerException is InternalDocumentApiException) {
                    if (TryConvertServerUrl(targetName, out var resolvedId)) { 
                        return (string)resolvedId;
                    }
                    // Return target name as is if it doesn't support referenced reports
                    return targetName;
                }
            }

            string ResolveNameWhenInReport(StorageDocumentId reportId, string targetName) {
                // An exact match on the id with its revision is tried first, then a match ignoring
                // the revision, so a root key of "abc.3" still finds references stored under
                // "abc.2".
                if (_referenceCollector.ReferencesMap.Keys.Contains(reportId.ToString())) {
                    // When the target is missing from the collected references, the name is
                    // resolved through the server instead.
                    return _referenceCollector.ReferencesMap[(string)reportId].Find(r => r.ResourceName.Equals(targetName))?.DocumentId ?? ResolveDocId(targetName);
                }
                else if (_referenceCollector.ReferencesMap.Keys.Select(k => GetRevisionLessId(k)).Contains(GetRevisionLessId((string)reportId))) {
                    string originalKey = _referenceCollector.ReferencesMap.Keys.First(k => GetRevisionLessId(k).Equals(GetRevisionLessId((string)reportId)));
                    return _referenceCollector.ReferencesMap[originalKey].Find(r => r.ResourceName.Equals(targetName))?.DocumentId ?? ResolveDocId(targetName);
                }
                else {
                    throw new InvalidOperationException($"Failed to resolve reference {reportId}");
                }
            }

            // Returns an empty string, meaning no link, when there is no drill-through or no
            // target report name.
            if ((action?.Drillthrough == null) || String.IsNullOrEmpty(action.Drillthrough.ReportName)) {
                return string.Empty;
            }

            var originalReportId = ToStorageDocumentId(_referenceCollector.RootKey);

            string reportName = ResolveNameWhenInReport(originalReportId, action.Drillthrough.ReportName);

            return JsonSerializer.Serialize(
                new 
                { 
                    action = "drillthrough", //Requires manual camel casing in order to remain compatible with the relevant webviewers
                    reportName = HtmlEncoder.Default.Encode(reportName), 
                    parameters = action.Drillthrough.Parameters
                });
        }

        /// <summary>
        ///     Generates an html link for a visibility toggle
        ///     based on the specified defaults.
        /// </summary>
        /// <param name="layoutArea">The layout area of container that is rendered with visibility toggle.</param>
        /// <returns>An external link.</returns>
        public string VisibilityToggleLink(ILayoutArea? layoutArea)
        {
            var toggleActionData = GetToggleActionData(layoutArea);
            if (string.IsNullOrEmpty(toggleActionData))
            {
                return string.Empty;
            }

            return JsonSerializer.Serialize(new { action = "toggle", type = "toggle", data = toggleActionData });
        }

        private static string? GetToggleActionData(ILayoutArea? layoutArea)
        {
            // Both helpers dereference layoutArea without a null check, so callers must pass a
            // non-null area.
            if (layoutArea!.ContentRange.Owner is not IToggleController controller || !controller.IsToggle)
                return null;

            return controller.ActionKey;
        }

        private static string? GetSortingActionData(ILayoutArea? layoutArea)
        {
            if (layoutArea!.ContentRange.Owner is not ISortingController controller || !controller.CanSort)
                return null;

            return controller.ActionKey;
        }

        /// <summary>
        ///     Generates an html link for a hyperlink
        ///     based on the specified defaults.
        /// </summary>
        /// <param name="action">Defines the actual hyperlink action.</param>
        /// <returns>An external link.</returns>
        public string? Hyperlink(IAction? action)
        {
            if (action == null)
            {
                return string.Empty;
            }

            var hyperLink = Utils.GetHyperLinkTarget(action.HyperLink);

            // An empty target suppresses the link, so the element is rendered without a hyperlink
            // action.
            if (hyperLink == string.Empty)
            {
                return string.Empty;
            }
            return JsonSerializer.Serialize(new { action = "hyperlink", data = hyperLink });
        }

        /// <summary>
        ///     Generates an html link to image for a sorting toggle
        ///     based on the specified defaults.
        /// </summary>
        /// <param name="layoutArea">The layout area of container that is rendered with sorting toggle.</param>
        /// <returns>An external link.</returns>
        public string? SortingToggleImageLink(ILayoutArea layoutArea)
        {
            var interactiveArea = GetInteractivity(layoutArea, SortKey);

            if (interactiveArea is null)
                return string.Empty;

            // The state is compared ignoring case: "None" and "Ascending" pick their own images,
            // and any other state, including null, falls through to the descending image.
            return base64ImagePrefix + (string.Compare(interactiveArea.ControllerState, "None", StringComparison.OrdinalIgnoreCase) == 0 ? SortingNoneImage : (string.Compare(interactiveArea.ControllerState, "Ascending", StringComparison.OrdinalIgnoreCase) == 0 ? SortingAscImage : SortingDescImage));
        }

        /// <summary>
        ///     Generates an html link for a sorting toggle
        ///     based on the specified defaults.
        /// </summary>
        /// <param name="layoutArea">The layout area of container that is rendered with sorting toggle.</param>
        /// <returns>An external link.</returns>
        public string SortingToggleLink(ILayoutArea? layoutArea)
        {
            var sortingActionData = GetSortingActionData(layoutArea);

            if (string.IsNullOrEmpty(sortingActionData))
            {
                return string.Empty;
            }
   
            return JsonSerializer.Serialize(new { action = "sort", type = "sort", data = sortingActionData });
        }

        /// <summary>
        ///     Generates an html link to image for a visibility toggle
        ///     based on the specified defaults.
        /// </summary>
        /// <param name="layoutArea">The layout area of container that is rendered with visibility toggle.</param>
        /// <returns>An external link.</returns>
        public string? VisibilityToggleImageLink(ILayoutArea layoutArea)
        {
            var interactiveArea = GetInteractivity(layoutArea, ToggleKey);

            // In case when interactive size is specified (to 0, for instance), there is no correct 
            // path to generate image. 
            if (interactiveArea is null)
                return string.Empty;

            // Any state other than "Collapsed" (ignoring case), including null, shows the expanded
            // image.
            var image = base64ImagePrefix + (String.Equals(interactiveArea.ControllerState, CollapsedStateName, StringComparison.OrdinalIgnoreCase) ? CollapsedImage : ExpandedImage);
            return image;
        }

        private InteractiveArea? GetInteractivity(ILayoutArea layoutArea, string actionKey)
        {
            if (layoutArea is null)
            {
                return null;
            }

            IList<InteractiveArea>? interactivityAreas = layoutArea.InteractivityAreas;
            if (interactivityAreas is null)
            {
                return null;
            }

            // The first area whose Id equals the key is used, and the key must match exactly,
            // including the leading dot, such as ".toggle".
            return interactivityAreas
                .FirstOrDefault(a => a.Id == actionKey);
        }

        /// <summary>
        /// Each image string is read from resources the first time it is needed and then cached on
        /// this instance.
        /// </summary>
        private string CollapsedImage => _collapsedImage ?? (_collapsedImage = Enterprise.ReportingWorker.Resources.Images.ImageToggleCollapsed);
        private string ExpandedImage => _expandedImage ?? (_expandedImage = Enterprise.ReportingWorker.Resources.Images.ImageToggleExpanded);
        private string SortingAscImage => _sortingAscImage ?? (_sortingAscImage = Enterprise.ReportingWorker.Resources.Images.SortingStateAscending);
        private string SortingDescImage => _sortingDescImage ?? (_sortingDescImage = Enterprise.ReportingWorker.Resources.Images.SortingStateDescending);
        private string SortingNoneImage => _sortingNoneImage ?? (_sortingNoneImage = Enterprise.ReportingWorker.Resources.Images.SortingStateNone);

        public string DataAttributeName => "data-action";

        #endregion

        private static string GetHashId(string idString)
        {
            // SE cannot handle negative ReportItem ID values, so we "mirror" them.
            return (4294967295 - (long)idString.GetHashCode()).ToString(CultureInfo.InvariantCulture);
        }

        internal static bool TryConvertServerUrl(string reference, out StorageDocumentId docId)
        {
            // The id is 24 to 36 hex digits or dashes, with an optional single-digit revision such
            // as ".2" kept on the result; a revision of two or more digits does not match.
            Match m = new Regex(@"server:\/\/\/([a-f|\d|\-]{24,36})(\.\d)?$").Match(reference);

            if (m.Success)
            {
                docId = (StorageDocumentId)(m.Groups[1].Value + m.Groups[2].Value);
            }
            else
            {
                docId = StorageDocumentId.Null;
            }
            return m.Success;
        }

        /// <summary>
        /// Strips only the last dot-suffix: "abc.2" becomes "abc", and an id without a dot is
        /// returned unchanged.
        /// </summary>
        internal static string GetRevisionLessId(string docId)
        {
            if (!docId.Contains('.'))
            {
                return docId;
            }
            return docId.Substring(0, docId.LastIndexOf('.'));
        }
    }
}
