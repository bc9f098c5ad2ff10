/*
 * Declares string key-value metadata for the plugin type given as TPlugin, written with
 * AddOrUpdate and read with TryGet.
 */
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Services;

public interface IPluginMeta<TPlugin>
{
    /// <summary> 添加或更新属性。value不能为空null或空字符串。 </summary>
    string AddOrUpdate(string key, string value);
    /// <summary> 尝试获取属性值。属性不存在则返回填false </summary>
    bool TryGet(string key, out string? value); 
}
