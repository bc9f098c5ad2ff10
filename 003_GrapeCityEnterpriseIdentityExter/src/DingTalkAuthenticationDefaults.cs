/*
 * Holds the fixed values the DingTalk login provider shares: the scheme and display names, local
 * route paths, full DingTalk API URLs, OAuth scope strings, JSON field names read from API
 * responses, configuration setting keys, local error codes and a default batch size. Everything is
 * a compile-time const, so nothing here holds state or needs calling in any order. The provider
 * factory reads the scheme name, description, setting keys and the API base address from this
 * class.
 */
using System.Net.Mail;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public static class DingTalkAuthenticationDefaults
    {
        /// <summary>
        /// Issuer, AuthenticationScheme and DisplayName all hold the same text, "DingTalk", but are
        /// separate constants, so each can change without the others.
        /// </summary>
        public const string Issuer = "DingTalk";

        #region Constants

        /// <summary>
        /// The factory returns this as its ProviderName, so it is the name the provider is
        /// registered under.
        /// </summary>
        public const string AuthenticationScheme = "DingTalk";

        public const string DisplayName = "DingTalk";

        /// <summary>
        /// The factory returns this as its Description.
        /// </summary>
        public const string Description = "External login provider for DingTalk";

        /// <summary>
        /// These four routes are local paths that start with "/", unlike LogoUrl below.
        /// </summary>
        public const string CallbackPath = "/account/signin-dingtalk";

        public const string SSOPath = "/dingtalk/sso";

        public const string SSOCallback = "/dingtalk/sso-callback";

        public const string QRCallback = "/dingtalk/qr-callback";

        #region Assets path
        /// <summary>
        /// Has no leading slash, so it reads as a relative path rather than one rooted at the site.
        /// </summary>
        public const string LogoUrl = "dingtalk/assets/logo";

        public const string LoginScriptSrc = "https://g.alicdn.com/dingding/dinglogin/0.0.5/ddLogin.js";
        #endregion

        #region http url
        /// <summary>
        /// The factory uses this as the default Value of the optional ApiBaseAddress setting.
        /// </summary>
        public const string ApiBaseAddress = "https://oapi.dingtalk.com";

        /// <summary>
        /// Each endpoint below is a full absolute URL whose host matches ApiBaseAddress, rather
        /// than a path joined onto it.
        /// </summary>
        public const string AuthorizationEndpoint = "https://oapi.dingtalk.com/connect/qrconnect";

        public const string AppTokenEndpoint = "https://oapi.dingtalk.com/sns/gettoken";

        public const string CorpTokenEndpoint = "https://oapi.dingtalk.com/gettoken";

        public const string PersistentCodeEndpoint = "https://oapi.dingtalk.com/sns/get_persistent_code";

        public const string SNSTokenEndpoint = "https://oapi.dingtalk.com/sns/get_sns_token";

        public const string UserInformationEndpoint = "https://oapi.dingtalk.com/user/getuserinfo";

        public const string UserIdFromUnionIdEndpoint = "https://oapi.dingtalk.com/user/getUseridByUnionid";

        public const string UserProfileEndpoint = "https://oapi.dingtalk.com/user/get";

        public const string SSOTokenEndpoint = "https://oapi.dingtalk.com/sso/gettoken";

        public const string SSOUserInformationEndpoint = "https://oapi.dingtalk.com/sso/getuserinfo";

        public const string SNSAuthorizeEndpoint = "https://oapi.dingtalk.com/connect/oauth2/sns_authorize";

        public const string UserListEndpoint = "https://oapi.dingtalk.com/user/list";

        public const string DepartmentListEndpoint = "https://oapi.dingtalk.com/department/list";

        public const string AuthedScopesEndpoint = "https://oapi.dingtalk.com/auth/scopes";

        public const string SubDepartmentListEndpoint = "https://oapi.dingtalk.com/department/list_ids";

        public const string DepartmentDetailEndpoint = "https://oapi.dingtalk.com/department/get";

        public const string DepartmentMembersEndpoint = "https://oapi.dingtalk.com/user/getDeptMember";

        public const string RoleListEndpoint = "https://oapi.dingtalk.com/topapi/role/list";

        public const string RoleMembersEndpoint = "https://oapi.dingtalk.com/topapi/role/simplelist";

        public const string SendMessageEndpoint = "https://oapi.dingtalk.com/topapi/message/corpconversation/asyncsend_v2";

        public const string GetUserInfoByCodeEndpoint = "https://oapi.dingtalk.com/sns/getuserinfo_bycode";

        public const string ListDepartmentUsersEndpoint = "https://oapi.dingtalk.com/user/listbypage";

        public const string AppVisibleScopesEndpoint = "https://oapi.dingtalk.com/microapp/visible_scopes";

        #endregion

        #region scope
        /// <summary>
        /// These are the two OAuth scope values, "snsapi_login" and "snsapi_auth".
        /// </summary>
        public const string ScopeLogin = "snsapi_login";
        public const string ScopeAuth = "snsapi_auth";
        #endregion

        #region response field
        /// <summary>
        /// These are JSON property names that appear in DingTalk API responses. Keys are
        /// case-sensitive as written, e.g. "userIds" and "deptManagerUseridList" mix case while
        /// most are lower case.
        /// </summary>
        public const string FieldErrCode = "errcode";
        public const string FieldErrMsg = "errmsg";
        public const string FieldResult = "result";
        public const string FieldAccessToken = "access_token";
        public const string FieldExpiresIn = "expires_in";
        public const string FieldUnionId = "unionid";
        public const string FieldUserId = "userid";
        public const string FieldUserIds = "userIds";
        /// <summary>
        /// FieldUserName and FieldName both map to the same key, "name".
        /// </summary>
        public const string FieldUserName = "name";
        public const string FieldEmail = "email";
        public const string FieldAvatar = "avatar";
        public const string FieldRoles = "roles";
        public const string FieldUserInfo = "user_info";
        public const string FieldUserList = "userlist";
        public const string FieldDepartment = "department";
        public const string FieldAuthOrgScopes = "auth_org_scopes";
        public const string FieldAuthedUser = "authed_user";
        public const string FieldAuthedDept = "authed_dept";
        public const string FieldSubDeptIdList = "sub_dept_id_list";
        public const string FieldId = "id";
        public const string FieldName = "name";
        public const string FieldParentId = "parentid";
        public const string FieldOrder = "order";
        public const string FieldDeptManagerList = "deptManagerUseridList";
        public const string FieldList = "list";
        public const string FieldGroupId = "groupId";
        public const string FieldIsAdmin = "isAdmin";
        public const string FieldHasMore = "hasMore";
        #endregion

        #region external identity provider config items
        /// <summary>
        /// The factory uses each key as the name of a ConfigurationItem, and for CorpId, AppKey,
        /// AppSecret and AgentId it also uses the key as the default Value.
        /// </summary>
        public const string SettingItemCorpId = "CorpId";
        public const string SettingItemAppKey = "AppKey";
        public const string SettingItemAppSecret = "AppSecret";
        public const string SettingItemAgentId = "AgentId";
        public const string SettingItemMaxConcurrentRequests = "MaxConcurrentRequests";
        public const string SettingItemQRCodeAppId = "QRCodeAppId";
        public const string SettingItemQRCodeAppSecret = "QRCodeAppSecret";
        public const string SettingItemEnableQRCodeLogin = "EnableQRCodeLogin";
        public const string SettingItemEnableSendingMessage = "EnableSendingMessage";
        public const string SettingItemEnableAutomaticSync = "EnableAutomaticSynchronization";
        public const string SettingItemAutomaticSyncInterval = "AutomaticSynchronizationInterval";
        public const string SettingItemApiBaseAddress = "ApiBaseAddress";
        #endregion

        #region error code
        /// <summary>
        /// These are local negative error codes, kept separate from the API's own errcode values.
        /// </summary>
        public const int ExceptionErrorCode = -1;

        public const int FunctionDisabledErrorCode = -2;
        #endregion

        #region other
        /// <summary>
        /// The default batch size is 80.
        /// </summary>
        public const int DefaultBatchSize = 80;
        #endregion

        #endregion

    }
}
