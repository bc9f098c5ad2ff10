using System.Collections.Generic;
using System.Security.Claims;
using Grapecity.Enterprise.Server.Services.NotificationCenter;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// 用于创建消息渠道的工厂类接口
    /// </summary>
    public interface INotificationChannelProviderFactory
    {
        /// <summary>
        /// 获取当前应用可用的消息渠道列表
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        IReadOnlyList<string> GetChannelNames(System.Predicate<INotificationChannelProvider> predicate = null, IEnumerable<Claim> userClaims = null);

        /// <summary>
        /// 创建并获取指定名称的消息渠道实例
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        INotificationChannelProvider GetChannel(string name, IEnumerable<Claim> userClaims = null, INotificationChannelSettingStore store = null);

        /// <summary>
        /// 创建并获取指定名称的消息渠道配置存储
        /// </summary>
        /// <param name="channelName"></param>
        /// <returns></returns>
        INotificationChannelSettingStore GetStore(string channelName, IEnumerable<Claim> userClaims = null);

        /// <summary>
        /// 创建一个临时的消息渠道配置存储
        /// </summary>
        /// <param name="validKey"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        ITempNotificationChannelSettingStore CreateTempStore(string validKey, Dictionary<string, string> values);
    }
}
