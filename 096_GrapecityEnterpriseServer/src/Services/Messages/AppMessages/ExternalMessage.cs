namespace Grapecity.Enterprise.Server.Services.Messages.AppMessages
{
    /// <summary>
    /// 外部消息.
    /// </summary>
    public class ExternalMessage
    {
        /// <summary>
        /// 主题.
        /// </summary>
        private readonly string _subject;

        /// <summary>
        /// 内容.
        /// </summary>
        private readonly string _content;

        /// <summary>
        /// 接收人.
        /// </summary>
        private readonly MessageRecipients _recipients;

        /// <summary>
        /// 消息内的url.
        /// </summary>
        private readonly string _url;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalMessage"/> class.
        /// 初始化 <see cref="ExternalMessage"/> 类的新实例.
        /// </summary>
        protected ExternalMessage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalMessage"/> class.
        /// 初始化 <see cref="ExternalMessage"/> 类的新实例.
        /// </summary>
        /// <param name="subject">主题.</param>
        /// <param name="content">内容.</param>
        /// <param name="recipients">接收人.</param>
        /// <param name="url">消息内url.</param>
        public ExternalMessage(string subject, string content, MessageRecipients recipients, string url = null)
        {
            // No argument is checked here: subject, content and recipients may all be null and are
            // returned unchanged by the getters.
            _subject = subject;
            _content = content;
            _recipients = recipients;
            // Url is optional and stays null when omitted, so readers of Url must handle a missing
            // link.
            _url = url;
        }

        /// <summary>
        /// 获取主题.
        /// </summary>
        public string Subject => _subject;

        /// <summary>
        /// 获取接收人.
        /// </summary>
        public MessageRecipients Recipients => _recipients;

        /// <summary>
        /// 获取内容.
        /// </summary>
        public string Content => _content;

        /// <summary>
        /// 获取Url.
        /// </summary>
        public string Url => _url;
    }
}
