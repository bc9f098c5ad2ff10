using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services.Message;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    /// <summary>
    /// 消息渠道设置的提供者的接口定义
    /// </summary>
    public interface INotificationChannelProvider
    {
        /// <summary>
        /// 获取消息渠道名称
        /// </summary>
        /// <value></value>
        string Name { get; }

        /// <summary>
        /// 获取消息渠道具体参数的存储名称，用于给消息渠道名称取别名的场景，存储渠道参数需要用此名称进行存储
        /// </summary>
        string StoreName { get; }

        /// <summary>
        /// 获取该消息子渠道是否可用
        /// </summary>
        bool Enabled { get; }
        
        /// <summary>
        /// 获取当前的渠道类型
        /// </summary>
        ChannelType ChannelType { get; }
        
        /// <summary>
        /// 获取消息渠道支持的附加设置列表，对不同的消息渠道可以通过该接口暴露的设置进行额外设置
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<NotificationChannelSetting> GetSettings();
        
        /// <summary>
        /// 获取该消息渠道下的联系人信息
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ChannelContacts> GetContactsAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// 获取该消息渠道的消息构建器，用于构建某个消息
        /// </summary>
        /// <returns></returns>
        IMessageBuilder GetMessageBuilder();
        
        /// <summary>
        /// 直接通过消息渠道发送消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task SendNotificationAsync(IMessage message, CancellationToken cancellationToken = default);
    }
}
