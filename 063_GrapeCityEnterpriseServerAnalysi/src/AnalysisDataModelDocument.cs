/*
 * Holds a data model as two Newtonsoft JSON objects: the model content itself and its design-time
 * metadata.
 */
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public class AnalysisDataModelDocument
    {
        /// <summary>
        /// 数据模型内容
        /// </summary>
        public JObject DataAnalysisModel { get; set; }

        /// <summary>
        /// 数据模型的设计时元数据
        /// </summary>
        public JObject DesignerView { get; set; }
    }
}
