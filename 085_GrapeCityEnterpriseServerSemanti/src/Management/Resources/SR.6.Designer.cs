namespace GrapeCity.Enterprise.Server.Semantic.Management.Resources {
    internal partial class SR {
        
        internal static string SharedPolicyTemplateList_Security_RoleAccess {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateList_Security_RoleAccess", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplateList_SecurityLabel {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateList_SecurityLabel", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplateList_Templates {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateList_Templates", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplatePermission_Full {
            get {
                return ResourceManager.GetString("SharedPolicyTemplatePermission_Full", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplateView_Cancel {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateView_Cancel", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplateView_Delete {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateView_Delete", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplateView_NoSchedules {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateView_NoSchedules", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplateView_Permissions {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateView_Permissions", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplateView_SchedulesFormat {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateView_SchedulesFormat", resourceCulture);
            }
        }
        
        internal static string SharedPolicyTemplateView_Update {
            get {
                return ResourceManager.GetString("SharedPolicyTemplateView_Update", resourceCulture);
            }
        }
        
        internal static string SharedPolicyView_Rename {
            get {
                return ResourceManager.GetString("SharedPolicyView_Rename", resourceCulture);
            }
        }
        
        internal static string ShowHelp {
            get {
                return ResourceManager.GetString("ShowHelp", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_IsEveryoneRoleDisabled {
            get {
                return ResourceManager.GetString("SiteConfiguration_IsEveryoneRoleDisabled", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_NotificationLinkUrl {
            get {
                return ResourceManager.GetString("SiteConfiguration_NotificationLinkUrl", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_NotificationLinkUrl_Description {
            get {
                return ResourceManager.GetString("SiteConfiguration_NotificationLinkUrl_Description", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_NotificationLinkUrl_ValidationError {
            get {
                return ResourceManager.GetString("SiteConfiguration_NotificationLinkUrl_ValidationError", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_PreviewMode {
            get {
                return ResourceManager.GetString("SiteConfiguration_PreviewMode", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_Save {
            get {
                return ResourceManager.GetString("SiteConfiguration_Save", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_SubmitBugReport {
            get {
                return ResourceManager.GetString("SiteConfiguration_SubmitBugReport", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_SubmitFeedback {
            get {
                return ResourceManager.GetString("SiteConfiguration_SubmitFeedback", resourceCulture);
            }
        }
        
        internal static string SiteConfiguration_Title {
            get {
                return ResourceManager.GetString("SiteConfiguration_Title", resourceCulture);
            }
        }
        
        internal static string SiteLogDescription {
            get {
                return ResourceManager.GetString("SiteLogDescription", resourceCulture);
            }
        }
        
        internal static string SiteMap_AdminHelp_Description {
            get {
                return ResourceManager.GetString("SiteMap_AdminHelp_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_AdminHelp_Title {
            get {
                return ResourceManager.GetString("SiteMap_AdminHelp_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_AdminHelp_Url {
            get {
                return ResourceManager.GetString("SiteMap_AdminHelp_Url", resourceCulture);
            }
        }
        
        internal static string SiteMap_Administration_Description {
            get {
                return ResourceManager.GetString("SiteMap_Administration_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Administration_Title {
            get {
                return ResourceManager.GetString("SiteMap_Administration_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Agents_Description {
            get {
                return ResourceManager.GetString("SiteMap_Agents_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Agents_Title {
            get {
                return ResourceManager.GetString("SiteMap_Agents_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_AuditSettings_Description {
            get {
                return ResourceManager.GetString("SiteMap_AuditSettings_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_AuditSettings_Title {
            get {
                return ResourceManager.GetString("SiteMap_AuditSettings_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Categories_Description {
            get {
                return ResourceManager.GetString("SiteMap_Categories_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Categories_Title {
            get {
                return ResourceManager.GetString("SiteMap_Categories_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_ConfigFinish_Description {
            get {
                return ResourceManager.GetString("SiteMap_ConfigFinish_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_ConfigFinish_Title {
            get {
                return ResourceManager.GetString("SiteMap_ConfigFinish_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Configuration_Description {
            get {
                return ResourceManager.GetString("SiteMap_Configuration_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Configuration_Title {
            get {
                return ResourceManager.GetString("SiteMap_Configuration_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Credentials_Description {
            get {
                return ResourceManager.GetString("SiteMap_Credentials_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Credentials_Title {
            get {
                return ResourceManager.GetString("SiteMap_Credentials_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Dashboard_Description {
            get {
                return ResourceManager.GetString("SiteMap_Dashboard_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Dashboard_Title {
            get {
                return ResourceManager.GetString("SiteMap_Dashboard_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Diagnostics_Description {
            get {
                return ResourceManager.GetString("SiteMap_Diagnostics_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Diagnostics_Title {
            get {
                return ResourceManager.GetString("SiteMap_Diagnostics_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Feedback_Description {
            get {
                return ResourceManager.GetString("SiteMap_Feedback_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Feedback_Target {
            get {
                return ResourceManager.GetString("SiteMap_Feedback_Target", resourceCulture);
            }
        }
        
        internal static string SiteMap_Feedback_Title {
            get {
                return ResourceManager.GetString("SiteMap_Feedback_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Feedback_Url {
            get {
                return ResourceManager.GetString("SiteMap_Feedback_Url", resourceCulture);
            }
        }
        
        internal static string SiteMap_Licenses_Description {
            get {
                return ResourceManager.GetString("SiteMap_Licenses_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Licenses_Title {
            get {
                return ResourceManager.GetString("SiteMap_Licenses_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Models_Description {
            get {
                return ResourceManager.GetString("SiteMap_Models_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Models_Title {
            get {
                return ResourceManager.GetString("SiteMap_Models_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_PortalHelp_Description {
            get {
                return ResourceManager.GetString("SiteMap_PortalHelp_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_PortalHelp_Title {
            get {
                return ResourceManager.GetString("SiteMap_PortalHelp_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_PortalHelp_Url {
            get {
                return ResourceManager.GetString("SiteMap_PortalHelp_Url", resourceCulture);
            }
        }
        
        internal static string SiteMap_Reporting_Description {
            get {
                return ResourceManager.GetString("SiteMap_Reporting_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Reporting_Title {
            get {
                return ResourceManager.GetString("SiteMap_Reporting_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_ReportPortal_Description {
            get {
                return ResourceManager.GetString("SiteMap_ReportPortal_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_ReportPortal_Title {
            get {
                return ResourceManager.GetString("SiteMap_ReportPortal_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Reports_Description {
            get {
                return ResourceManager.GetString("SiteMap_Reports_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Reports_Title {
            get {
                return ResourceManager.GetString("SiteMap_Reports_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Roles_Description {
            get {
                return ResourceManager.GetString("SiteMap_Roles_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Roles_Title {
            get {
                return ResourceManager.GetString("SiteMap_Roles_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Security_Description {
            get {
                return ResourceManager.GetString("SiteMap_Security_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Security_Title {
            get {
                return ResourceManager.GetString("SiteMap_Security_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_SecurityProvider_Description {
            get {
                return ResourceManager.GetString("SiteMap_SecurityProvider_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_SecurityProvider_Title {
            get {
                return ResourceManager.GetString("SiteMap_SecurityProvider_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_SharedPolicyTemplates_Description {
            get {
                return ResourceManager.GetString("SiteMap_SharedPolicyTemplates_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_SharedPolicyTemplates_Title {
            get {
                return ResourceManager.GetString("SiteMap_SharedPolicyTemplates_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_SiteSettings_Description {
            get {
                return ResourceManager.GetString("SiteMap_SiteSettings_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_SiteSettings_Title {
            get {
                return ResourceManager.GetString("SiteMap_SiteSettings_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Smtp_Description {
            get {
                return ResourceManager.GetString("SiteMap_Smtp_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Smtp_Title {
            get {
                return ResourceManager.GetString("SiteMap_Smtp_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Styles_Description {
            get {
                return ResourceManager.GetString("SiteMap_Styles_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Styles_Title {
            get {
                return ResourceManager.GetString("SiteMap_Styles_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Themes_Description {
            get {
                return ResourceManager.GetString("SiteMap_Themes_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Themes_Title {
            get {
                return ResourceManager.GetString("SiteMap_Themes_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Users_Description {
            get {
                return ResourceManager.GetString("SiteMap_Users_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Users_Title {
            get {
                return ResourceManager.GetString("SiteMap_Users_Title", resourceCulture);
            }
        }
        
        internal static string SiteMap_Welcome_Description {
            get {
                return ResourceManager.GetString("SiteMap_Welcome_Description", resourceCulture);
            }
        }
        
        internal static string SiteMap_Welcome_Title {
            get {
                return ResourceManager.GetString("SiteMap_Welcome_Title", resourceCulture);
            }
        }
        
        internal static string SitePolicyDomainNotValid {
            get {
                return ResourceManager.GetString("SitePolicyDomainNotValid", resourceCulture);
            }
        }
        
        internal static string SitePolicyNoDomainRecord {
            get {
                return ResourceManager.GetString("SitePolicyNoDomainRecord", resourceCulture);
            }
        }
        
        internal static string SitePolicyNoDomainRecordInfo {
            get {
                return ResourceManager.GetString("SitePolicyNoDomainRecordInfo", resourceCulture);
            }
        }
        
        internal static string SitePolicyNoRequestHeadersRecord {
            get {
                return ResourceManager.GetString("SitePolicyNoRequestHeadersRecord", resourceCulture);
            }
        }
        
        internal static string SitePolicyNoRequestHeadersRecordInfo {
            get {
                return ResourceManager.GetString("SitePolicyNoRequestHeadersRecordInfo", resourceCulture);
            }
        }
        
        internal static string SitePolicyNotExist {
            get {
                return ResourceManager.GetString("SitePolicyNotExist", resourceCulture);
            }
        }
        
        internal static string SitePolicyNotExistInfo {
            get {
                return ResourceManager.GetString("SitePolicyNotExistInfo", resourceCulture);
            }
        }
        
        internal static string SitePolicyRequestHeadersDomainNotValid {
            get {
                return ResourceManager.GetString("SitePolicyRequestHeadersDomainNotValid", resourceCulture);
            }
        }
        
        internal static string SitePolicyRequestHeadersNotValid {
            get {
                return ResourceManager.GetString("SitePolicyRequestHeadersNotValid", resourceCulture);
            }
        }
        
        internal static string SitePolicyValid {
            get {
                return ResourceManager.GetString("SitePolicyValid", resourceCulture);
            }
        }
        
        internal static string SMConnectionInfo {
            get {
                return ResourceManager.GetString("SMConnectionInfo", resourceCulture);
            }
        }
        
        internal static string SMConnectionNotValid {
            get {
                return ResourceManager.GetString("SMConnectionNotValid", resourceCulture);
            }
        }
        
        internal static string SMConnectionValid {
            get {
                return ResourceManager.GetString("SMConnectionValid", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_Save {
            get {
                return ResourceManager.GetString("SmtpConfiguration_Save", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_Sender_Email {
            get {
                return ResourceManager.GetString("SmtpConfiguration_Sender_Email", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_SenderName {
            get {
                return ResourceManager.GetString("SmtpConfiguration_SenderName", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_SMTP_Hint {
            get {
                return ResourceManager.GetString("SmtpConfiguration_SMTP_Hint", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_SMTP_Host {
            get {
                return ResourceManager.GetString("SmtpConfiguration_SMTP_Host", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_SMTP_Password {
            get {
                return ResourceManager.GetString("SmtpConfiguration_SMTP_Password", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_SMTP_Port {
            get {
                return ResourceManager.GetString("SmtpConfiguration_SMTP_Port", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_SMTP_UserName {
            get {
                return ResourceManager.GetString("SmtpConfiguration_SMTP_UserName", resourceCulture);
            }
        }
        
        internal static string SmtpConfiguration_Title {
            get {
                return ResourceManager.GetString("SmtpConfiguration_Title", resourceCulture);
            }
        }

        internal static string SmtpConfigurationControl_UseSsl {
            get {
                return ResourceManager.GetString("SmtpConfigurationControl_UseSsl", resourceCulture);
            }
        }
        
        internal static string SmtpConfigurationl_UseSmtpAuth {
            get {
                return ResourceManager.GetString("SmtpConfigurationl_UseSmtpAuth", resourceCulture);
            }
        }
        
        internal static string SmtpErrorHelpLink {
            get {
                return ResourceManager.GetString("SmtpErrorHelpLink", resourceCulture);
            }
        }
        
        internal static string SMTPInfo {
            get {
                return ResourceManager.GetString("SMTPInfo", resourceCulture);
            }
        }
        
        internal static string SMTPNotValid {
            get {
                return ResourceManager.GetString("SMTPNotValid", resourceCulture);
            }
        }
        
        internal static string SMTPNotValidInfo {
            get {
                return ResourceManager.GetString("SMTPNotValidInfo", resourceCulture);
            }
        }
        
        internal static string SMTPRecipientBadFormat {
            get {
                return ResourceManager.GetString("SMTPRecipientBadFormat", resourceCulture);
            }
        }
        
        internal static string SMTPRecipientBadFormatInfo {
            get {
                return ResourceManager.GetString("SMTPRecipientBadFormatInfo", resourceCulture);
            }
        }
        
        internal static string SMTPRecipientNotSpecified {
            get {
                return ResourceManager.GetString("SMTPRecipientNotSpecified", resourceCulture);
            }
        }
        
        internal static string SMTPRecipientNotSpecifiedInfo {
            get {
                return ResourceManager.GetString("SMTPRecipientNotSpecifiedInfo", resourceCulture);
            }
        }
        
        internal static string SMTPValid {
            get {
                return ResourceManager.GetString("SMTPValid", resourceCulture);
            }
        }
        
        internal static string StorageClientInitializationError {
            get {
                return ResourceManager.GetString("StorageClientInitializationError", resourceCulture);
            }
        }
        
        internal static string StorageClientInitializationErrorInfo {
            get {
                return ResourceManager.GetString("StorageClientInitializationErrorInfo", resourceCulture);
            }
        }
        
        internal static string StorageDBAccessible {
            get {
                return ResourceManager.GetString("StorageDBAccessible", resourceCulture);
            }
        }
        
        internal static string StorageDBBadFormat {
            get {
                return ResourceManager.GetString("StorageDBBadFormat", resourceCulture);
            }
        }
        
        internal static string StorageDBBadFormatInfo {
            get {
                return ResourceManager.GetString("StorageDBBadFormatInfo", resourceCulture);
            }
        }
        
        internal static string StorageDBNotExist {
            get {
                return ResourceManager.GetString("StorageDBNotExist", resourceCulture);
            }
        }
        
        internal static string StorageDBNotExistInfo {
            get {
                return ResourceManager.GetString("StorageDBNotExistInfo", resourceCulture);
            }
        }
        
        internal static string StorageDBNotReadable {
            get {
                return ResourceManager.GetString("StorageDBNotReadable", resourceCulture);
            }
        }
        
        internal static string StorageDBNotReadableInfo {
            get {
                return ResourceManager.GetString("StorageDBNotReadableInfo", resourceCulture);
            }
        }
        
        internal static string StorageDBNotSpecified {
            get {
                return ResourceManager.GetString("StorageDBNotSpecified", resourceCulture);
            }
        }
        
        internal static string StorageDBNotSpecifiedInfo {
            get {
                return ResourceManager.GetString("StorageDBNotSpecifiedInfo", resourceCulture);
            }
        }
        
        internal static string StorageDBNotWritable {
            get {
                return ResourceManager.GetString("StorageDBNotWritable", resourceCulture);
            }
        }
        
        internal static string StorageDBNotWritableInfo {
            get {
                return ResourceManager.GetString("StorageDBNotWritableInfo", resourceCulture);
            }
        }
        
        internal static string StorageDBValid {
            get {
                return ResourceManager.GetString("StorageDBValid", resourceCulture);
            }
        }
        
        internal static string StorageNotAccesible {
            get {
                return ResourceManager.GetString("StorageNotAccesible", resourceCulture);
            }
        }
        
        internal static string StorageNotAccesibleInfo {
            get {
                return ResourceManager.GetString("StorageNotAccesibleInfo", resourceCulture);
            }
        }
        
        internal static string StringValidationErrorMessage {
            get {
                return ResourceManager.GetString("StringValidationErrorMessage", resourceCulture);
            }
        }
        
        internal static string StyleList_Header_Created {
            get {
                return ResourceManager.GetString("StyleList_Header_Created", resourceCulture);
            }
        }
        
        internal static string StyleList_Header_CreatedBy {
            get {
                return ResourceManager.GetString("StyleList_Header_CreatedBy", resourceCulture);
            }
        }
        
        internal static string StyleList_Header_Modified {
            get {
                return ResourceManager.GetString("StyleList_Header_Modified", resourceCulture);
            }
        }
        
        internal static string StyleList_Header_ModifiedBy {
            get {
                return ResourceManager.GetString("StyleList_Header_ModifiedBy", resourceCulture);
            }
        }
        
        internal static string StyleList_Header_Name {
            get {
                return ResourceManager.GetString("StyleList_Header_Name", resourceCulture);
            }
        }
        
        internal static string StyleList_Name_NotUnique {
            get {
                return ResourceManager.GetString("StyleList_Name_NotUnique", resourceCulture);
            }
        }
        
        internal static string StyleList_Name_Required {
            get {
                return ResourceManager.GetString("StyleList_Name_Required", resourceCulture);
            }
        }
        
        internal static string StyleView_Cancel {
            get {
                return ResourceManager.GetString("StyleView_Cancel", resourceCulture);
            }
        }
        
        internal static string StyleView_Delete {
            get {
                return ResourceManager.GetString("StyleView_Delete", resourceCulture);
            }
        }
        
        internal static string StyleView_Download {
            get {
                return ResourceManager.GetString("StyleView_Download", resourceCulture);
            }
        }
        
        internal static string StyleView_Rename {
            get {
                return ResourceManager.GetString("StyleView_Rename", resourceCulture);
            }
        }
        
        internal static string StyleView_Update {
            get {
                return ResourceManager.GetString("StyleView_Update", resourceCulture);
            }
        }
        
        internal static string SubmitFeedbackDialog_Email {
            get {
                return ResourceManager.GetString("SubmitFeedbackDialog_Email", resourceCulture);
            }
        }
        
        internal static string SubmitFeedbackDialog_Footer {
            get {
                return ResourceManager.GetString("SubmitFeedbackDialog_Footer", resourceCulture);
            }
        }
        
        internal static string SubmitFeedbackDialog_Header {
            get {
                return ResourceManager.GetString("SubmitFeedbackDialog_Header", resourceCulture);
            }
        }
        
        internal static string SubmitFeedbackDialog_Help {
            get {
                return ResourceManager.GetString("SubmitFeedbackDialog_Help", resourceCulture);
            }
        }
        
        internal static string SubmitFeedbackDialog_Title {
            get {
                return ResourceManager.GetString("SubmitFeedbackDialog_Title", resourceCulture);
            }
        }
        
        internal static string SubreportDeleteConfirmationDialog_Title {
            get {
                return ResourceManager.GetString("SubreportDeleteConfirmationDialog_Title", resourceCulture);
            }
        }
        
        internal static string SystemType {
            get {
                return ResourceManager.GetString("SystemType", resourceCulture);
            }
        }
        
        internal static string TableListDatabaseNameHeader {
            get {
                return ResourceManager.GetString("TableListDatabaseNameHeader", resourceCulture);
            }
        }
        
        internal static string TableListDescriptionHeader {
            get {
                return ResourceManager.GetString("TableListDescriptionHeader", resourceCulture);
            }
        }
        
        internal static string TableListFriendNameHeader {
            get {
                return ResourceManager.GetString("TableListFriendNameHeader", resourceCulture);
            }
        }
        
        internal static string TableListTypeHeader {
            get {
                return ResourceManager.GetString("TableListTypeHeader", resourceCulture);
            }
        }
        
        internal static string TableSelectionStep_Filter {
            get {
                return ResourceManager.GetString("TableSelectionStep_Filter", resourceCulture);
            }
        }
        
        internal static string TableSelectionStep_FindRelations {
            get {
                return ResourceManager.GetString("TableSelectionStep_FindRelations", resourceCulture);
            }
        }
        
        internal static string TableSelectionStep_Message {
            get {
                return ResourceManager.GetString("TableSelectionStep_Message", resourceCulture);
            }
        }
        
        internal static string TableSelectionStep_SelectAll {
            get {
                return ResourceManager.GetString("TableSelectionStep_SelectAll", resourceCulture);
            }
        }
        
        internal static string TagTree_AddCategory {
            get {
                return ResourceManager.GetString("TagTree_AddCategory", resourceCulture);
            }
        }
        
        internal static string TagTree_Delete {
            get {
                return ResourceManager.GetString("TagTree_Delete", resourceCulture);
            }
        }
        
        internal static string TagTree_Edit {
            get {
                return ResourceManager.GetString("TagTree_Edit", resourceCulture);
            }
        }
        
        internal static string TechnicalSupportUrl {
            get {
                return ResourceManager.GetString("TechnicalSupportUrl", resourceCulture);
            }
        }
        
        internal static string TextForTechnicalSupport {
            get {
                return ResourceManager.GetString("TextForTechnicalSupport", resourceCulture);
            }
        }
        
        internal static string ThemeList_DefaultMarker {
            get {
                return ResourceManager.GetString("ThemeList_DefaultMarker", resourceCulture);
            }
        }
        
        internal static string ThemeList_Header_Created {
            get {
                return ResourceManager.GetString("ThemeList_Header_Created", resourceCulture);
            }
        }
        
        internal static string ThemeList_Header_CreatedBy {
            get {
                return ResourceManager.GetString("ThemeList_Header_CreatedBy", resourceCulture);
            }
        }
        
        internal static string ThemeList_Header_Modified {
            get {
                return ResourceManager.GetString("ThemeList_Header_Modified", resourceCulture);
            }
        }
        
        internal static string ThemeList_Header_ModifiedBy {
            get {
                return ResourceManager.GetString("ThemeList_Header_ModifiedBy", resourceCulture);
            }
        }
        
        internal static string ThemeList_Header_Name {
            get {
                return ResourceManager.GetString("ThemeList_Header_Name", resourceCulture);
            }
        }
        
        internal static string ThemeList_Name_NotUnique {
            get {
                return ResourceManager.GetString("ThemeList_Name_NotUnique", resourceCulture);
            }
        }
        
        internal static string ThemeList_Name_Required {
            get {
                return ResourceManager.GetString("ThemeList_Name_Required", resourceCulture);
            }
        }
        
        internal static string ThemeRelatedItemsDialog_Title {
            get {
                return ResourceManager.GetString("ThemeRelatedItemsDialog_Title", resourceCulture);
            }
        }
        
        internal static string ThemeRelatedItemsProvider_ReportName {
            get {
                return ResourceManager.GetString("ThemeRelatedItemsProvider_ReportName", resourceCulture);
            }
        }
        
        internal static string ThemeView_Cancel {
            get {
                return ResourceManager.GetString("ThemeView_Cancel", resourceCulture);
            }
        }
        
        internal static string ThemeView_Delete {
            get {
                return ResourceManager.GetString("ThemeView_Delete", resourceCulture);
            }
        }
        
        internal static string ThemeView_Download {
            get {
                return ResourceManager.GetString("ThemeView_Download", resourceCulture);
            }
        }
        
        internal static string ThemeView_Rename {
            get {
                return ResourceManager.GetString("ThemeView_Rename", resourceCulture);
            }
        }
        
        internal static string ThemeView_SetAsDefault {
            get {
                return ResourceManager.GetString("ThemeView_SetAsDefault", resourceCulture);
            }
        }
        
        internal static string ThemeView_Update {
            get {
                return ResourceManager.GetString("ThemeView_Update", resourceCulture);
            }
        }
        
        internal static string ToggleAllDetails {
            get {
                return ResourceManager.GetString("ToggleAllDetails", resourceCulture);
            }
        }
        
        internal static string ToggleDetails {
            get {
                return ResourceManager.GetString("ToggleDetails", resourceCulture);
            }
        }
        
        internal static string UnknownAgentServiceDescription {
            get {
                return ResourceManager.GetString("UnknownAgentServiceDescription", resourceCulture);
            }
        }
        
        internal static string UnknownAgentServiceInfo {
            get {
                return ResourceManager.GetString("UnknownAgentServiceInfo", resourceCulture);
            }
        }
        
        internal static string UnknownReportContent {
            get {
                return ResourceManager.GetString("UnknownReportContent", resourceCulture);
            }
        }
        
        internal static string UploadCodeBasedReportDialog_Label {
            get {
                return ResourceManager.GetString("UploadCodeBasedReportDialog_Label", resourceCulture);
            }
        }
        
        internal static string UploadCodeBasedReportDialog_ReportNameColumn {
            get {
                return ResourceManager.GetString("UploadCodeBasedReportDialog_ReportNameColumn", resourceCulture);
            }
        }
        
        internal static string UploadCodeBasedReportDialog_StatusColumn {
            get {
                return ResourceManager.GetString("UploadCodeBasedReportDialog_StatusColumn", resourceCulture);
            }
        }
        
        internal static string UploadCodeBasedReportDialog_Title {
            get {
                return ResourceManager.GetString("UploadCodeBasedReportDialog_Title", resourceCulture);
            }
        }
        
        internal static string UploadCodeBasedReportsDialog_ErrorStatusPrefix {
            get {
                return ResourceManager.GetString("UploadCodeBasedReportsDialog_ErrorStatusPrefix", resourceCulture);
            }
        }
        
        internal static string UploadCodeBasedReportsDialog_OkStatus {
            get {
                return ResourceManager.GetString("UploadCodeBasedReportsDialog_OkStatus", resourceCulture);
            }
        }
        
        internal static string UploadCodeBasedReportsDialog_WarningStatusPrefix {
            get {
                return ResourceManager.GetString("UploadCodeBasedReportsDialog_WarningStatusPrefix", resourceCulture);
            }
        }
        
        internal static string UploadModel_FileNameValidationMessage {
            get {
                return ResourceManager.GetString("UploadModel_FileNameValidationMessage", resourceCulture);
            }
        }
        
        internal static string UploadModel_Title {
            get {
                return ResourceManager.GetString("UploadModel_Title", resourceCulture);
            }
        }
        
        internal static string UploadModel_UploadAction {
            get {
                return ResourceManager.GetString("UploadModel_UploadAction", resourceCulture);
            }
        }
        
        internal static string UploadReport_Comment {
            get {
                return ResourceManager.GetString("UploadReport_Comment", resourceCulture);
            }
        }
        
        internal static string UploadReport_Description {
            get {
                return ResourceManager.GetString("UploadReport_Description", resourceCulture);
            }
        }
        
        internal static string UploadReport_FileNameError {
            get {
                return ResourceManager.GetString("UploadReport_FileNameError", resourceCulture);
            }
        }
        
        internal static string UploadReport_FileNameValidationMessage {
            get {
                return ResourceManager.GetString("UploadReport_FileNameValidationMessage", resourceCulture);
            }
        }
        
        internal static string UploadReport_Title {
            get {
                return ResourceManager.GetString("UploadReport_Title", resourceCulture);
            }
        }
        
        internal static string UploadReport_Upload {
            get {
                return ResourceManager.GetString("UploadReport_Upload", resourceCulture);
            }
        }
        
        internal static string UploadReport_UploadAction {
            get {
                return ResourceManager.GetString("UploadReport_UploadAction", resourceCulture);
            }
        }
    }
}
