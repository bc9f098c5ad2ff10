using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Grapecity.Enterprise.Server.Plugins;

namespace Grapecity.Enterprise.Reporting.Plugin
{
    internal static class ReportResources
    {
        /// <summary>
        /// Elements of a report definition that name another document: subreports, master
        /// reports, themes, shared data sources and external images.
        /// </summary>
        private static readonly HashSet<string> ReferenceElements = new HashSet<string>(StringComparer.Ordinal)
        {
            "ReportName", "MasterReport", "Theme", "DataSourceReference", "Value"
        };

        /// <summary>
        /// Rewrites each reference of the report definition that names a resource to the file name
        /// of the document it resolves to, so a downloaded report and its resources fit together.
        /// </summary>
        public static Stream UpdateGuidedReferences(Stream report, IEnumerable<GuidedResourceRef> references)
        {
            var byName = references
                .GroupBy(r => r.Reference.ResourceName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().DocumentName, StringComparer.OrdinalIgnoreCase);

            var document = XDocument.Load(report, LoadOptions.PreserveWhitespace);
            foreach (var element in document.Descendants().Where(e => ReferenceElements.Contains(e.Name.LocalName) && !e.HasElements).ToList())
            {
                if (element.Name.LocalName == "Value" && element.Parent?.Elements().FirstOrDefault(e => e.Name.LocalName == "Source")?.Value != "External")
                {
                    continue;
                }
                if (byName.TryGetValue(element.Value.Trim(), out var documentName))
                {
                    element.Value = documentName;
                }
            }

            var result = new MemoryStream();
            document.Save(result, SaveOptions.DisableFormatting);
            result.Position = 0;
            return result;
        }
    }
}
