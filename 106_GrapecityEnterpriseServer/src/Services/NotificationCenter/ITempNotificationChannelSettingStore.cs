using System;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// 临时的消息渠道配置存储，释放后不再作为当前存储使用
    /// </summary>
    public interface ITempNotificationChannelSettingStore : INotificationChannelSettingStore, IDisposable
    {
    }
}
