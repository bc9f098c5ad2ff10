using System;
using System.Linq;
using System.Text;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// The CSV template of a data source's name-mapping file: one header line naming the four
    /// columns the mapping upload reads (table original and display names, field original and
    /// display names). Every edition uses the same columns.
    /// </summary>
    internal static class MappingTemplateFileLoader
    {
        private const string TemplateFileName = "MappingTemplate.csv";

        private static readonly string[] TemplateHeaders =
        {
            "TableOriginalName", "TableDisplayName", "FieldOriginalName", "FieldDisplayName"
        };

        public static (string FileName, byte[] File) GetMappingTemplateFile(string edition)
        {
            return (TemplateFileName, Encoding.UTF8.GetBytes(GetFileContent(edition)));
        }

        public static string GetFileContent(string edition)
        {
            return string.Join(",", TemplateHeaders) + Environment.NewLine;
        }

        /// <summary>
        /// The column names in the first line of the template.
        /// </summary>
        public static string[] GetTemplateHeaderInfos(string fileContent)
        {
            var firstLine = (fileContent ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).First();
            return firstLine.Split(',').Select(h => h.Trim()).ToArray();
        }
    }
}
