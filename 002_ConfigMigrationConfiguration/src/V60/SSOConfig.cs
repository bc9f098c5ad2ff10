/*
 * Holds single sign-on settings for either CAS or OIDC, with most options preset to a default.
 * MigrateFromPrevious returns null for any input, and ExternalAuthentication sets SSO to null
 * during migration. Simplize copies the node and turns values that equal their defaults, along
 * with empty scopes or claim maps, into null, so only changed options are written. NeedSerialize
 * always returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class SSOConfig:IConfigNode
    {
        /// <summary>
        /// Each constant is the initial value of the matching property and the value Simplize
        /// omits.
        /// </summary>
        private const bool DefaultDisabled = false;
        private const bool DefaultEnableSLO = true;
        private const bool DefaultAllowIncognizantUser = true;
        private const int DefaultCasProtocolVersion = 3;
        private const bool DefaultRequireHttpsMetadata = false;
        private const bool DefaultGetClaimsFromUserInfoEndpoint = true;
        /// <summary>
        /// SaveTokens defaults to true here, unlike OAuthConfig where it defaults to false, so the
        /// same value may be omitted in one node and written in the other.
        /// </summary>
        private const bool DefaultSaveTokens = true;
        private const bool DefaultUsePkce = false;
        /// <summary>
        /// Response type and mode are compared case-insensitively in Simplize, so e.g. "Form_Post"
        /// is also omitted.
        /// </summary>
        private const string DefaultResponseType = "code id_token";
        private const string DefaultResponseMode = "form_post";
        
        /// <summary>
        /// 是否禁用SSO认证
        /// </summary>
        public bool? Disabled { get; set; } = DefaultDisabled;
        
        /// <summary>
        /// SSO认证模式，CAS或者OIDC，非空
        /// </summary>
        public string AuthenticationProtocol { get; set; }
        
        /// <summary>
        /// SSO认证方案，非空
        /// </summary>
        public string Scheme { get; set; }

        /// <summary>
        /// 是否启用单点注销功能，只在CAS认证模式下有效
        /// </summary>
        public bool? EnableSLO { get; set; } = DefaultEnableSLO;
        
        /// <summary>
        /// 启动时间单点后，未登录用户主张空间处理方式。True认为未登录用户已登录，否则进入登录页
        /// </summary>
        public bool? AllowIncognizantUser { get; set; } = DefaultAllowIncognizantUser;
        
        /// <summary>
        /// 访问CAS服务器地址，CAS认证模式下有效
        /// </summary>
        public string CasServerUrlBase { get; set; }

        /// <summary>
        /// CAS服务器协议版本， 只能为2或3
        /// </summary>
        public int? CasProtocolVersion { get; set; } = DefaultCasProtocolVersion;
        
        /// <summary>
        /// CAS服务器注销地址，CAS认证模式下有效
        /// </summary>
        public string CasServerLogoutUrl { get; set; }
        
        /// <summary>
        /// Oidc服务器授权地址
        /// </summary>
        public string Authority { get; set; }
        
        /// <summary>
        /// 获取oidc元数据地址， 不为空时Authority失效
        /// </summary>
        public string MetadataAddress { get; set; }

        /// <summary>
        /// OIDC客户端id
        /// </summary>
        public string ClientId { get; set; }
        
        /// <summary>
        /// OIDC客户端密钥
        /// </summary>
        public string ClientSecret { get; set; }
        
        /// <summary>
        /// OIDC scope， 空时不影响功能
        /// </summary>
        public List<string> Scopes { get; set; }
        
        /// <summary>
        /// OIDC 回调url路径
        /// </summary>
        public string CallbackPath { get; set; }
        
        /// <summary>
        /// OIDC响应类型， CAS模式固定为code，OIDC模式默认为“code id_token"
        /// </summary>
        public string ResponseType { get; set; } = DefaultResponseType;
        
        /// <summary>
        /// OIDC响应模式， CAS模式固定为query, OIDC默认为“form_post”
        /// </summary>
        public string ResponseMode { get; set; } = DefaultResponseMode; 
        
        /// <summary>
        /// OIDC元数据地址强制Https，生产环境不应设置为false
        /// </summary>
        public bool? RequireHttpsMetadata { get; set; } = DefaultRequireHttpsMetadata;
        
        /// <summary>
        /// 从UserInfo端获取claim
        /// </summary>
        public bool? GetClaimsFromUserInfoEndpoint { get; set; } = DefaultGetClaimsFromUserInfoEndpoint;

        /// <summary>
        /// 保存OIDC返回的身份验证令牌
        /// </summary>
        public bool? SaveTokens { get; set; } = DefaultSaveTokens;
        
        /// <summary>
        /// OIDC是否采用pkce
        /// </summary>
        public bool? UsePkce { get; set; } = DefaultUsePkce;
        
        /// <summary>
        /// OIDC授权端点
        /// </summary>
        public string AuthorizationEndpoint { get; set; }
        
        /// <summary>
        /// OIDC令牌端点
        /// </summary>
        public string TokenEndpoint { get; set; }
        
        /// <summary>
        /// OIDC用户信息端点
        /// </summary>
        public string UserInformationEndpoint { get; set; }
        
        /// <summary>
        /// OIDC Claim映射字典
        /// </summary>
        public Dictionary<string, string> ClaimMappings { get; set; }
        
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Returns null whatever prevNode is, so no SSO node is ever produced by migration.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Always true, so ExternalAuthentication keeps any non-null SSO when simplifying, and
            // its own NeedSerialize is true whenever SSO exists.
            return true;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // Disabled is kept only when true; EnableSLO and AllowIncognizantUser are kept only
            // when not true, so null also stays null. CasProtocolVersion 3, RequireHttpsMetadata
            // false, GetClaimsFromUserInfoEndpoint true, SaveTokens true and UsePkce false become
            // null. ResponseType and ResponseMode become null when blank or equal to their
            // defaults ignoring case; e.g. ResponseMode "query" is kept. Scopes and ClaimMappings
            // are copied into new collections, or set to null when missing or empty. Endpoints,
            // URLs, credentials, protocol and scheme are copied unchanged.
            var node = new SSOConfig()
            {
                AuthenticationProtocol = AuthenticationProtocol,
                Scheme = Scheme,
                Disabled = Disabled == true ? Disabled : null,
                EnableSLO = EnableSLO == true ? null : EnableSLO,
                AllowIncognizantUser = AllowIncognizantUser == true ? null : AllowIncognizantUser,
                CasServerUrlBase = CasServerUrlBase,
                CasProtocolVersion = CasProtocolVersion == DefaultCasProtocolVersion ? null : CasProtocolVersion,
                CasServerLogoutUrl = CasServerLogoutUrl,
                Authority = Authority,
                MetadataAddress = MetadataAddress,
                ClientId = ClientId,
                ClientSecret = ClientSecret,
                Scopes = (Scopes == null || !Scopes.Any()) ? null : new List<string>(Scopes),
                CallbackPath = CallbackPath,
                ResponseType = (string.IsNullOrWhiteSpace(ResponseType) || ResponseType.Equals(DefaultResponseType, StringComparison.OrdinalIgnoreCase)) ? null : ResponseType,
                ResponseMode = (string.IsNullOrWhiteSpace(ResponseMode) || ResponseMode.Equals(DefaultResponseMode, StringComparison.OrdinalIgnoreCase)) ? null : ResponseMode,
                RequireHttpsMetadata = RequireHttpsMetadata == DefaultRequireHttpsMetadata ? null : RequireHttpsMetadata,
                GetClaimsFromUserInfoEndpoint = GetClaimsFromUserInfoEndpoint == DefaultGetClaimsFromUserInfoEndpoint ? null : GetClaimsFromUserInfoEndpoint,
                SaveTokens = SaveTokens == DefaultSaveTokens ? null : SaveTokens,
                UsePkce = UsePkce == DefaultUsePkce ? null : UsePkce,
                AuthorizationEndpoint = AuthorizationEndpoint,
                TokenEndpoint = TokenEndpoint,
                UserInformationEndpoint = UserInformationEndpoint,
                ClaimMappings = (ClaimMappings != null && ClaimMappings.Any()) ? new Dictionary<string, string>(ClaimMappings) : null
            };
            // The result is a new node; the original keeps its values, and its Scopes and
            // ClaimMappings collections are not shared with the result.
            return node;
        }
    }
}
