using System.Diagnostics.CodeAnalysis;
using GrapeCity.Enterprise.Server.Semantic.Migration;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts
{
    /// <summary>
    /// Represents different issues related to the storage operation.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "GeneralContracts.cs")]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Reviewed.")]
    public struct Message
    {
        /// <summary>
        /// Gets or sets the warning message.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the message code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Severity or kind of the message.
        /// </summary>
        public MessageType MessageType { get; set; }

        /// <summary>
        /// Extra arguments for the message, such as names to fill into the text.
        /// </summary>
        public string[] Data { get; set; }
    }
}
