using System.Collections.Generic;
using System.IO;
using Grapecity.Enterprise.Server.Services.Message;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// 消息构建器的接口定义，此接口提供了构建消息的方法。
    /// 构建器内的方法以链式方法组织，首部有方法的前缀 With，用于描述具体的消息内容，最终以Builder()方法创建消息。
    /// 每个消息构建器支持的方法不同，可以通过IChannelUniformSettingsContract接口分析可以使用的方法
    /// 实现客户端需要实现IDisposeable接口以释放相关资源
    /// </summary>
    public interface IMessageBuilder : System.IDisposable
    {
        /// <summary>
        /// 设置回复地址
        /// </summary>
        /// <param name="replyTo"></param>
        /// <returns></returns>
        IMessageBuilder SetReplyTo(string replyTo);

        /// <summary>
        /// 设置接收方
        /// </summary>
        /// <param name="recipients"></param>
        /// <returns></returns>
        IMessageBuilder SetRecipients(IEnumerable<IMessageAddress> recipients);

        /// <summary>
        /// 设置消息主题
        /// </summary>
        /// <param name="subject"></param>
        /// <returns></returns>
        IMessageBuilder SetSubject(string subject);

        /// <summary>
        /// 设置消息Body
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        IMessageBuilder SetBody(string body);

        /// <summary>
        /// 设置消息包含的链接资源body(目前只在Email条款中有效)
        /// </summary>
        /// <param name="body"></param>
        /// <param name="linkedResources"></param>
        /// <returns></returns>
        IMessageBuilder SetBodyWithLinkedResources(string body, IEnumerable<(Stream ContentStream, string Name)> linkedResources);

        /// <summary>
        /// 设置发送邮件的格式。
        /// 1.设置不是html，则发送的邮件格式为text
        /// 2.前提 SetUrl中没有调用SetIsBodyHtml()，同时内部使用了body的同步属性设置，与 builder.SetBody("<img src='cid:imageb5f9a128-3a04-46a4-9334-29cb67998425'>").
        /// </summary>
        IMessageBuilder SetIsBodyHtml(bool isBodyHtml);

        /// <summary>
        /// 设置消息附件，
        /// </summary>
        /// <param name="contentStream"></param>
        /// <param name="name"></param>
        /// <param name="mediaType"></param>
        /// <returns></returns>
        IMessageBuilder SetAttachment(Stream contentStream, string? name = null, string? mediaType = null);

        /// <summary>
        /// 设置消息URL连接，需要安排系统构造带认证信息的访问URL；
        /// </summary>
        /// <param name="url"></param>
        /// <param name="allowAnonymous">是否可匿名访问</param>
        /// <param name="portalUri">访问地址信息，如http://localhost:5000</param>
        /// <returns></returns>
        IMessageBuilder SetUrl(string url, bool allowAnonymous, System.Uri portalUri);

        /// <summary>
        /// 消息如果有非通用部分，通过自定义属性，构建直接发送；
        /// </summary>
        /// <param name="name"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        IMessageBuilder SetCustomProperty(string name, params object[] values);

        /// <summary>
        /// 生成消息
        /// </summary>
        /// <returns></returns>
        IMessage Build();
    }
}
