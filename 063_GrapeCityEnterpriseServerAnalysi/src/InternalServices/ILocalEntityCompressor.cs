using System.Collections.Generic;
namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
  /// <summary>
  /// 本地表数据压缩
  /// </summary>
  public interface ILocalEntityCompressor
  {
    /// <summary>
    /// 解压
    /// </summary>
    IEnumerable<IEnumerable<string?>> DecompressLocalEntityData(string data);

    /// <summary>
    /// 压缩
    /// </summary>
    string CompressLocalEntityData(IEnumerable<IEnumerable<string?>> data);
  }
}
