namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// 消息子渠道具体参数的存储接口
    /// </summary>
    public interface INotificationChannelSettingStore
    {
        /// <summary>
        /// 检测该存储是否有效
        /// </summary>
        string ValidKey { get; }


        /// <summary>
        /// 获取存储的设置值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetSetting(string key);
    }
}
