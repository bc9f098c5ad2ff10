using System.Collections.Generic;
using System.Linq;


namespace Grapecity.Enterprise.Server.Services.Messages.AppMessages
{
    /// <summary>
    /// 消息的接收人.
    /// </summary>
    public class MessageRecipients
    {
        /// <summary>
        /// 用户.
        /// </summary>
        private readonly IEnumerable<string> _users;

        /// <summary>
        /// 机构.
        /// </summary>
        private readonly IEnumerable<string> _organizations;

        /// <summary>
        /// 角色.
        /// </summary>
        private readonly IEnumerable<string> _roles;

        /// <summary>
        /// 是否所有用户.
        /// </summary>
        private readonly bool _allUsers;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageRecipients"/> class.
        /// 初始化 <see cref="MessageRecipients"/> 类的新实例.
        /// </summary>
        protected MessageRecipients()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageRecipients"/> class.
        /// 初始化 <see cref="MessageRecipients"/> 类的新实例.
        /// </summary>
        /// <param name="users">用户.</param>
        /// <param name="organizations">机构.</param>
        /// <param name="roles">角色.</param>
        /// <param name="allUsers">是否所有用户.</param>
        public MessageRecipients(IEnumerable<string> users, IEnumerable<string> organizations = null,
                                 IEnumerable<string> roles = null, bool allUsers = false)
        {
            // Null lists are stored as passed; the Users, Organizations and Roles getters turn a
            // null into an empty sequence, so callers never see null. The sequences are kept as
            // given, not copied, so a lazy query is evaluated each time a getter is enumerated.
            _users = users;
            _organizations = organizations;
            _roles = roles;
            // AllUsers is a separate flag and does not clear or override the explicit lists; a
            // message can carry both, and how they combine is left to whoever consumes the
            // recipients.
            _allUsers = allUsers;
        }

        /// <summary>
        /// 获取用户.
        /// </summary>
        public IEnumerable<string> Users => _users ?? Enumerable.Empty<string>();

        /// <summary>
        /// 获取机构.
        /// </summary>
        public IEnumerable<string> Organizations => _organizations ?? Enumerable.Empty<string>();

        /// <summary>
        /// 获取角色.
        /// </summary>
        public IEnumerable<string> Roles => _roles ?? Enumerable.Empty<string>();

        /// <summary>
        /// 获取是否所有用户.
        /// </summary>
        public bool AllUsers => _allUsers;
    }
}
