using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Body of POST api/datasets/{id}/export: the file type to write, the row limit and the values
    /// of the dataset's user-input parameters.
    /// </summary>
    public class DatasetExportModel
    {
        public string fileType { get; set; }

        public ExportAdvancedSetting advancedSetting { get; set; } = new ExportAdvancedSetting();

        public List<DatasetParameterValue> parameters { get; set; }
    }

    public class ExportAdvancedSetting
    {
        /// <summary>
        /// Most rows read from the dataset.
        /// </summary>
        public int limit { get; set; }
    }
}
