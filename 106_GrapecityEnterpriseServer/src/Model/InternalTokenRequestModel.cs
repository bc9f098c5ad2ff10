using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Model
{
    /// <summary>
    /// Token 请求模型
    /// </summary>
    public class InternalTokenRequestModel
    {
        private readonly string _provider;
        private readonly string _userId;
        private readonly string _tenantId;
        private readonly int _lifetime;
        private readonly string _securityKey;
        private readonly List<string> _tokenTypes;

        /// <summary>
        /// Plugin Provider
        /// </summary>
        public string Provider => _provider;

        /// <summary>
        /// 使用用户ID
        /// </summary>
        public string UserId => _userId;

        /// <summary>
        /// 租户ID
        /// </summary>
        public string TenantId => _tenantId;

        /// <summary>
        /// 可用时间
        /// </summary>
        public int Lifetime => _lifetime;

        /// <summary>
        /// 密钥
        /// </summary>
        public string SecurityKey => _securityKey;

        /// <summary>
        /// token 类型
        /// </summary>
        public ICollection<string> TokenTypes => _tokenTypes;

        private InternalTokenRequestModel()
        {
            // Every public constructor chains here, so each request gets its own random key. Two
            // requests with the same arguments still carry different keys.
            _securityKey = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 构造 Token 请求模型
        /// </summary>
        /// <param name="provider">提供程序名</param>
        /// <param name="userId">用户 ID</param>
        /// <param name="tenantId">租户ID</param>
        /// <param name="lifetime">有效期（分钟）</param>
        /// <param name="tokenTypes">请求的 Token 类型</param>
        public InternalTokenRequestModel(string provider, string userId, string tenantId, int lifetime,
            IEnumerable<string> tokenTypes) : this()
        {
            _provider = provider;
            _userId = userId;
            _tenantId = tenantId;
            // Lifetime is in minutes and is stored unchecked, so zero or negative values pass
            // through as given.
            _lifetime = lifetime;
            // A null token type list becomes empty, and the input is copied. Later changes to the
            // caller's sequence do not reach this model. TokenTypes still hands out this list
            // itself, so callers can add or remove entries.
            _tokenTypes = tokenTypes == null ? new List<string>() : tokenTypes.ToList();
        }
    }
}
