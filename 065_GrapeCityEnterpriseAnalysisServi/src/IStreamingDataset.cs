using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// 封装了做一个流模型数据集的信息描述。
    /// </summary>
    public interface IStreamingDataset
    {
        /// <summary>
        /// 数据集的标识，在标识 <see cref="IDataAnalyzer"/> 时，
        /// 应将数据集标识作为名称的一部分，以唯一的标识一个数据集。
        /// </summary>
        string DatasetDocumentId { get; }

        /// <summary>
        /// 数据集的标题，一般是用户容易辨识的名称，一般用于界面上的展示。
        /// </summary>
        string DatasetDocumentTitle { get; }

        /// <summary>
        /// 数据集的列，包括维度和指标，均由 <see cref="IStreamingDatasetColumn"/> 进行定义。
        /// </summary>
        IReadOnlyList<IStreamingDatasetColumn> Columns { get; }

        /// <summary>
        /// 数据集的最后更新时间。
        /// </summary>
        DateTime LastUpdated { get; }
    }

    /// <summary>
    /// <see cref="IDataAnalyzer"/> 类的扩展方法类，为流模型数据集 <see cref="IStreamingDataset"/> 的创建，提供便捷扩展，
    /// 包括列出数据集、获得单个数据集等基本操作。
    /// </summary>
    public interface IStreamDatasetAnalyzer : IDataAnalyzer
    {
        /// <summary>
        /// 通过给定的数据集标识，获得数据集的描述。
        /// </summary>
        /// <param name="datasetId">数据集的标识，与 <see cref="IStreamingDataset.DatasetDocumentId"/> 对应。</param>
        /// <returns>一个带有数据集描述的异步作业。</returns>
        System.Threading.Tasks.Task<IStreamingDataset> GetStreamingDataset(string datasetId);

        /// <summary>
        /// 返回所有流模型数据集的描述。
        /// </summary>
        /// <returns>一个带有数据集描述集合的异步作业。</returns>
        System.Threading.Tasks.Task<IReadOnlyList<IStreamingDataset>> ListStreamingDatasets();
    }

    /// <summary>
    /// <see cref="IDataAnalyzerFactory"/> 的特化接口类。`
    /// 可以通过一个 <see cref="IStreamDatasetAnalyzerFactory"/> 类型的对象，创建一个用户可访问的 <see cref="IStreamDatasetAnalyzer"/> 对象。
    /// </summary>
    public interface IStreamDatasetAnalyzerFactory
    {
        /// <summary>
        /// 通过一个用户的认证信息，创建一个用户可访问的 <see cref="IStreamDatasetAnalyzer"/> 对象。
        /// </summary>
        /// <param name="claims">用户认证信息。</param>
        /// <returns>一个用户可访问的 <see cref="IStreamDatasetAnalyzer"/> 对象。</returns>
        IStreamDatasetAnalyzer Create(System.Collections.Generic.IEnumerable<System.Security.Claims.Claim> claims);
    }

    /// <summary>
    /// <see cref="IStreamingDataset"/> 的列元数据的封装类型，用于描述一个流模型的列的基本信息：
    /// 包括名称和类型。
    /// </summary>
    public interface IStreamingDatasetColumn
    {
        /// <summary>
        /// 列的名称。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 列的类型。
        /// </summary>
        StreamingDatasetColumnType Type { get; }
    }

    /// <summary>
    /// 流模型数据集的列类型枚举类，与 JS 类型的类型大体对应。
    /// </summary>
    public enum StreamingDatasetColumnType
    {
        /// <summary>
        /// 对应 JavaScript 的 number 类型。
        /// </summary>
        Number,

        /// <summary>
        /// 对应 JavaScript 的 string 类型。
        /// </summary>
        Text,

        /// <summary>
        /// 完整的日期时间类型，只允许包含 数字、减号和英文的冒号分号。
        /// </summary>
        DateTime,

        /// <summary>
        /// 日期类型，只允许包含数字和减号。
        /// </summary>
        Date,

        /// <summary>
        /// 对应 JavaScript 的 boolean 类型;
        /// </summary>
        Boolean,
    }
}
