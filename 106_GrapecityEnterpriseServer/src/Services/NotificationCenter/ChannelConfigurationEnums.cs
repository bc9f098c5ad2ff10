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
        Optional = 1,
        // Names the server's channels use: no restriction on inheriting means the channel's own
        // value is required; AllowInheritance lets it come from the parent settings.
        None = Mandatory,
        AllowInheritance = Optional
    }

    /// <summary>
    /// 消息渠道配置项的值类型
    /// </summary>
    public enum ChannelConfigurationValueType
    {
        /// <summary>
        /// The explicit values 0 to 3 keep the numbers fixed even if the members are reordered.
        /// </summary>
        // Names the server's channels use for the same values; each comes before its member so
        // that ToString keeps writing the member's name.
        String = Text,
        Text = 0,
        Bool = Boolean,
        Boolean = 1,
        Int = Number,
        Int32 = Number,
        Number = 2,
        EncryptedString = Password,
        Password = 3
    }
}
