/*
 * Holds the metadata for direct data queries on an analysis model as a settable IModelMeta record
 * with document id, title, last update time and model type, nested inside the otherwise empty
 * DirectQueryBizModel class.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ExposedService
{
    /// <summary>
    /// 数据分析模型直接数据查询相关
    /// </summary>
    internal sealed class DirectQueryBizModel
    {
        #region 自定义类型 
        /// <summary>
        /// 元数据 
        /// </summary> 
        public sealed class ModelMeta : IModelMeta
        {
            public string DocumentId { get; set; }
            public string DocumentTitle { get; set; }
            public DateTime LastUpdated { get; set; }
            public GrapeCity.Enterprise.AnalysisService.Facade.ModelType ModelType { get; set; }
        } 
        #endregion
    }
}
