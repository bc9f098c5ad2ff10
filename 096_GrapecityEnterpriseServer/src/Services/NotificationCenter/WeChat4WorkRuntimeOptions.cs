namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// The WeChat Work channel's settings; the property names are the setting keys the channel
    /// reads from its setting store.
    /// </summary>
    internal class WeChat4WorkRuntimeOptions
    {
        public string CorpId { get; set; }

        public string Secret { get; set; }

        public string AgentId { get; set; }
    }
}
