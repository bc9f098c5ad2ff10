namespace GrapeCity.Enterprise.Server.Semantic.Management.Resources {
    /// <summary>
    ///   Represents a strongly typed string resource.
    /// </summary>
    internal partial class SR {
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string ConnectionStringEditor_CommandTimeout {
            get {
                return ResourceManager.GetString("ConnectionStringEditor_CommandTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string ConnectionStringEditor_ConnectionString {
            get {
                return ResourceManager.GetString("ConnectionStringEditor_ConnectionString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string ConnectionStringEditor_Title {
            get {
                return ResourceManager.GetString("ConnectionStringEditor_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string ControllerAccesible {
            get {
                return ResourceManager.GetString("ControllerAccesible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string ControllerAccesibleInfo {
            get {
                return ResourceManager.GetString("ControllerAccesibleInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string ControllerLogDescription {
            get {
                return ResourceManager.GetString("ControllerLogDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string ControllerUserDescription {
            get {
                return ResourceManager.GetString("ControllerUserDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string ControllerUserInformation {
            get {
                return ResourceManager.GetString("ControllerUserInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CreateUserWizard_Title {
            get {
                return ResourceManager.GetString("CreateUserWizard_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CrossDomainInfo {
            get {
                return ResourceManager.GetString("CrossDomainInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_ConnectToDatabase {
            get {
                return ResourceManager.GetString("CtreeAcePanel_ConnectToDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_LogOnToServerSection {
            get {
                return ResourceManager.GetString("CtreeAcePanel_LogOnToServerSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_PasswordPrompt {
            get {
                return ResourceManager.GetString("CtreeAcePanel_PasswordPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_ProviderFriendlyName {
            get {
                return ResourceManager.GetString("CtreeAcePanel_ProviderFriendlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_ServerHost {
            get {
                return ResourceManager.GetString("CtreeAcePanel_ServerHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_ServerPort {
            get {
                return ResourceManager.GetString("CtreeAcePanel_ServerPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_ServerPortIsNotValid {
            get {
                return ResourceManager.GetString("CtreeAcePanel_ServerPortIsNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_ServerSection {
            get {
                return ResourceManager.GetString("CtreeAcePanel_ServerSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CtreeAcePanel_UserNamePrompt {
            get {
                return ResourceManager.GetString("CtreeAcePanel_UserNamePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomDataProviderPanel_ConnectionString {
            get {
                return ResourceManager.GetString("CustomDataProviderPanel_ConnectionString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomDataProviderPanel_ConnectionTimeout {
            get {
                return ResourceManager.GetString("CustomDataProviderPanel_ConnectionTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_DocumentWasRemoved {
            get {
                return ResourceManager.GetString("CustomError_DocumentWasRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_FileUploadError_Message {
            get {
                return ResourceManager.GetString("CustomError_FileUploadError_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_FileUploadError_Title {
            get {
                return ResourceManager.GetString("CustomError_FileUploadError_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_InternalError_DocumentNotFound {
            get {
                return ResourceManager.GetString("CustomError_InternalError_DocumentNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_InternalError_MaxRequestLengthExceeded {
            get {
                return ResourceManager.GetString("CustomError_InternalError_MaxRequestLengthExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_InternalError_Message {
            get {
                return ResourceManager.GetString("CustomError_InternalError_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_InternalError_Title {
            get {
                return ResourceManager.GetString("CustomError_InternalError_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_LicenseError_Title {
            get {
                return ResourceManager.GetString("CustomError_LicenseError_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_PageNotFound_Message {
            get {
                return ResourceManager.GetString("CustomError_PageNotFound_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_PageNotFound_Title {
            get {
                return ResourceManager.GetString("CustomError_PageNotFound_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string CustomError_UnexpectedError {
            get {
                return ResourceManager.GetString("CustomError_UnexpectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_CategoriesTemplatesDataFormat {
            get {
                return ResourceManager.GetString("Dashboard_CategoriesTemplatesDataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_CategoriesTemplatesHeader {
            get {
                return ResourceManager.GetString("Dashboard_CategoriesTemplatesHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_ModelsDataFormat {
            get {
                return ResourceManager.GetString("Dashboard_ModelsDataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_ModelsHeader {
            get {
                return ResourceManager.GetString("Dashboard_ModelsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_ReportsDataFormat {
            get {
                return ResourceManager.GetString("Dashboard_ReportsDataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_ReportsHeader {
            get {
                return ResourceManager.GetString("Dashboard_ReportsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_SharedPolicyTemplatesDataFormat {
            get {
                return ResourceManager.GetString("Dashboard_SharedPolicyTemplatesDataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_SharedPolicyTemplatesHeader {
            get {
                return ResourceManager.GetString("Dashboard_SharedPolicyTemplatesHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_StylesDataFormat {
            get {
                return ResourceManager.GetString("Dashboard_StylesDataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_StylesHeader {
            get {
                return ResourceManager.GetString("Dashboard_StylesHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_ThemesDataFormat {
            get {
                return ResourceManager.GetString("Dashboard_ThemesDataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Dashboard_ThemesHeader {
            get {
                return ResourceManager.GetString("Dashboard_ThemesHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DataSourceStep_Message {
            get {
                return ResourceManager.GetString("DataSourceStep_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DataSourceStep_Name {
            get {
                return ResourceManager.GetString("DataSourceStep_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DataSourceStep_Provider {
            get {
                return ResourceManager.GetString("DataSourceStep_Provider", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Designer_StorageAccesible {
            get {
                return ResourceManager.GetString("Designer_StorageAccesible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Designer_StorageAccesibleInfo {
            get {
                return ResourceManager.GetString("Designer_StorageAccesibleInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DesignerServiceAccessible {
            get {
                return ResourceManager.GetString("DesignerServiceAccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DesignerServiceNotAccessible {
            get {
                return ResourceManager.GetString("DesignerServiceNotAccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DesignerServiceNotAccessibleInfo {
            get {
                return ResourceManager.GetString("DesignerServiceNotAccessibleInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_AgentIsLicensed {
            get {
                return ResourceManager.GetString("Diag_AgentIsLicensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_AgentIsNotLicensed {
            get {
                return ResourceManager.GetString("Diag_AgentIsNotLicensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Communication {
            get {
                return ResourceManager.GetString("Diag_Category_Communication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Controller {
            get {
                return ResourceManager.GetString("Diag_Category_Controller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Data {
            get {
                return ResourceManager.GetString("Diag_Category_Data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Diagnostics {
            get {
                return ResourceManager.GetString("Diag_Category_Diagnostics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_InstallerLogs {
            get {
                return ResourceManager.GetString("Diag_Category_InstallerLogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Integrity {
            get {
                return ResourceManager.GetString("Diag_Category_Integrity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Licensing {
            get {
                return ResourceManager.GetString("Diag_Category_Licensing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Policy {
            get {
                return ResourceManager.GetString("Diag_Category_Policy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_ReportServices {
            get {
                return ResourceManager.GetString("Diag_Category_ReportServices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Runner {
            get {
                return ResourceManager.GetString("Diag_Category_Runner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Server {
            get {
                return ResourceManager.GetString("Diag_Category_Server", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_Site {
            get {
                return ResourceManager.GetString("Diag_Category_Site", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_SmtpServer {
            get {
                return ResourceManager.GetString("Diag_Category_SmtpServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_StorageService {
            get {
                return ResourceManager.GetString("Diag_Category_StorageService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_SystemEnvironment {
            get {
                return ResourceManager.GetString("Diag_Category_SystemEnvironment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_Category_WindowsServices {
            get {
                return ResourceManager.GetString("Diag_Category_WindowsServices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_ControllerHostAddresses {
            get {
                return ResourceManager.GetString("Diag_ControllerHostAddresses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_ExecutingDiagnosticsError {
            get {
                return ResourceManager.GetString("Diag_ExecutingDiagnosticsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_ExecutingFixtureMethodError {
            get {
                return ResourceManager.GetString("Diag_ExecutingFixtureMethodError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_InitDiagnosticsError {
            get {
                return ResourceManager.GetString("Diag_InitDiagnosticsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_LicenseActivated {
            get {
                return ResourceManager.GetString("Diag_LicenseActivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_LicenseExpired {
            get {
                return ResourceManager.GetString("Diag_LicenseExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_LicenseExpiresSoon {
            get {
                return ResourceManager.GetString("Diag_LicenseExpiresSoon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_LicenseInvalid {
            get {
                return ResourceManager.GetString("Diag_LicenseInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_LicensesAreNotValid {
            get {
                return ResourceManager.GetString("Diag_LicensesAreNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_LicensesAreValid {
            get {
                return ResourceManager.GetString("Diag_LicensesAreValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_NotLicensed {
            get {
                return ResourceManager.GetString("Diag_NotLicensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_ProductIsLicensed {
            get {
                return ResourceManager.GetString("Diag_ProductIsLicensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_SmtpSampleMessageBody {
            get {
                return ResourceManager.GetString("Diag_SmtpSampleMessageBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_SmtpSampleSubject {
            get {
                return ResourceManager.GetString("Diag_SmtpSampleSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_StorageConfiguredAt {
            get {
                return ResourceManager.GetString("Diag_StorageConfiguredAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Diag_WebsiteLocation {
            get {
                return ResourceManager.GetString("Diag_WebsiteLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DiagnosticAttachedLogs {
            get {
                return ResourceManager.GetString("DiagnosticAttachedLogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DiagnosticNotAccessible {
            get {
                return ResourceManager.GetString("DiagnosticNotAccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DiagnosticNotAccessibleInfo {
            get {
                return ResourceManager.GetString("DiagnosticNotAccessibleInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DiagnosticReportIsLoading {
            get {
                return ResourceManager.GetString("DiagnosticReportIsLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Accept {
            get {
                return ResourceManager.GetString("DialogButton_Accept", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Apply {
            get {
                return ResourceManager.GetString("DialogButton_Apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Back {
            get {
                return ResourceManager.GetString("DialogButton_Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Cancel {
            get {
                return ResourceManager.GetString("DialogButton_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Close {
            get {
                return ResourceManager.GetString("DialogButton_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Create {
            get {
                return ResourceManager.GetString("DialogButton_Create", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Finish {
            get {
                return ResourceManager.GetString("DialogButton_Finish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_New {
            get {
                return ResourceManager.GetString("DialogButton_New", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Next {
            get {
                return ResourceManager.GetString("DialogButton_Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_No {
            get {
                return ResourceManager.GetString("DialogButton_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Ok {
            get {
                return ResourceManager.GetString("DialogButton_Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Replace {
            get {
                return ResourceManager.GetString("DialogButton_Replace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Restore {
            get {
                return ResourceManager.GetString("DialogButton_Restore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Send {
            get {
                return ResourceManager.GetString("DialogButton_Send", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Test {
            get {
                return ResourceManager.GetString("DialogButton_Test", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DialogButton_Yes {
            get {
                return ResourceManager.GetString("DialogButton_Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Doctor_HelpUrl {
            get {
                return ResourceManager.GetString("Doctor_HelpUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DownloadDiagnosticsReport {
            get {
                return ResourceManager.GetString("DownloadDiagnosticsReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string DuplicateDocumentName {
            get {
                return ResourceManager.GetString("DuplicateDocumentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EmailListValidationErrorMessage {
            get {
                return ResourceManager.GetString("EmailListValidationErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EmailValidationErrorMessage {
            get {
                return ResourceManager.GetString("EmailValidationErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditor_AttributeReferenceDialogCaption {
            get {
                return ResourceManager.GetString("EntityEditor_AttributeReferenceDialogCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditor_CannotResolveAttribute {
            get {
                return ResourceManager.GetString("EntityEditor_CannotResolveAttribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditor_ProcedureSchemaNotResolved {
            get {
                return ResourceManager.GetString("EntityEditor_ProcedureSchemaNotResolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorBindingLabel {
            get {
                return ResourceManager.GetString("EntityEditorBindingLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorDescriptionLabel {
            get {
                return ResourceManager.GetString("EntityEditorDescriptionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorDialogTitle {
            get {
                return ResourceManager.GetString("EntityEditorDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorNameLabel {
            get {
                return ResourceManager.GetString("EntityEditorNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorParameterNameLabel {
            get {
                return ResourceManager.GetString("EntityEditorParameterNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorParameterValueLabel {
            get {
                return ResourceManager.GetString("EntityEditorParameterValueLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorPreviewDataAction {
            get {
                return ResourceManager.GetString("EntityEditorPreviewDataAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorPreviewLabel {
            get {
                return ResourceManager.GetString("EntityEditorPreviewLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorPreviewSchemaAction {
            get {
                return ResourceManager.GetString("EntityEditorPreviewSchemaAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorProcedureNameLabel {
            get {
                return ResourceManager.GetString("EntityEditorProcedureNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorQueryLabel {
            get {
                return ResourceManager.GetString("EntityEditorQueryLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityEditorValidateAction {
            get {
                return ResourceManager.GetString("EntityEditorValidateAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityProperty_SecurityFilterDescription {
            get {
                return ResourceManager.GetString("EntityProperty_SecurityFilterDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityProperty_SecurityFilterLabel {
            get {
                return ResourceManager.GetString("EntityProperty_SecurityFilterLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyBindingDescription {
            get {
                return ResourceManager.GetString("EntityPropertyBindingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyBindingLabel {
            get {
                return ResourceManager.GetString("EntityPropertyBindingLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyCollapseInRelationsDescription {
            get {
                return ResourceManager.GetString("EntityPropertyCollapseInRelationsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyCollapseInRelationsLabel {
            get {
                return ResourceManager.GetString("EntityPropertyCollapseInRelationsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyCollectionNameDescription {
            get {
                return ResourceManager.GetString("EntityPropertyCollectionNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyCollectionNameLabel {
            get {
                return ResourceManager.GetString("EntityPropertyCollectionNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyDefaultAggregateAttributesDescription {
            get {
                return ResourceManager.GetString("EntityPropertyDefaultAggregateAttributesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyDefaultAggregateAttributesLabel {
            get {
                return ResourceManager.GetString("EntityPropertyDefaultAggregateAttributesLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyDefaultDetailAttributesDescription {
            get {
                return ResourceManager.GetString("EntityPropertyDefaultDetailAttributesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyDefaultDetailAttributesLabel {
            get {
                return ResourceManager.GetString("EntityPropertyDefaultDetailAttributesLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyDescriptionDescription {
            get {
                return ResourceManager.GetString("EntityPropertyDescriptionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyDescriptionLabel {
            get {
                return ResourceManager.GetString("EntityPropertyDescriptionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyHiddenDescription {
            get {
                return ResourceManager.GetString("EntityPropertyHiddenDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyHiddenLabel {
            get {
                return ResourceManager.GetString("EntityPropertyHiddenLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyIdDescription {
            get {
                return ResourceManager.GetString("EntityPropertyIdDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyIdentifyingAttributesDescription {
            get {
                return ResourceManager.GetString("EntityPropertyIdentifyingAttributesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyIdentifyingAttributesLabel {
            get {
                return ResourceManager.GetString("EntityPropertyIdentifyingAttributesLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyIdLabel {
            get {
                return ResourceManager.GetString("EntityPropertyIdLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyNameDescription {
            get {
                return ResourceManager.GetString("EntityPropertyNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string EntityPropertyNameLabel {
            get {
                return ResourceManager.GetString("EntityPropertyNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Exception_AttributeDescriptionShouldNotContainSpecialCharacters {
            get {
                return ResourceManager.GetString("Exception_AttributeDescriptionShouldNotContainSpecialCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Exception_AttributeNameIsNotUnique {
            get {
                return ResourceManager.GetString("Exception_AttributeNameIsNotUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Exception_AttributeNameIsRequiredAndShouldNotContainSpecialCharacters {
            get {
                return ResourceManager.GetString("Exception_AttributeNameIsRequiredAndShouldNotContainSpecialCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Exception_EntityDescriptionShouldNotContainSpecialCharacters {
            get {
                return ResourceManager.GetString("Exception_EntityDescriptionShouldNotContainSpecialCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Exception_EntityNameIsRequiredAndShouldNotContainSpecialCharacters {
            get {
                return ResourceManager.GetString("Exception_EntityNameIsRequiredAndShouldNotContainSpecialCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string FailedToLocateElement {
            get {
                return ResourceManager.GetString("FailedToLocateElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string FailedToLocateSharedDataSource {
            get {
                return ResourceManager.GetString("FailedToLocateSharedDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string FieldNullReference {
            get {
                return ResourceManager.GetString("FieldNullReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string FieldNumberValidationError {
            get {
                return ResourceManager.GetString("FieldNumberValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string FieldSelector_AttributeList_Panel {
            get {
                return ResourceManager.GetString("FieldSelector_AttributeList_Panel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string FieldSelector_RelationList_Panel {
            get {
                return ResourceManager.GetString("FieldSelector_RelationList_Panel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string FunctionLabel_EqualTo {
            get {
                return ResourceManager.GetString("FunctionLabel_EqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string FunctionLabel_NotEqualTo {
            get {
                return ResourceManager.GetString("FunctionLabel_NotEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string GeneratingStep_Message {
            get {
                return ResourceManager.GetString("GeneratingStep_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string GeneratingStep_RequestFailed {
            get {
                return ResourceManager.GetString("GeneratingStep_RequestFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string GeneratingStep_RequestHasPendingState {
            get {
                return ResourceManager.GetString("GeneratingStep_RequestHasPendingState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string GeneratingStep_RequestStatusNotRecognized {
            get {
                return ResourceManager.GetString("GeneratingStep_RequestStatusNotRecognized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string GeneratingStep_RequestWasCanceled {
            get {
                return ResourceManager.GetString("GeneratingStep_RequestWasCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string GeneratinStep_RequestIsExecuting {
            get {
                return ResourceManager.GetString("GeneratinStep_RequestIsExecuting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string HostValidationErrorMessage {
            get {
                return ResourceManager.GetString("HostValidationErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string IncorrectDataSourceReference {
            get {
                return ResourceManager.GetString("IncorrectDataSourceReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string InvalidDocumentName {
            get {
                return ResourceManager.GetString("InvalidDocumentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string InvalidModelIdErrorMessage {
            get {
                return ResourceManager.GetString("InvalidModelIdErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string InvalidParameterValidValue {
            get {
                return ResourceManager.GetString("InvalidParameterValidValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string InvalidParameterValue {
            get {
                return ResourceManager.GetString("InvalidParameterValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string InvalidTimeout {
            get {
                return ResourceManager.GetString("InvalidTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JpLicenseDialog_ProductKeyPrompt {
            get {
                return ResourceManager.GetString("JpLicenseDialog_ProductKeyPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JpLicenseDialog_Title {
            get {
                return ResourceManager.GetString("JpLicenseDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_AuditConfiguration_CreateRequiredTablesPrompt {
            get {
                return ResourceManager.GetString("JS_AuditConfiguration_CreateRequiredTablesPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_AuditConfiguration_SettingsChanged {
            get {
                return ResourceManager.GetString("JS_AuditConfiguration_SettingsChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_AuditConfiguration_SuccessfullyConnected {
            get {
                return ResourceManager.GetString("JS_AuditConfiguration_SuccessfullyConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_AuditConfiguration_SuccessfullyCreatedAduitSchema {
            get {
                return ResourceManager.GetString("JS_AuditConfiguration_SuccessfullyCreatedAduitSchema", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_AuditSchemaWasNotCreatedError {
            get {
                return ResourceManager.GetString("JS_AuditSchemaWasNotCreatedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Js_CancelLabel {
            get {
                return ResourceManager.GetString("Js_CancelLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_ConfirmationDeleteCategoryDialogHint {
            get {
                return ResourceManager.GetString("JS_ConfirmationDeleteCategoryDialogHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_ConfirmationDialog_Delimiter {
            get {
                return ResourceManager.GetString("JS_ConfirmationDialog_Delimiter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_ConfirmationDialogHint {
            get {
                return ResourceManager.GetString("JS_ConfirmationDialogHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Js_ConnectionProvider_ConnectionSuccessMessage {
            get {
                return ResourceManager.GetString("Js_ConnectionProvider_ConnectionSuccessMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Js_ConnectionProvider_ErrorConnectionFailed {
            get {
                return ResourceManager.GetString("Js_ConnectionProvider_ErrorConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Js_ConnectionProvider_ErrorInvalidConnectionString {
            get {
                return ResourceManager.GetString("Js_ConnectionProvider_ErrorInvalidConnectionString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Js_CreateUserWizard_FirstStepTitle {
            get {
                return ResourceManager.GetString("Js_CreateUserWizard_FirstStepTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string Js_CreateUserWizard_RoleSelectionStepTitle {
            get {
                return ResourceManager.GetString("Js_CreateUserWizard_RoleSelectionStepTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_DeleteCategoryDialogNoButtonText {
            get {
                return ResourceManager.GetString("JS_DeleteCategoryDialogNoButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_DeleteCategoryDialogTitle {
            get {
                return ResourceManager.GetString("JS_DeleteCategoryDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string resource.
        /// </summary>
        internal static string JS_DeleteCategoryDialogYesButtonText {
            get {
                return ResourceManager.GetString("JS_DeleteCategoryDialogYesButtonText", resourceCulture);
            }
        }
    }
}
