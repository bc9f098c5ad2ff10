namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// 消息渠道配置项是否必须填写
    /// </summary>
    public enum ChannelConfigurationRestriction
    {
        /// <summary>
        /// Mandatory is 0, so a default value means the setting is required.
        /// </summary>
        Mandatory = 0,
        Optional = 1
    }

    /// <summary>
    /// 消息渠道配置项的值类型
    /// </summary>
    public enum ChannelConfigurationValueType
    {
        /// <summary>
        /// The explicit values 0 to 3 keep the numbers fixed even if the members are reordered.
        /// </summary>
        Text = 0,
        Boolean = 1,
        Number = 2,
        Password = 3
    }
}
