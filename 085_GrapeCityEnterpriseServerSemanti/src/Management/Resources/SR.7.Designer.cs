namespace GrapeCity.Enterprise.Server.Semantic.Management.Resources {
    internal partial class SR {
        
        internal static string UploadReport_UploadError {
            get {
                return ResourceManager.GetString("UploadReport_UploadError", resourceCulture);
            }
        }

        internal static string UploadStyle_AllowOverride {
            get {
                return ResourceManager.GetString("UploadStyle_AllowOverride", resourceCulture);
            }
        }

        internal static string UploadStyle_FileNameError {
            get {
                return ResourceManager.GetString("UploadStyle_FileNameError", resourceCulture);
            }
        }

        internal static string UploadStyle_FileNameValidationMessage {
            get {
                return ResourceManager.GetString("UploadStyle_FileNameValidationMessage", resourceCulture);
            }
        }

        internal static string UploadStyle_Title {
            get {
                return ResourceManager.GetString("UploadStyle_Title", resourceCulture);
            }
        }

        internal static string UploadStyle_Upload {
            get {
                return ResourceManager.GetString("UploadStyle_Upload", resourceCulture);
            }
        }

        internal static string UploadStyle_UploadAction {
            get {
                return ResourceManager.GetString("UploadStyle_UploadAction", resourceCulture);
            }
        }

        internal static string UploadStyle_UploadError {
            get {
                return ResourceManager.GetString("UploadStyle_UploadError", resourceCulture);
            }
        }

        internal static string UploadTheme_AllowOverride {
            get {
                return ResourceManager.GetString("UploadTheme_AllowOverride", resourceCulture);
            }
        }

        internal static string UploadTheme_FileNameError {
            get {
                return ResourceManager.GetString("UploadTheme_FileNameError", resourceCulture);
            }
        }

        internal static string UploadTheme_FileNameValidationMessage {
            get {
                return ResourceManager.GetString("UploadTheme_FileNameValidationMessage", resourceCulture);
            }
        }

        internal static string UploadTheme_Title {
            get {
                return ResourceManager.GetString("UploadTheme_Title", resourceCulture);
            }
        }

        internal static string UploadTheme_Upload {
            get {
                return ResourceManager.GetString("UploadTheme_Upload", resourceCulture);
            }
        }

        internal static string UploadTheme_UploadAction {
            get {
                return ResourceManager.GetString("UploadTheme_UploadAction", resourceCulture);
            }
        }

        internal static string UploadTheme_UploadError {
            get {
                return ResourceManager.GetString("UploadTheme_UploadError", resourceCulture);
            }
        }

        internal static string UploadValidation_InvalidReportFormat {
            get {
                return ResourceManager.GetString("UploadValidation_InvalidReportFormat", resourceCulture);
            }
        }

        internal static string UploadValidation_UnrecognizedReport {
            get {
                return ResourceManager.GetString("UploadValidation_UnrecognizedReport", resourceCulture);
            }
        }

        internal static string UserEditor_ConfirmPassword {
            get {
                return ResourceManager.GetString("UserEditor_ConfirmPassword", resourceCulture);
            }
        }

        internal static string UserEditor_ConfirmPassword_MatchError {
            get {
                return ResourceManager.GetString("UserEditor_ConfirmPassword_MatchError", resourceCulture);
            }
        }

        internal static string UserEditor_ConfirmPassword_Required {
            get {
                return ResourceManager.GetString("UserEditor_ConfirmPassword_Required", resourceCulture);
            }
        }

        internal static string UserEditor_Description {
            get {
                return ResourceManager.GetString("UserEditor_Description", resourceCulture);
            }
        }

        internal static string UserEditor_Email {
            get {
                return ResourceManager.GetString("UserEditor_Email", resourceCulture);
            }
        }

        internal static string UserEditor_Email_Required {
            get {
                return ResourceManager.GetString("UserEditor_Email_Required", resourceCulture);
            }
        }

        internal static string UserEditor_EmailIsAlreadyInUse {
            get {
                return ResourceManager.GetString("UserEditor_EmailIsAlreadyInUse", resourceCulture);
            }
        }

        internal static string UserEditor_EmailIsInvalid {
            get {
                return ResourceManager.GetString("UserEditor_EmailIsInvalid", resourceCulture);
            }
        }

        internal static string UserEditor_Password {
            get {
                return ResourceManager.GetString("UserEditor_Password", resourceCulture);
            }
        }

        internal static string UserEditor_Password_Incorrect {
            get {
                return ResourceManager.GetString("UserEditor_Password_Incorrect", resourceCulture);
            }
        }

        internal static string UserEditor_Password_Required {
            get {
                return ResourceManager.GetString("UserEditor_Password_Required", resourceCulture);
            }
        }

        internal static string UserEditor_PasswordAndConfirmationPasswordMustMatch {
            get {
                return ResourceManager.GetString("UserEditor_PasswordAndConfirmationPasswordMustMatch", resourceCulture);
            }
        }

        internal static string UserEditor_PasswordIsInvalid {
            get {
                return ResourceManager.GetString("UserEditor_PasswordIsInvalid", resourceCulture);
            }
        }

        internal static string UserEditor_UserName {
            get {
                return ResourceManager.GetString("UserEditor_UserName", resourceCulture);
            }
        }

        internal static string UserEditor_UserName_Required {
            get {
                return ResourceManager.GetString("UserEditor_UserName_Required", resourceCulture);
            }
        }

        internal static string UserEditor_UserNameHasDuplicate {
            get {
                return ResourceManager.GetString("UserEditor_UserNameHasDuplicate", resourceCulture);
            }
        }

        internal static string UserEditor_UserNameIsInvalid {
            get {
                return ResourceManager.GetString("UserEditor_UserNameIsInvalid", resourceCulture);
            }
        }

        internal static string UserList_ChangeAction {
            get {
                return ResourceManager.GetString("UserList_ChangeAction", resourceCulture);
            }
        }

        internal static string UserList_ColumnHeader_Description {
            get {
                return ResourceManager.GetString("UserList_ColumnHeader_Description", resourceCulture);
            }
        }

        internal static string UserList_ColumnHeader_Email {
            get {
                return ResourceManager.GetString("UserList_ColumnHeader_Email", resourceCulture);
            }
        }

        internal static string UserList_ColumnHeader_Enabled {
            get {
                return ResourceManager.GetString("UserList_ColumnHeader_Enabled", resourceCulture);
            }
        }

        internal static string UserList_ColumnHeader_Name {
            get {
                return ResourceManager.GetString("UserList_ColumnHeader_Name", resourceCulture);
            }
        }

        internal static string UserList_FileNameValidationMessage {
            get {
                return ResourceManager.GetString("UserList_FileNameValidationMessage", resourceCulture);
            }
        }

        internal static string UserList_NewUser_Action {
            get {
                return ResourceManager.GetString("UserList_NewUser_Action", resourceCulture);
            }
        }

        internal static string UserList_NewUser_Title {
            get {
                return ResourceManager.GetString("UserList_NewUser_Title", resourceCulture);
            }
        }

        internal static string UserNameTooLongValidationError {
            get {
                return ResourceManager.GetString("UserNameTooLongValidationError", resourceCulture);
            }
        }

        internal static string UserNameValidationError {
            get {
                return ResourceManager.GetString("UserNameValidationError", resourceCulture);
            }
        }

        internal static string UserRoles_IsUserInRoleLabel {
            get {
                return ResourceManager.GetString("UserRoles_IsUserInRoleLabel", resourceCulture);
            }
        }

        internal static string UserRoles_RoleLabel {
            get {
                return ResourceManager.GetString("UserRoles_RoleLabel", resourceCulture);
            }
        }

        internal static string UserRolesDialog_Title {
            get {
                return ResourceManager.GetString("UserRolesDialog_Title", resourceCulture);
            }
        }

        internal static string UserView_CancelAction {
            get {
                return ResourceManager.GetString("UserView_CancelAction", resourceCulture);
            }
        }

        internal static string UserView_DeleteAction {
            get {
                return ResourceManager.GetString("UserView_DeleteAction", resourceCulture);
            }
        }

        internal static string UserView_DisableAction {
            get {
                return ResourceManager.GetString("UserView_DisableAction", resourceCulture);
            }
        }

        internal static string UserView_DisabledAccountTip {
            get {
                return ResourceManager.GetString("UserView_DisabledAccountTip", resourceCulture);
            }
        }

        internal static string UserView_EditAction {
            get {
                return ResourceManager.GetString("UserView_EditAction", resourceCulture);
            }
        }

        internal static string UserView_EditRolesAction {
            get {
                return ResourceManager.GetString("UserView_EditRolesAction", resourceCulture);
            }
        }

        internal static string UserView_EnableAction {
            get {
                return ResourceManager.GetString("UserView_EnableAction", resourceCulture);
            }
        }

        internal static string UserView_EnabledAccountTip {
            get {
                return ResourceManager.GetString("UserView_EnabledAccountTip", resourceCulture);
            }
        }

        internal static string UserView_LockedAccountTip {
            get {
                return ResourceManager.GetString("UserView_LockedAccountTip", resourceCulture);
            }
        }

        internal static string UserView_LockedHint {
            get {
                return ResourceManager.GetString("UserView_LockedHint", resourceCulture);
            }
        }

        internal static string UserView_ResetPasswordAction {
            get {
                return ResourceManager.GetString("UserView_ResetPasswordAction", resourceCulture);
            }
        }

        internal static string UserView_UnlockAction {
            get {
                return ResourceManager.GetString("UserView_UnlockAction", resourceCulture);
            }
        }

        internal static string UserView_UpdateAction {
            get {
                return ResourceManager.GetString("UserView_UpdateAction", resourceCulture);
            }
        }

        internal static string VDirPolicyDomainNotValid {
            get {
                return ResourceManager.GetString("VDirPolicyDomainNotValid", resourceCulture);
            }
        }

        internal static string VDirPolicyNotExist {
            get {
                return ResourceManager.GetString("VDirPolicyNotExist", resourceCulture);
            }
        }

        internal static string VDirPolicyNotExistInfo {
            get {
                return ResourceManager.GetString("VDirPolicyNotExistInfo", resourceCulture);
            }
        }

        internal static string VDirPolicyRequestHeadersDomainNotValid {
            get {
                return ResourceManager.GetString("VDirPolicyRequestHeadersDomainNotValid", resourceCulture);
            }
        }

        internal static string VDirPolicyRequestHeadersNotValid {
            get {
                return ResourceManager.GetString("VDirPolicyRequestHeadersNotValid", resourceCulture);
            }
        }

        internal static string VDirPolicyValid {
            get {
                return ResourceManager.GetString("VDirPolicyValid", resourceCulture);
            }
        }

        internal static string WindowsServicesNotAccessible {
            get {
                return ResourceManager.GetString("WindowsServicesNotAccessible", resourceCulture);
            }
        }

        internal static string WindowsServicesNotAccessibleInfo {
            get {
                return ResourceManager.GetString("WindowsServicesNotAccessibleInfo", resourceCulture);
            }
        }
    }
}
