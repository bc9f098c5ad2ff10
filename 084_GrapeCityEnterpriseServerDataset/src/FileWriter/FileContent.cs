using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset.FileWriter
{
    /// <summary>
    /// A dataset's records read for export: the columns and, in the same order, each row's values.
    /// </summary>
    public class FileContent
    {
        public List<ColDefinition> Cols { get; set; } = new List<ColDefinition>();

        public List<List<object>> Rows { get; set; } = new List<List<object>>();
    }
}
