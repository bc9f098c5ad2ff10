using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// 数据包
    /// </summary>
    public class DataPacketViewModel
    {
        /// <summary>
        /// Identifies this packet.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Identifies the entity the rows belong to.
        /// </summary>
        public string EntityId { get; set; }

        /// <summary>
        /// 数据内容
        /// </summary>
        public IEnumerable<IEnumerable<string>> Data { get; set; }

        /// <summary>
        /// 是否是压缩数据
        /// </summary>
        public bool IsZipCompressed { get; set; }
    }

    /// <summary>
    /// 数据包
    /// </summary>
    public class DataPacketModel
    {
        /// <summary>
        /// The same packet as DataPacketViewModel, but Data is one string rather than rows of
        /// cells.
        /// </summary>
        public string Id { get; set; }

        public string EntityId { get; set; }

        /// <summary>
        /// 数据内容
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// 是否是压缩数据
        /// </summary>
        public bool IsZipCompressed { get; set; }
    }
}
