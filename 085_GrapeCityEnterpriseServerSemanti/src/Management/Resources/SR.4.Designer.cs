namespace GrapeCity.Enterprise.Server.Semantic.Management.Resources {
    internal partial class SR {
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string MySqlPanel_ConnectToDatabase {
            get {
                return ResourceManager.GetString("MySqlPanel_ConnectToDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string MySqlPanel_LogOnToServer {
            get {
                return ResourceManager.GetString("MySqlPanel_LogOnToServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string MySqlPanel_PasswordPrompt {
            get {
                return ResourceManager.GetString("MySqlPanel_PasswordPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string MySqlPanel_ProviderFriendlyName {
            get {
                return ResourceManager.GetString("MySqlPanel_ProviderFriendlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string MySqlPanel_ServerName {
            get {
                return ResourceManager.GetString("MySqlPanel_ServerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string MySqlPanel_UserNamePrompt {
            get {
                return ResourceManager.GetString("MySqlPanel_UserNamePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModel_FileNameError {
            get {
                return ResourceManager.GetString("NewModel_FileNameError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModel_Generate {
            get {
                return ResourceManager.GetString("NewModel_Generate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModel_ModelCouldNotBeLoaded {
            get {
                return ResourceManager.GetString("NewModel_ModelCouldNotBeLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModel_ReplaceComment {
            get {
                return ResourceManager.GetString("NewModel_ReplaceComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModel_Title {
            get {
                return ResourceManager.GetString("NewModel_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModel_Upload {
            get {
                return ResourceManager.GetString("NewModel_Upload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModel_UploadComment {
            get {
                return ResourceManager.GetString("NewModel_UploadComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModel_UploadError {
            get {
                return ResourceManager.GetString("NewModel_UploadError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_Advanced {
            get {
                return ResourceManager.GetString("NewModelWizard_Advanced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_GenerateModel {
            get {
                return ResourceManager.GetString("NewModelWizard_GenerateModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_GenerationCommentTemplate {
            get {
                return ResourceManager.GetString("NewModelWizard_GenerationCommentTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_Next {
            get {
                return ResourceManager.GetString("NewModelWizard_Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_Previous {
            get {
                return ResourceManager.GetString("NewModelWizard_Previous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_SelectTableAndViews {
            get {
                return ResourceManager.GetString("NewModelWizard_SelectTableAndViews", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_SpecifyDataSource {
            get {
                return ResourceManager.GetString("NewModelWizard_SpecifyDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_Test {
            get {
                return ResourceManager.GetString("NewModelWizard_Test", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewModelWizard_WelcomeMessage {
            get {
                return ResourceManager.GetString("NewModelWizard_WelcomeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewSharedPolicyTemplate_Create {
            get {
                return ResourceManager.GetString("NewSharedPolicyTemplate_Create", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NewSharedPolicyTemplate_Title {
            get {
                return ResourceManager.GetString("NewSharedPolicyTemplate_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NoRunners {
            get {
                return ResourceManager.GetString("NoRunners", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string NoRunnersInfo {
            get {
                return ResourceManager.GetString("NoRunnersInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string OleSqlPanel_ProviderFriendlyName {
            get {
                return ResourceManager.GetString("OleSqlPanel_ProviderFriendlyName", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string OraclePanel_LogOnToServer {
            get {
                return ResourceManager.GetString("OraclePanel_LogOnToServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string OraclePanel_PasswordPrompt {
            get {
                return ResourceManager.GetString("OraclePanel_PasswordPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string OraclePanel_ProviderFriendlyName {
            get {
                return ResourceManager.GetString("OraclePanel_ProviderFriendlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string OraclePanel_ServiceName {
            get {
                return ResourceManager.GetString("OraclePanel_ServiceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string OraclePanel_UserNamePrompt {
            get {
                return ResourceManager.GetString("OraclePanel_UserNamePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string OSInfo {
            get {
                return ResourceManager.GetString("OSInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PasswordRecovery_ConfigurationError {
            get {
                return ResourceManager.GetString("PasswordRecovery_ConfigurationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string Permission_None {
            get {
                return ResourceManager.GetString("Permission_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string Permission_Read {
            get {
                return ResourceManager.GetString("Permission_Read", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string Permissions_PermissionsColumn {
            get {
                return ResourceManager.GetString("Permissions_PermissionsColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string Permissions_RoleColumn {
            get {
                return ResourceManager.GetString("Permissions_RoleColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PolicyDomainNotValidInfo {
            get {
                return ResourceManager.GetString("PolicyDomainNotValidInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PolicyNotPermitted {
            get {
                return ResourceManager.GetString("PolicyNotPermitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PolicyNotPermittedInfo {
            get {
                return ResourceManager.GetString("PolicyNotPermittedInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PolicyRequestHeadersDomainNotValidInfo {
            get {
                return ResourceManager.GetString("PolicyRequestHeadersDomainNotValidInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PolicyRequestHeadersNotValidInfo {
            get {
                return ResourceManager.GetString("PolicyRequestHeadersNotValidInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_ConnectToDatabase {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_ConnectToDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_LogOnToServerSection {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_LogOnToServerSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_PasswordPrompt {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_PasswordPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_ProviderFriendlyName {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_ProviderFriendlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_ServerHost {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_ServerHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_ServerPort {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_ServerPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_ServerPortIsNotValid {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_ServerPortIsNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_ServerSection {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_ServerSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PostgreSqlPanel_UserNamePrompt {
            get {
                return ResourceManager.GetString("PostgreSqlPanel_UserNamePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ProcedureDataSource_NotSupportedProcedureParameterTemplate {
            get {
                return ResourceManager.GetString("ProcedureDataSource_NotSupportedProcedureParameterTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ProcedureDataSource_ProcedureParametersTemplate {
            get {
                return ResourceManager.GetString("ProcedureDataSource_ProcedureParametersTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ProcessorInfo {
            get {
                return ResourceManager.GetString("ProcessorInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ProcessorInfoException {
            get {
                return ResourceManager.GetString("ProcessorInfoException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PropertyEditorAttributeNameAlreadyExists {
            get {
                return ResourceManager.GetString("PropertyEditorAttributeNameAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PropertyEditorEditAction {
            get {
                return ResourceManager.GetString("PropertyEditorEditAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PropertyEditorEntityNameAlreadyExists {
            get {
                return ResourceManager.GetString("PropertyEditorEntityNameAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PropertyEditorErrorSpecialCharacters {
            get {
                return ResourceManager.GetString("PropertyEditorErrorSpecialCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PropertyEditorNavigateAction {
            get {
                return ResourceManager.GetString("PropertyEditorNavigateAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PropertyEditorPropertyTitle {
            get {
                return ResourceManager.GetString("PropertyEditorPropertyTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PropertyEditorRelationNameAlreadyExists {
            get {
                return ResourceManager.GetString("PropertyEditorRelationNameAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string PropertyEditorValueTitle {
            get {
                return ResourceManager.GetString("PropertyEditorValueTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RecoveryPassword_ConfirmPassword {
            get {
                return ResourceManager.GetString("RecoveryPassword_ConfirmPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RecoveryPassword_Email {
            get {
                return ResourceManager.GetString("RecoveryPassword_Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RecoveryPassword_Hint {
            get {
                return ResourceManager.GetString("RecoveryPassword_Hint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RecoveryPassword_NewPassword {
            get {
                return ResourceManager.GetString("RecoveryPassword_NewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RecoveryPassword_Title {
            get {
                return ResourceManager.GetString("RecoveryPassword_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReloginDialog_Error {
            get {
                return ResourceManager.GetString("ReloginDialog_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportBindingValidationError {
            get {
                return ResourceManager.GetString("ReportBindingValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Categories {
            get {
                return ResourceManager.GetString("ReportList_Categories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Delete {
            get {
                return ResourceManager.GetString("ReportList_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Header_Created {
            get {
                return ResourceManager.GetString("ReportList_Header_Created", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Header_CreatedBy {
            get {
                return ResourceManager.GetString("ReportList_Header_CreatedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Header_ModelName {
            get {
                return ResourceManager.GetString("ReportList_Header_ModelName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Header_Modified {
            get {
                return ResourceManager.GetString("ReportList_Header_Modified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Header_ModifiedBy {
            get {
                return ResourceManager.GetString("ReportList_Header_ModifiedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Header_Name {
            get {
                return ResourceManager.GetString("ReportList_Header_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_ModelVersion_Match {
            get {
                return ResourceManager.GetString("ReportList_ModelVersion_Match", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Name_NotUnique {
            get {
                return ResourceManager.GetString("ReportList_Name_NotUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Name_Required {
            get {
                return ResourceManager.GetString("ReportList_Name_Required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportList_Permissions {
            get {
                return ResourceManager.GetString("ReportList_Permissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportPermission_Full {
            get {
                return ResourceManager.GetString("ReportPermission_Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportPermission_NoChange {
            get {
                return ResourceManager.GetString("ReportPermission_NoChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportPermission_ReadModify {
            get {
                return ResourceManager.GetString("ReportPermission_ReadModify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportsOfModelDialog_LastModifiedDateColumn {
            get {
                return ResourceManager.GetString("ReportsOfModelDialog_LastModifiedDateColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportsOfModelDialog_ModelVersionColumn {
            get {
                return ResourceManager.GetString("ReportsOfModelDialog_ModelVersionColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportsOfModelDialog_NameColumn {
            get {
                return ResourceManager.GetString("ReportsOfModelDialog_NameColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportsOfModelDialog_Title {
            get {
                return ResourceManager.GetString("ReportsOfModelDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_Cancel {
            get {
                return ResourceManager.GetString("ReportView_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_Delete {
            get {
                return ResourceManager.GetString("ReportView_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_Design {
            get {
                return ResourceManager.GetString("ReportView_Design", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_Download {
            get {
                return ResourceManager.GetString("ReportView_Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_Permissions {
            get {
                return ResourceManager.GetString("ReportView_Permissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_Preview {
            get {
                return ResourceManager.GetString("ReportView_Preview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_Rename {
            get {
                return ResourceManager.GetString("ReportView_Rename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_RenameCommentTemplate {
            get {
                return ResourceManager.GetString("ReportView_RenameCommentTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_SubreportHint {
            get {
                return ResourceManager.GetString("ReportView_SubreportHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ReportView_Update {
            get {
                return ResourceManager.GetString("ReportView_Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RequiredFieldValidationError {
            get {
                return ResourceManager.GetString("RequiredFieldValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RequiredFieldValidationErrorTooltip {
            get {
                return ResourceManager.GetString("RequiredFieldValidationErrorTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPassword_ConfirmNewPassword {
            get {
                return ResourceManager.GetString("ResetPassword_ConfirmNewPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPassword_NewPassword {
            get {
                return ResourceManager.GetString("ResetPassword_NewPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPassword_PasswordChangeUnsuccess {
            get {
                return ResourceManager.GetString("ResetPassword_PasswordChangeUnsuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPassword_PasswordChangeUnsuccessUserDisabled {
            get {
                return ResourceManager.GetString("ResetPassword_PasswordChangeUnsuccessUserDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPassword_Title {
            get {
                return ResourceManager.GetString("ResetPassword_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPassword_UserName {
            get {
                return ResourceManager.GetString("ResetPassword_UserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPassword_UserNotFound {
            get {
                return ResourceManager.GetString("ResetPassword_UserNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_ConfirmationPasswordRequired {
            get {
                return ResourceManager.GetString("ResetPasswordControl_ConfirmationPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_ConfirmationPasswordRequired_Hint {
            get {
                return ResourceManager.GetString("ResetPasswordControl_ConfirmationPasswordRequired_Hint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_ConfirmPasswordIsEmpty {
            get {
                return ResourceManager.GetString("ResetPasswordControl_ConfirmPasswordIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_EmailInvalid {
            get {
                return ResourceManager.GetString("ResetPasswordControl_EmailInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_EmailInvalid_Hint {
            get {
                return ResourceManager.GetString("ResetPasswordControl_EmailInvalid_Hint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_EmailIsEmpty {
            get {
                return ResourceManager.GetString("ResetPasswordControl_EmailIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_EmailIsWrong {
            get {
                return ResourceManager.GetString("ResetPasswordControl_EmailIsWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_EmailRequired {
            get {
                return ResourceManager.GetString("ResetPasswordControl_EmailRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_EmailRequired_Hint {
            get {
                return ResourceManager.GetString("ResetPasswordControl_EmailRequired_Hint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_Error {
            get {
                return ResourceManager.GetString("ResetPasswordControl_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_NewPasswordRequired {
            get {
                return ResourceManager.GetString("ResetPasswordControl_NewPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_NewPasswordRequired_Hint {
            get {
                return ResourceManager.GetString("ResetPasswordControl_NewPasswordRequired_Hint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_PasswordCantRecovered {
            get {
                return ResourceManager.GetString("ResetPasswordControl_PasswordCantRecovered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_PasswordIsEmpty {
            get {
                return ResourceManager.GetString("ResetPasswordControl_PasswordIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_PasswordMustMatch_Hint {
            get {
                return ResourceManager.GetString("ResetPasswordControl_PasswordMustMatch_Hint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_PasswordRecovery {
            get {
                return ResourceManager.GetString("ResetPasswordControl_PasswordRecovery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_PasswordsMustMatch {
            get {
                return ResourceManager.GetString("ResetPasswordControl_PasswordsMustMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_PasswordUpdated {
            get {
                return ResourceManager.GetString("ResetPasswordControl_PasswordUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResetPasswordControl_ResourceNoLongerExists {
            get {
                return ResourceManager.GetString("ResetPasswordControl_ResourceNoLongerExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResourceListDialog_CannotDeleteModelFormat {
            get {
                return ResourceManager.GetString("ResourceListDialog_CannotDeleteModelFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResourceListDialog_CannotDeleteScheduleTemplateFormat {
            get {
                return ResourceManager.GetString("ResourceListDialog_CannotDeleteScheduleTemplateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string ResourceNameValidationErrorMessage {
            get {
                return ResourceManager.GetString("ResourceNameValidationErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RestrictedSymbolsInputValidationError {
            get {
                return ResourceManager.GetString("RestrictedSymbolsInputValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleDataSource_AlreadyExists {
            get {
                return ResourceManager.GetString("RoleDataSource_AlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_AllowAssignSystemTags {
            get {
                return ResourceManager.GetString("RoleEditor_AllowAssignSystemTags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_AllowSchedule {
            get {
                return ResourceManager.GetString("RoleEditor_AllowSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_AllowUpload {
            get {
                return ResourceManager.GetString("RoleEditor_AllowUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_DataIsLoadingHint {
            get {
                return ResourceManager.GetString("RoleEditor_DataIsLoadingHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_LoadRelationColumnDoesntExists {
            get {
                return ResourceManager.GetString("RoleEditor_LoadRelationColumnDoesntExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_LoadRelationTableDoesntExist {
            get {
                return ResourceManager.GetString("RoleEditor_LoadRelationTableDoesntExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_NewRelationTitle {
            get {
                return ResourceManager.GetString("RoleEditor_NewRelationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_RoleName {
            get {
                return ResourceManager.GetString("RoleEditor_RoleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditor_Title {
            get {
                return ResourceManager.GetString("RoleEditor_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditorDescriptionLabel {
            get {
                return ResourceManager.GetString("RoleEditorDescriptionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditorNameLabel {
            get {
                return ResourceManager.GetString("RoleEditorNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditorRelationLabel {
            get {
                return ResourceManager.GetString("RoleEditorRelationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditorSelectRelatedColumnPrompt {
            get {
                return ResourceManager.GetString("RoleEditorSelectRelatedColumnPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditorSourceColumnsLabel {
            get {
                return ResourceManager.GetString("RoleEditorSourceColumnsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditorSourceEntityLabel {
            get {
                return ResourceManager.GetString("RoleEditorSourceEntityLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditorTargetColumnsLabel {
            get {
                return ResourceManager.GetString("RoleEditorTargetColumnsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleEditorTargetEntityLabel {
            get {
                return ResourceManager.GetString("RoleEditorTargetEntityLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleList_AllowAssignSystemTags_Name {
            get {
                return ResourceManager.GetString("RoleList_AllowAssignSystemTags_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleList_AllowSchedule_Name {
            get {
                return ResourceManager.GetString("RoleList_AllowSchedule_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleList_AllowUpload_Name {
            get {
                return ResourceManager.GetString("RoleList_AllowUpload_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleList_ColumnHeader_Name {
            get {
                return ResourceManager.GetString("RoleList_ColumnHeader_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleList_NewRole_Action {
            get {
                return ResourceManager.GetString("RoleList_NewRole_Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleList_NewRole_Title {
            get {
                return ResourceManager.GetString("RoleList_NewRole_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleListActAsDestionationLabel {
            get {
                return ResourceManager.GetString("RoleListActAsDestionationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleListActAsHeader {
            get {
                return ResourceManager.GetString("RoleListActAsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleListActAsSourceLabel {
            get {
                return ResourceManager.GetString("RoleListActAsSourceLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleListBindingHeader {
            get {
                return ResourceManager.GetString("RoleListBindingHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleListDescriptionHeader {
            get {
                return ResourceManager.GetString("RoleListDescriptionHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleListEntityHeader {
            get {
                return ResourceManager.GetString("RoleListEntityHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleNameRequiredErrorMessage {
            get {
                return ResourceManager.GetString("RoleNameRequiredErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleNameValidationErrorMessage {
            get {
                return ResourceManager.GetString("RoleNameValidationErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyBindingDescription {
            get {
                return ResourceManager.GetString("RolePropertyBindingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyBindingLabel {
            get {
                return ResourceManager.GetString("RolePropertyBindingLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyCardinalityDescription {
            get {
                return ResourceManager.GetString("RolePropertyCardinalityDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyCardinalityLabel {
            get {
                return ResourceManager.GetString("RolePropertyCardinalityLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyDescriptionDescription {
            get {
                return ResourceManager.GetString("RolePropertyDescriptionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyDescriptionLabel {
            get {
                return ResourceManager.GetString("RolePropertyDescriptionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyHiddenDescription {
            get {
                return ResourceManager.GetString("RolePropertyHiddenDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyHiddenFieldsDescription {
            get {
                return ResourceManager.GetString("RolePropertyHiddenFieldsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyHiddenFieldsLabel {
            get {
                return ResourceManager.GetString("RolePropertyHiddenFieldsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyHiddenLabel {
            get {
                return ResourceManager.GetString("RolePropertyHiddenLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyIdDescription {
            get {
                return ResourceManager.GetString("RolePropertyIdDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyIdLabel {
            get {
                return ResourceManager.GetString("RolePropertyIdLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyIncludeSelfDescription {
            get {
                return ResourceManager.GetString("RolePropertyIncludeSelfDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyIncludeSelfLabel {
            get {
                return ResourceManager.GetString("RolePropertyIncludeSelfLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyNameDescription {
            get {
                return ResourceManager.GetString("RolePropertyNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyNameLabel {
            get {
                return ResourceManager.GetString("RolePropertyNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyRecursiveDescription {
            get {
                return ResourceManager.GetString("RolePropertyRecursiveDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyRecursiveLabel {
            get {
                return ResourceManager.GetString("RolePropertyRecursiveLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyRelatedEntityDescription {
            get {
                return ResourceManager.GetString("RolePropertyRelatedEntityDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyRelatedEntityLabel {
            get {
                return ResourceManager.GetString("RolePropertyRelatedEntityLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyRelatedRelationDescription {
            get {
                return ResourceManager.GetString("RolePropertyRelatedRelationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RolePropertyRelatedRelationLabel {
            get {
                return ResourceManager.GetString("RolePropertyRelatedRelationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleRelatedItems_NameLabel {
            get {
                return ResourceManager.GetString("RoleRelatedItems_NameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleRelatedItems_TypeLabel {
            get {
                return ResourceManager.GetString("RoleRelatedItems_TypeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleRelatedItemsDialog_Title {
            get {
                return ResourceManager.GetString("RoleRelatedItemsDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleUsers_IsUserInRoleLabel {
            get {
                return ResourceManager.GetString("RoleUsers_IsUserInRoleLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleUsers_NameLabel {
            get {
                return ResourceManager.GetString("RoleUsers_NameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the strongly typed resource.
        /// </summary>
        internal static string RoleUsersDialog_Title {
            get {
                return ResourceManager.GetString("RoleUsersDialog_Title", resourceCulture);
            }
        }
    }
}
