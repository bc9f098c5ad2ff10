using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services;

/// <summary>
/// 支持的语言:
/// 1.初始的语言列表。如果该列表为空，由初始化流程进行初始化。如果不为空，则进行同步。如未开启语言包扩展，就仍然插入初始的语言。
/// 2.同步语言列表。需要把开启的语言扩展的语言列表同步到该列表中。同步时，有默认值就维持原来的默认状态。
///   该方法有查询参数，但服务器端不提供。
/// </summary>
public interface ISupportLanguageService
{
    /// <summary>
    /// 当没有数据时返回True，这时需要进行初始化。如果有数据则返回False, 并且不会进行初始化。
    /// </summary>
    bool IsEmpty { get; }

    /// <summary>
    /// 首次启动时导入的语言
    /// </summary>
    IEnumerable<SupportLanguageDTO> BuildtinLanguages { get; }

    /// <summary>
    /// 保留的语言Name
    /// </summary>
    IEnumerable<string> ReservedLanguageNames { get; }

    /// <summary>
    /// 保留的语言代码
    /// </summary>
    IEnumerable<string> ReservedLanguageCodes { get; }

    /// <summary>
    /// 清空所有的语言
    /// </summary>
    void Clear();

    /// <summary>
    /// 获取所有的语言支持
    /// </summary>
    /// <returns>所有的已启用的语言支持的列表</returns>
    IEnumerable<SupportLanguageDTO> GetAll();

    /// <summary>
    /// 尝试根据code获取语言记录。如果找不到则返回false, result返回默认值
    /// </summary>
    /// <param name="lngCode">语言编码</param>
    /// <param name="result">输出的语言记录</param>
    /// <returns>以找到对应的语言则返回true</returns>
    bool TryGetValue(string lngCode, out SupportLanguageDTO result);

    /// <summary>
    /// 根据传入的语言代码转换成一个标准的格式
    /// </summary>
    /// <param name="lngCode">语言代码</param>
    /// <returns>返回标准的语言代码</returns>
    string FormatLanguageCode(string lngCode);
}
