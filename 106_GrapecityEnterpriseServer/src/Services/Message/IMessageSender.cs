using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.Message
{
    
    /// <summary>
    /// 消息发送接口定义
    /// </summary>
    public interface IMessageSender
    {
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="message">message需要设置对应的类型</param>
        void SendMessage(IMessage message);

        /// <summary>
        /// Async counterpart of SendMessage, with the same rule that the message carries its type.
        /// The token defaults to none, so callers need not pass one. Get a sender from
        /// IMessageSenderProvider by MessageTypes so that it matches the message.
        /// </summary>
        Task SendMessageAsync(IMessage message, CancellationToken cancellationToken = default);
    }
    
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageTypes
    {
        // EMAIL and APP are the names the server's senders use; each comes before its member so
        // that ToString keeps writing Email and AppMsg.
        EMAIL,
        /// <summary>
        /// 邮件类型消息
        /// </summary>
        Email = EMAIL,
        APP,
        /// <summary>
        /// 应用内消息，即程序内部弹窗消息
        /// </summary>
        AppMsg = APP,
        /// <summary>
        /// 手机消息，通过短信发送
        /// </summary>
        PhoneMsg
    }

    /// <summary>
    /// 用于提供消息发送者的IMessageSender创建
    /// </summary>
    public interface IMessageSenderProvider
    {
        /// <summary>
        /// 创建一个消息发送者
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        IMessageSender CreateMessageSender(MessageTypes msgType, object arg);
    }
}
