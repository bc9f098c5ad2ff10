namespace GrapeCity.Enterprise.Identity.Error
{
    #region ErrorCode

    /// <summary>
    /// Codes are strings, sent to clients as text; their values must stay fixed once published.
    /// </summary>
    public static class ErrorCode
    {



        #region 【000-099】 公共错误
        /// <summary>
        /// Common codes use the 000-099 range.
        /// </summary>
        public const string CM_ResourceNotFound = "001";

        public const string CM_InvalidParameter = "002";

        public const string CM_NoPermission = "003";
        #endregion


        #region 【100-999】 系统依赖模块间通信报错


        /// <summary>
        /// Codes from communication between dependent modules use the 100-999 range.
        /// </summary>
        public const string NativeException = "100";
        #endregion


        #region 用户共通域
        /// <summary>
        /// Page size and page index should be me equal then 1
        /// </summary>
        public const string UC_InvalidPageSizeOrPageNumber = "1001";

        /// <summary>
        /// user's name is empty
        /// </summary>
        public const string UC_UsernameCannotBeEmpty = "1002";

        /// <summary>
        /// user's email is empty
        /// </summary>
        public const string UC_UserEmailCannotBeEmpty = "1003";

        /// <summary>
        /// password requirement is not passed
        /// </summary>
        public const string UC_PasswordRequirement = "1004";

        /// <summary>
        /// the name of user has already existed
        /// </summary>
        public const string UC_UsernameAlreadyExists = "1005";

        /// <summary>
        /// the email of user has already existed
        /// </summary>
        public const string UC_UserEmailAlreadyExists = "1006";

        /// <summary>
        /// role in viewmodel doesn't exist
        /// </summary>
        public const string UC_RoleDonotExist = "1007";

        /// <summary>
        /// invalid parameter
        /// </summary>
        public const string UC_InvalidParameter = "1008";
        /// <summary>
        /// cannot find specific user
        /// </summary>
        public const string UC_UserNotFound = "1009";
        /// <summary>
        /// user has already exist
        /// </summary>
        public const string UC_UserAlreadyExist = "1010";

        /// <summary>
        /// extend prop not found
        /// </summary>
        public const string UC_ExtendPropNotFound = "1011";

        /// <summary>
        /// Shares the 1xxx user range; each constant must keep a unique value.
        /// </summary>
        public const string UC_ValueIsInvalidExtendPropNotFound = "1012";

        public const string UC_SaveDataToDbFailed = "1013";

        /// <summary>
        /// cannot modify username of account
        /// </summary>
        public const string UC_UsernameCannotBeModified = "1014";


        /// <summary>
        /// 1015-1017 are for user template import files.
        /// </summary>
        public const string UC_NoFileFound = "1015";
        public const string UC_NoVisableSpreadSheetFound = "1016";
        public const string UC_InvalidUserTemplateFormat = "1017";



        /// <summary>
        /// Not the same code as UC_UserNotFound (1009); keep the two apart.
        /// </summary>
        public const string UC_NoUserFound = "1018";
        public const string UC_LockedUserNotFound = "1019";

        public const string UC_InvalidPassword = "1020";

        /// <summary>
        /// Kept apart from UC_InvalidResetPasswordCode (1031).
        /// </summary>
        public const string UC_InvalidSecurityToken = "1021";

        public const string UC_ForbiddenIp = "1022";
        public const string UC_LanguageNotSupport = "1023";

        public const string UC_UserMobileAlreadyExists = "1024";
        public const string UC_InvalidEmailAddress = "1025";

        /// <summary>
        /// Kept apart from UC_NonLocalUser (1037).
        /// </summary>
        public const string UC_CannotModifyUserPassword = "1026";

        public const string UC_InvalidUserIdsDetected = "1027";
        public const string UC_AdminUserCannotBeDeleted = "1028";

        /// <summary>
        /// 1029-1033 cover the password reset flow.
        /// </summary>
        public const string UC_ResetPasswordRequestTooFrequently = "1029";
        public const string UC_PasswordAndConfirmPasswordNotMatch = "1030";

        public const string UC_InvalidResetPasswordCode = "1031";
        public const string UC_IneffectiveResetPasswordLink = "1032";
        public const string UC_ExpiredResetPasswordLink = "1033";

        public const string UC_AvatarContentCannotBeEmpty = "1034";

        /// <summary>
        /// 1035-1036 are for password change by the user.
        /// </summary>
        public const string UC_IncorrectOldPassword = "1035";
        public const string UC_InconsistentNewPassword = "1036";
        public const string UC_NonLocalUser = "1037";

        /// <summary>
        /// One shared code for a wrong user name or password.
        /// </summary>
        public const string UC_InvalidUserNameOrPassword = "1038";

        /// <summary>
        /// Admin organization id paths use the same form as GetIdPathByIdAsync returns.
        /// </summary>
        public const string UC_IncorrectAdminOrganizationIdPath = "1039";

        public const string UC_NoEnoughPermisionToDelUser = "1040";

        //用户导入相关
        //1100 - 1119
        public const string UC_ImportUser_UserIdAlreadyExists = "1100";
        /// <summary>
        /// Import codes use 1100-1119; new ones must stay inside that range.
        /// </summary>
        public const string UC_ImportUser_EmptyUserName = "1101";
        public const string UC_ImportUser_UserNameAlreadyExists = "1102";
        public const string UC_ImportUser_EmptyUserEmail = "1103";
        public const string UC_ImportUser_UserEmailAlreadyExists = "1104";
        public const string UC_ImportUser_UserMobileAlreadyExists = "1105";
        public const string UC_ImportUser_EmptyPassword = "1106";
        public const string UC_ImportUser_InvalidPassword = "1107";
        public const string UC_ImportUser_InvalidCreationTime = "1108";
        public const string UC_ImportUser_InvalidEnabledValue = "1109";

        public const string UC_ImportUser_RoleNotExist = "1110";
        public const string UC_ImportUser_InvalidEmailAddress = "1111";

        public const string UC_ImportUser_EmptyExternalUserId = "1112";
        #endregion



        #region Role

        /// <summary>
        /// 角色重名
        /// </summary>
        public const string RC_RoleAlreadyExists = "2001";

        /// <summary>
        /// 角色名不能和权限名重复
        /// </summary>
        public const string RC_RoleNameConflictWithPermissionName = "2002";
        /// <summary>
        /// 内置角色不能被删除
        /// </summary>
        public const string RC_BuiltInRoleCannotBeDeleted = "2003";
        /// <summary>
        /// 角色 Everyone 成员只能是角色 Default 中的所有用户，因此不能对其成员进行增删改操作
        /// </summary>
        public const string RC_CannotUpdateMembersOfRoleEveryone = "2004";
        /// <summary>
        /// 从角色 Administrator 中删除该角色内置用户 admin
        /// </summary>
        public const string RC_CannotRemoveUserAdminFromRoleAdministrator = "2005";
        /// <summary>
        /// 不能更新角色 Administrator 的权限
        /// </summary>
        public const string RC_CannotUpdatePermissionsOfRoleAdministrator = "2006";
        /// <summary>
        /// 检测到设置了无效的权限
        /// </summary>
        public const string RC_InvalidPermissionsDetected = "2007";
        /// <summary>
        /// 2xxx holds role errors.
        /// </summary>
        public const string RC_ImportErrorNonBuiltInRolesExist = "2008";
        /// <summary>
        /// 无效的角色名称
        /// </summary>
        public const string RC_InvalidRoleName = "2009";

        /// <summary>
        /// 内置角色名称
        /// </summary>
        public const string RC_BuiltInRoleName = "2010";
        #endregion

        #region CustomizeMapping
        /// <summary>
        /// 已经存在的映射关系
        /// </summary>
        public const string CMC_ClaimMappingAlreadyExists = "3001";
        /// <summary>
        /// 映射关系列表不存在
        /// </summary>
        public const string CMC_ClaimMappingWithIdNotExist = "3002";
        /// <summary>
        /// 自定义属性不存在
        /// </summary>
        public const string CMC_CustomizePropertyNotExist = "3003";

        /// <summary>
        /// Built-in claim mappings can be neither changed nor deleted; each case has its own code.
        /// </summary>
        public const string CMC_BuiltInClaimMappingModifyError = "3004";
        public const string CMC_BuiltInClaimMappingDeleteError = "3005";

        /// <summary>
        /// 无效的Claim名称
        /// </summary>
        public const string CMC_InvalidClaimMappingName = "3006";
        #endregion

        #region CustomizeProperty
        /// <summary>
        /// 自定义属性id已经存在
        /// </summary>
        public const string CPC_CustomizePropertyAlreadyExists = "4001";

        /// <summary>
        /// 自定义属性不存在
        /// </summary>
        public const string CPC_CustomizePropertyNotExist = "4002";
        /// <summary>
        /// 自定义属性映射关系不存在
        /// </summary>
        public const string CPC_CustomizePropertyWithIdNotExist = "4003";

        /// <summary>
        /// 无效的自定义属性名称
        /// </summary>
        public const string CPC_InvalidCustomizePropertyName = "4004";

        #endregion

        #region Tenant

        //租户相关错误配置
        //5001 租户名不能为空
        public const string TC_EmptyTenantName = "5001";
        //5002 租户名已存在
        public const string TC_TenantAlreadyExists = "5002";
        //5003 租户属性名不能为空
        public const string TC_EmptyTenantPropName = "5003";
        //5004 租户属性名已存在
        public const string TC_TenantPropAlreadyExists = "5004";
        //5005 租户属性名是保留字
        public const string TC_ReservedTenantPropName = "5005";
        //5006 租户不存在
        public const string TC_TenantDoesNotExist = "5006";

        /// <summary>
        /// 5007 无效的租户名
        public const string TC_InvalidTenantName = "5007";

        /// <summary>
        /// 5008 用户不属于租户
        public const string TC_UserDoesNotBelongToTenant = "5008";

        /// <summary>
        /// 5009 没有指定必填属性或者尝试覆盖已有属性(没有编辑权限)
        /// </summary>
        public const string TC_InvalidTenantPropValueModels = "5009";
        /// <summary>
        /// 禁止从租户中移除自身
        /// </summary>
        public const string TC_ForbiddenRemoveSelfFromTenant = "5010";
        /// <summary>
        /// 禁止从内置角色“租户根目录管理员”移除自身
        /// </summary>
        public const string TC_ForbiddenRemoveSelfFromTenantRole = "5011";

        #endregion

        #region Email
        /// <summary>
        /// 6001-6004 are e-mail errors.
        /// </summary>
        public const string ELP_ProviderDoesNotExist = "6001";
        public const string ELP_SendingMessageIsDisabled = "6002";
        public const string ELP_SendMessageFailed = "6003";
        public const string ELP_NoValidRecipients = "6004";
        #endregion

        #region ScimProvider
        /// <summary>
        /// 该用户名已被占用，建议加上特殊字符以区分（一般用邮箱）
        /// </summary>
        public const string ELP_UserNameDuplicated = "6005";
        /// <summary>
        /// 该角色名已被占用，建议加上特殊字符以区分（一般用邮箱）
        /// </summary>
        public const string ELP_RoleNameDuplicated = "6006";
        /// <summary>
        /// 该组织名已被占用，建议加上特殊字符以区分（一般用邮箱）
        /// </summary>
        public const string ELP_OrgNameDuplicated = "6007";
        /// <summary>
        /// 同步失败
        /// </summary>
        public const string ELP_DataSyncFailed = "6008";
        #endregion

        #region SpreadProvider
        /// <summary>
        /// 锁定
        /// </summary>
        public const string SPC_ProviderIsNotEnabled = "7001";
        /// <summary>
        /// 加载函数失败
        /// </summary>
        public const string SPC_LoadProviderFailed = "7002";
        /// <summary>
        /// 用户名或密码错误
        /// </summary>
        public const string SPC_InvalidUsernameOrPassword = "7003";
        /// <summary>
        /// 用户名和密码不能为空
        /// </summary>
        public const string SPC_UsernameAndPasswordAreRequired = "7004";
        /// <summary>
        /// 无效的请求参数
        /// </summary>
        public const string SPC_InvalidParameter = "7005";
        /// <summary>
        /// 连接测试失败
        /// </summary>
        public const string SPC_LoginTestFailed = "7006";
        #endregion
    }
    #endregion
}
