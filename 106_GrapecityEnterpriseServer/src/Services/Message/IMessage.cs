using System.Collections.Generic;
using System.IO;

namespace Grapecity.Enterprise.Server.Services.Message
{
    /// <summary>
    /// 用于发送消息的消息接口，这个消息是附带payload的消息
    /// </summary>
    public interface IMessage : System.IDisposable
    {
        /// <summary>
        /// 消息的主题
        /// </summary>
        string Subject { get; }

        /// <summary>
        /// 消息的主体body
        /// </summary>
        string Body { get; }

        /// <summary>
        /// 消息发送者
        /// </summary>
        IMessageAddress Sender { get; }
        
        /// <summary>
        /// 消息接收者
        /// </summary>
        IEnumerable<IMessageAddress> Recipients { get; }
        
        /// <summary>
        /// 消息附件
        /// </summary>
        IEnumerable<IMessageAttachment> Attachments { get; }
    }

    /// <summary>
    /// 消息附件
    /// </summary>
    public interface IMessageAttachment
    {
        /// <summary>
        /// 附件名字
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// 附件大小
        /// </summary>
        long Size { get; }
        
        /// <summary>
        /// 附件流体content，其它描述
        /// </summary>
        Stream Content { get; }
        
        /// <summary>
        /// 附件类型
        /// </summary>
        string ContentType { get; }
    }

    /// <summary>
    /// 消息地址
    /// </summary>
    public interface IMessageAddress
    {
        /// <summary>
        /// 地址，可能是邮箱地址，又或者其他类型地址。
        /// </summary>
        string Address { get; }
        
        /// <summary>
        /// 地址描述，可能地址描述由使用方传入
        /// </summary>
        string DisplayName { get; }
        
        /// <summary>
        /// 地址类型，必须指明其是什么类型的地址
        /// </summary>
        string AddressType { get; }
    }
}
