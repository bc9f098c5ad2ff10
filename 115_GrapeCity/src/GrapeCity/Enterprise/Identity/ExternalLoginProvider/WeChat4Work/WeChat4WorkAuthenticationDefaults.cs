/*
 * Holds the fixed values the WeChat4Work login provider shares: its scheme and display names,
 * local route paths, the remote API host and endpoint URLs, login scopes, field names, setting
 * keys and two error codes. The provider factory in this document uses the SettingItem keys to
 * name its supported settings, uses ApiBaseAddress as the default for the matching setting, and
 * returns Issuer as its provider name. Because these are constants, their values are compiled into
 * each caller, so a changed value only takes effect once the callers are rebuilt.
 */
namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public static class WeChat4WorkAuthenticationDefaults
    {
        /// <summary>
        /// Issuer, AuthenticationScheme and DisplayName hold the same text but are separate
        /// constants, so changing one leaves the other two as they are.
        /// </summary>
        public const string Issuer = "WeChat4Work";
        public const string AuthenticationScheme = "WeChat4Work";
        public const string DisplayName = "WeChat4Work";
        public const string Description = "External login provider for Enterprise WeChat";
        /// <summary>
        /// CallbackPath sits under /account, while the three paths that follow share the
        /// /wechat4work prefix, so moving one group does not move the other.
        /// </summary>
        public const string CallbackPath = "/account/signin-wechat";
        public const string SSOPath = "/wechat4work/sso";
        public const string SSOCallbackPath = "/wechat4work/sso-callback";
        public const string QRCallbackPath = "/wechat4work/qr-callback";
        /// <summary>
        /// Unlike the route paths above, this value has no leading slash.
        /// </summary>
        public const string LogoUrl = "wechat4work/assets/logo";

        /// <summary>
        /// This value is also the factory's default for the ApiBaseAddress setting. The endpoint
        /// constants below spell out their full host rather than being built from this value.
        /// </summary>
        public const string ApiBaseAddress = "https://qyapi.weixin.qq.com";
        public const string LoginScriptSrc = "https://rescdn.qqmail.com/node/ww/wwopenmng/js/sso/wwLogin-1.0.0.js";
        public const string AuthorizationEndpoint = "https://open.work.weixin.qq.com/wwopen/sso/qrConnect";
        public const string TokenEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/gettoken";
        public const string UserInformationEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/user/getuserinfo";
        public const string UserProfileEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/user/get";
        public const string SSOAuthorizationEndpoint = "https://open.weixin.qq.com/connect/oauth2/authorize";
        public const string UserListEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/user/list";
        /// <summary>
        /// DepartmentInfoEndpoint further down holds the same URL as this one.
        /// </summary>
        public const string DepartmentListEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/department/list";
        public const string TagsListEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/tag/list";
        public const string TagUsersEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/tag/get";
        public const string SendMessageEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/message/send";
        public const string AgentEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/agent/get";
        public const string DepartmentInfoEndpoint = "https://qyapi.weixin.qq.com/cgi-bin/department/list";

        /// <summary>
        /// These are the scope values for the three login flows.
        /// </summary>
        public const string ScopeLogin = "snsapi_login";
        public const string ScopeUserInfo = "snsapi_userinfo";
        public const string ScopePrivateInfo = "snsapi_privateinfo";

        public const string FieldId = "id";
        public const string FieldName = "name";
        public const string FieldParentId = "parentid";
        public const string FieldOrder = "order";
        public const string FieldErrCode = "errcode";
        public const string FieldErrMsg = "errmsg";
        public const string FieldAccessToken = "access_token";
        public const string FieldExpiresIn = "expires_in";
        public const string FieldUserId = "userid";
        /// <summary>
        /// FieldUserId and FieldUserId2 differ only in letter case. FieldName and FieldUserName
        /// hold the same string.
        /// </summary>
        public const string FieldUserId2 = "UserId";
        public const string FieldUserName = "name";
        public const string FieldEmail = "email";
        public const string FieldMobile = "mobile";
        public const string FieldAvatar = "avatar";
        public const string FieldStatus = "status";
        public const string FieldUserList = "userlist";
        public const string FieldDepartment = "department";
        public const string FieldIsLeaderInDept = "is_leader_in_dept";
        public const string FieldTagList = "taglist";
        public const string FieldTagId = "tagid";
        public const string FieldTagName = "tagname";
        public const string FieldAllowUserInfos = "allow_userinfos";
        public const string FieldAllowPartys = "allow_partys";
        public const string FieldAllowTags = "allow_tags";

        /// <summary>
        /// Each key names one entry in the factory's supported settings list.
        /// </summary>
        public const string SettingItemCorpId = "CorpId";
        public const string SettingItemSecret = "Secret";
        public const string SettingItemAgentId = "AgentId";
        public const string SettingItemMaxConcurrentRequests = "MaxConcurrentRequests";
        public const string SettingItemEnableQRCodeLogin = "EnableQRCodeLogin";
        public const string SettingItemEnableSendingMessage = "EnableSendingMessage";
        public const string SettingItemEnableAutoSync = "EnableAutomaticSynchronization";
        public const string SettingItemAutoSyncInterval = "AutomaticSynchronizationInterval";
        public const string SettingItemApiBaseAddress = "ApiBaseAddress";

        /// <summary>
        /// Both codes are negative and differ from each other: -1 and -2.
        /// </summary>
        public const int ExceptionErrorCode = -1;
        public const int FunctionDisabledErrorCode = -2;
    }
}
