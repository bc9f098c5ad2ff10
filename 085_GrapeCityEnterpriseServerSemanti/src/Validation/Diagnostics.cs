/*
 * Prefixes a validation message with the line and position from an IXmlLineInfo, and holds the
 * format strings used for warning and error trace text.
 */
using System.Xml;

namespace GrapeCity.Enterprise.Server.Semantic.Validation
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Validation", "Diagnostics.cs")]
    internal static class Diagnostics
    {
        private const string LineInfoFormat = "In Line {0} at Position {1}: {2}";

        internal const string TraceWarningFormat = "Validation Warning: {0}";
        internal const string TraceErrorFormat = "Validation Error: {0}";

        internal static string FormatMessage(IXmlLineInfo lineInfo, string baseMessage)
        {
            if (lineInfo == null)
            {
                return baseMessage;
            }

            return string.Format(LineInfoFormat, lineInfo.LineNumber, lineInfo.LinePosition, baseMessage);
        }
    }
}
