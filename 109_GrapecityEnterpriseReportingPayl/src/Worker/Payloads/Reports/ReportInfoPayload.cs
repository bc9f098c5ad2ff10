/*
 * Report metadata: layout flags, parameter descriptions, display settings and optional references
 * to other documents, each reference with its id, revision and content address.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports
{
    using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    public class ReportInfoPayload
    {
        public bool IsFPL { get; set; }
        public bool IsSemantic { get; set; }
        public IList<ParameterPayload> Parameters { get; set; }
        public string DisplayType { get; set; }
        public string SizeType { get; set; }
        public string Name { get; set; }
        public string ParametersView { get; set; }
        public string InitialId { get; set; }
        /// <summary>
        /// Stays null unless a caller sets it, so consumers must check for null before enumerating.
        /// </summary>
        public DocumentReference[] References { get; set; } = null;
        /// <summary>
        /// Nullable so that an unset height stays distinct from zero.
        /// </summary>
        public int? TopParameterPanelHeight { get; set; }
        public string Meta { get; set; }
    }

    public class DocumentReference
    {
        public string ResourceName { get; set; }
        public string ResourceDocType { get; set; }
        public string DocumentId { get; set; }
        public int DocumentRev { get; set; }
        /// <summary>
        /// System.Text.Json writes a Uri as its string form.
        /// </summary>
        public System.Uri ContentUrl { get; set; }
    }
}
