using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Both members take context as an optional dictionary that defaults to null. Pass the same
    /// context to both so that the settings and the file paths point to the same theme.
    /// </summary>
    public interface ICustomThemeService
    {
        /// <summary>
        /// 该方法用于获取站点配置的主题信息，如果设置了使用自定义主题并提供上下文信息时，返回自定义主题。否则返回系统默认主题
        /// </summary>
        /// <param name="context">上下文信息，该信息用于区分不同的自定义主题信息</param>
        /// <returns></returns>
        PortalThemeSettings GetThemeSettings(Dictionary<string, object> context = null);

        /// <summary>
        /// 获取portal的主题样式文件路径
        /// </summary>
        /// <param name="cssName">样式文件名</param>
        /// <param name="themeName"></param>
        /// <param name="version"></param>
        /// <param name="pluginKey">插件key,用来获取插件的主题路径</param>
        /// <param name="context">上下文信息，如果设置了context参数，则会获取该上下文信息对应的自定义主题</param>
        /// <returns></returns>
        string GenerateThemeFilesUrl(string cssName, string themeName, string version, string pluginKey, Dictionary<string, object> context = null);
    }
}
