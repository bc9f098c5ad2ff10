using System.Collections.Generic;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
  /// <summary>
  /// 预览数据转换服务
  /// </summary>
  public interface IGeneratePreviewSQLService
  {
    /// <summary>
    /// 获取预览数据
    /// </summary>
    (string sql, IList<(string name, object value, bool escapeRequired)> parameters) Query(PreviewEntityDataViewModel viewModel);

    /// <summary>
    /// 缓存模式获取预览数据
    /// </summary>
    (string sql, IList<(string name, object value, bool escapeRequired)> parameters) QueryCacheMode(PreviewEntityDataViewModel viewModel);
  }
}
