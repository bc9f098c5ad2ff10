namespace GrapeCity.Enterprise.Server.Semantic.Management.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class SR {
        
        internal static string Js_DeleteReportConfirmation {
            get {
                return ResourceManager.GetString("Js_DeleteReportConfirmation", resourceCulture);
            }
        }
        
        internal static string Js_DeleteRoleConfirmation {
            get {
                return ResourceManager.GetString("Js_DeleteRoleConfirmation", resourceCulture);
            }
        }
        
        internal static string Js_DeleteThemeConfirmation {
            get {
                return ResourceManager.GetString("Js_DeleteThemeConfirmation", resourceCulture);
            }
        }
        
        internal static string Js_EditEntityTitle {
            get {
                return ResourceManager.GetString("Js_EditEntityTitle", resourceCulture);
            }
        }
        
        internal static string Js_EditRelationTitle {
            get {
                return ResourceManager.GetString("Js_EditRelationTitle", resourceCulture);
            }
        }
        
        internal static string JS_EntityEditor_ApplyValueSelectorButtonCaption {
            get {
                return ResourceManager.GetString("JS_EntityEditor_ApplyValueSelectorButtonCaption", resourceCulture);
            }
        }
        
        internal static string JS_EntityEditor_CancelValueSelectorButtonCaption {
            get {
                return ResourceManager.GetString("JS_EntityEditor_CancelValueSelectorButtonCaption", resourceCulture);
            }
        }
        
        internal static string Js_Error_CannotChangeReadonlyProperty {
            get {
                return ResourceManager.GetString("Js_Error_CannotChangeReadonlyProperty", resourceCulture);
            }
        }
        
        internal static string Js_Error_EmptyConfirmPassword {
            get {
                return ResourceManager.GetString("Js_Error_EmptyConfirmPassword", resourceCulture);
            }
        }
        
        internal static string Js_Error_EmptyPassword {
            get {
                return ResourceManager.GetString("Js_Error_EmptyPassword", resourceCulture);
            }
        }
        
        internal static string Js_Error_EntityIdRequired {
            get {
                return ResourceManager.GetString("Js_Error_EntityIdRequired", resourceCulture);
            }
        }
        
        internal static string Js_Error_IncorrectPassword {
            get {
                return ResourceManager.GetString("Js_Error_IncorrectPassword", resourceCulture);
            }
        }
        
        internal static string Js_Error_InvalidCommand {
            get {
                return ResourceManager.GetString("Js_Error_InvalidCommand", resourceCulture);
            }
        }
        
        internal static string Js_Error_InvalidContext {
            get {
                return ResourceManager.GetString("Js_Error_InvalidContext", resourceCulture);
            }
        }
        
        internal static string Js_Error_InvalidPropertyType {
            get {
                return ResourceManager.GetString("Js_Error_InvalidPropertyType", resourceCulture);
            }
        }
        
        internal static string Js_Error_NoJsonParser {
            get {
                return ResourceManager.GetString("Js_Error_NoJsonParser", resourceCulture);
            }
        }
        
        internal static string Js_Error_PasswordIsEmpty {
            get {
                return ResourceManager.GetString("Js_Error_PasswordIsEmpty", resourceCulture);
            }
        }
        
        internal static string Js_Error_PasswordNotConfirmed {
            get {
                return ResourceManager.GetString("Js_Error_PasswordNotConfirmed", resourceCulture);
            }
        }
        
        internal static string Js_Error_UnabeToCreateUser {
            get {
                return ResourceManager.GetString("Js_Error_UnabeToCreateUser", resourceCulture);
            }
        }
        
        internal static string Js_Error_UnableToActivateLicense {
            get {
                return ResourceManager.GetString("Js_Error_UnableToActivateLicense", resourceCulture);
            }
        }
        
        internal static string Js_Error_UnableToCreateRole {
            get {
                return ResourceManager.GetString("Js_Error_UnableToCreateRole", resourceCulture);
            }
        }
        
        internal static string Js_Error_UnableToResetPassword {
            get {
                return ResourceManager.GetString("Js_Error_UnableToResetPassword", resourceCulture);
            }
        }
        
        internal static string Js_Error_UndefinedArgument {
            get {
                return ResourceManager.GetString("Js_Error_UndefinedArgument", resourceCulture);
            }
        }
        
        internal static string Js_Error_WrongArgument {
            get {
                return ResourceManager.GetString("Js_Error_WrongArgument", resourceCulture);
            }
        }
        
        internal static string Js_Error_WrongContextArgument {
            get {
                return ResourceManager.GetString("Js_Error_WrongContextArgument", resourceCulture);
            }
        }
        
        internal static string Js_Feedback_Error {
            get {
                return ResourceManager.GetString("Js_Feedback_Error", resourceCulture);
            }
        }
        
        internal static string Js_Feedback_Message {
            get {
                return ResourceManager.GetString("Js_Feedback_Message", resourceCulture);
            }
        }
        
        internal static string Js_LicenseWizard_ActivationStepTitle {
            get {
                return ResourceManager.GetString("Js_LicenseWizard_ActivationStepTitle", resourceCulture);
            }
        }
        
        internal static string Js_LicenseWizard_FirstStepTitle {
            get {
                return ResourceManager.GetString("Js_LicenseWizard_FirstStepTitle", resourceCulture);
            }
        }
        
        internal static string Js_Message_SpecifyNewPassword {
            get {
                return ResourceManager.GetString("Js_Message_SpecifyNewPassword", resourceCulture);
            }
        }
        
        internal static string Js_MessagePanel_LabelErrors {
            get {
                return ResourceManager.GetString("Js_MessagePanel_LabelErrors", resourceCulture);
            }
        }
        
        internal static string Js_MessagePanel_LabelMessages {
            get {
                return ResourceManager.GetString("Js_MessagePanel_LabelMessages", resourceCulture);
            }
        }
        
        internal static string Js_MessagePanel_LabelWarnings {
            get {
                return ResourceManager.GetString("Js_MessagePanel_LabelWarnings", resourceCulture);
            }
        }
        
        internal static string JS_ModelAlreadyExistsDialog_Message {
            get {
                return ResourceManager.GetString("JS_ModelAlreadyExistsDialog_Message", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_CommentNote {
            get {
                return ResourceManager.GetString("Js_ModelEditor_CommentNote", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_DeployingModel {
            get {
                return ResourceManager.GetString("Js_ModelEditor_DeployingModel", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_LoadingModel {
            get {
                return ResourceManager.GetString("Js_ModelEditor_LoadingModel", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_ModelDraftWasSaved {
            get {
                return ResourceManager.GetString("Js_ModelEditor_ModelDraftWasSaved", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_ModelWasLoaded {
            get {
                return ResourceManager.GetString("Js_ModelEditor_ModelWasLoaded", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_SaveAndPublish {
            get {
                return ResourceManager.GetString("Js_ModelEditor_SaveAndPublish", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_SavingModelDraft {
            get {
                return ResourceManager.GetString("Js_ModelEditor_SavingModelDraft", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_ValidatingModel {
            get {
                return ResourceManager.GetString("Js_ModelEditor_ValidatingModel", resourceCulture);
            }
        }
        
        internal static string Js_ModelEditor_WhatDidYouChange {
            get {
                return ResourceManager.GetString("Js_ModelEditor_WhatDidYouChange", resourceCulture);
            }
        }
        
        internal static string Js_NewEntityTitle {
            get {
                return ResourceManager.GetString("Js_NewEntityTitle", resourceCulture);
            }
        }
        
        internal static string Js_NewModelWizard_CannotParseConnectionString {
            get {
                return ResourceManager.GetString("Js_NewModelWizard_CannotParseConnectionString", resourceCulture);
            }
        }
        
        internal static string Js_NewModelWizard_ConnectionStringParsed {
            get {
                return ResourceManager.GetString("Js_NewModelWizard_ConnectionStringParsed", resourceCulture);
            }
        }
        
        internal static string Js_NewModelWizard_GenerationFailed {
            get {
                return ResourceManager.GetString("Js_NewModelWizard_GenerationFailed", resourceCulture);
            }
        }
        
        internal static string Js_NewModelWizard_StatusUpdatingFailed {
            get {
                return ResourceManager.GetString("Js_NewModelWizard_StatusUpdatingFailed", resourceCulture);
            }
        }
        
        internal static string Js_NewModelWizard_UpdatingStatus {
            get {
                return ResourceManager.GetString("Js_NewModelWizard_UpdatingStatus", resourceCulture);
            }
        }
        
        internal static string Js_NewRelationTitle {
            get {
                return ResourceManager.GetString("Js_NewRelationTitle", resourceCulture);
            }
        }
        
        internal static string Js_PropertyEditor_ItemKeyRequired {
            get {
                return ResourceManager.GetString("Js_PropertyEditor_ItemKeyRequired", resourceCulture);
            }
        }
        
        internal static string Js_RoleEditor_LabelLoading {
            get {
                return ResourceManager.GetString("Js_RoleEditor_LabelLoading", resourceCulture);
            }
        }
        
        internal static string JS_SecurityProviderConfig_Testing {
            get {
                return ResourceManager.GetString("JS_SecurityProviderConfig_Testing", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_AddValueToTheListTooltip {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_AddValueToTheListTooltip", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_AllowNullTooltip {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_AllowNullTooltip", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_AllowValuesTooltip {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_AllowValuesTooltip", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_BrokenAttributeReferenceLabel {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_BrokenAttributeReferenceLabel", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_FromAListTooltip {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_FromAListTooltip", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_FromTheDatabaseTooltip {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_FromTheDatabaseTooltip", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_PromptTooltip {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_PromptTooltip", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_RemoveValueFromTheListTooltip {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_RemoveValueFromTheListTooltip", resourceCulture);
            }
        }
        
        internal static string JS_StoredProcedurePromptEditor_WithDefaultTooltip {
            get {
                return ResourceManager.GetString("JS_StoredProcedurePromptEditor_WithDefaultTooltip", resourceCulture);
            }
        }
        
        internal static string Js_SubmitFeedbackDialog_Header {
            get {
                return ResourceManager.GetString("Js_SubmitFeedbackDialog_Header", resourceCulture);
            }
        }
        
        internal static string Label_Actions {
            get {
                return ResourceManager.GetString("Label_Actions", resourceCulture);
            }
        }
        
        internal static string LicenseList_ActivateNewLicense {
            get {
                return ResourceManager.GetString("LicenseList_ActivateNewLicense", resourceCulture);
            }
        }
        
        internal static string LicenseList_Header_Actions {
            get {
                return ResourceManager.GetString("LicenseList_Header_Actions", resourceCulture);
            }
        }
        
        internal static string LicenseList_Header_LicenseStatus {
            get {
                return ResourceManager.GetString("LicenseList_Header_LicenseStatus", resourceCulture);
            }
        }
        
        internal static string LicenseList_Header_Product {
            get {
                return ResourceManager.GetString("LicenseList_Header_Product", resourceCulture);
            }
        }
        
        internal static string LicenseList_Header_ProductKey {
            get {
                return ResourceManager.GetString("LicenseList_Header_ProductKey", resourceCulture);
            }
        }
        
        internal static string LicenseManager_CannotAddAddonLicenseNoCoreOne {
            get {
                return ResourceManager.GetString("LicenseManager_CannotAddAddonLicenseNoCoreOne", resourceCulture);
            }
        }
        
        internal static string LicenseManager_CannotAddAddonLicenseTrialExists {
            get {
                return ResourceManager.GetString("LicenseManager_CannotAddAddonLicenseTrialExists", resourceCulture);
            }
        }
        
        internal static string LicenseManager_CannotAddLicense {
            get {
                return ResourceManager.GetString("LicenseManager_CannotAddLicense", resourceCulture);
            }
        }
        
        internal static string LicenseManager_CannotAddTrialLicense {
            get {
                return ResourceManager.GetString("LicenseManager_CannotAddTrialLicense", resourceCulture);
            }
        }
        
        internal static string LicenseManager_InvalidOrExpiredLicense {
            get {
                return ResourceManager.GetString("LicenseManager_InvalidOrExpiredLicense", resourceCulture);
            }
        }
        
        internal static string LicenseManager_InvalidProductKey {
            get {
                return ResourceManager.GetString("LicenseManager_InvalidProductKey", resourceCulture);
            }
        }
        
        internal static string LicenseManager_LicenseIsAlreadyAdded {
            get {
                return ResourceManager.GetString("LicenseManager_LicenseIsAlreadyAdded", resourceCulture);
            }
        }
        
        internal static string LicenseManager_UnableToFindLicense {
            get {
                return ResourceManager.GetString("LicenseManager_UnableToFindLicense", resourceCulture);
            }
        }
        
        internal static string LicenseStatus_Expired {
            get {
                return ResourceManager.GetString("LicenseStatus_Expired", resourceCulture);
            }
        }
        
        internal static string LicenseStatus_Invalid {
            get {
                return ResourceManager.GetString("LicenseStatus_Invalid", resourceCulture);
            }
        }
        
        internal static string LicenseStatus_Trial {
            get {
                return ResourceManager.GetString("LicenseStatus_Trial", resourceCulture);
            }
        }
        
        internal static string LicenseStatus_Valid {
            get {
                return ResourceManager.GetString("LicenseStatus_Valid", resourceCulture);
            }
        }
        
        internal static string LicenseView_Remove {
            get {
                return ResourceManager.GetString("LicenseView_Remove", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_ActivationNumber {
            get {
                return ResourceManager.GetString("LicenseWizard_ActivationNumber", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_ActivationPrompt {
            get {
                return ResourceManager.GetString("LicenseWizard_ActivationPrompt", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_LicenseAgreementLinkLabel {
            get {
                return ResourceManager.GetString("LicenseWizard_LicenseAgreementLinkLabel", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_LicenseAgreementStatement {
            get {
                return ResourceManager.GetString("LicenseWizard_LicenseAgreementStatement", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_ProductKey {
            get {
                return ResourceManager.GetString("LicenseWizard_ProductKey", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_ProductKeyPrompt {
            get {
                return ResourceManager.GetString("LicenseWizard_ProductKeyPrompt", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_Step1 {
            get {
                return ResourceManager.GetString("LicenseWizard_Step1", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_Step1_Hint {
            get {
                return ResourceManager.GetString("LicenseWizard_Step1_Hint", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_Step2 {
            get {
                return ResourceManager.GetString("LicenseWizard_Step2", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_Step2_Hint_Prefix {
            get {
                return ResourceManager.GetString("LicenseWizard_Step2_Hint_Prefix", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_Step2_Hint_Suffix {
            get {
                return ResourceManager.GetString("LicenseWizard_Step2_Hint_Suffix", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_Step3 {
            get {
                return ResourceManager.GetString("LicenseWizard_Step3", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_Step3_Hint {
            get {
                return ResourceManager.GetString("LicenseWizard_Step3_Hint", resourceCulture);
            }
        }
        
        internal static string LicenseWizard_Title {
            get {
                return ResourceManager.GetString("LicenseWizard_Title", resourceCulture);
            }
        }
        
        internal static string LinkToTechnicalSupport {
            get {
                return ResourceManager.GetString("LinkToTechnicalSupport", resourceCulture);
            }
        }
        
        internal static string Login_BackToLoginLink {
            get {
                return ResourceManager.GetString("Login_BackToLoginLink", resourceCulture);
            }
        }
        
        internal static string Login_EmailFormatError {
            get {
                return ResourceManager.GetString("Login_EmailFormatError", resourceCulture);
            }
        }
        
        internal static string Login_EmailPrompt {
            get {
                return ResourceManager.GetString("Login_EmailPrompt", resourceCulture);
            }
        }
        
        internal static string Login_EmailRequired {
            get {
                return ResourceManager.GetString("Login_EmailRequired", resourceCulture);
            }
        }
        
        internal static string Login_ForgotLink {
            get {
                return ResourceManager.GetString("Login_ForgotLink", resourceCulture);
            }
        }
        
        internal static string Login_ForgotPasswordHint {
            get {
                return ResourceManager.GetString("Login_ForgotPasswordHint", resourceCulture);
            }
        }
        
        internal static string Login_InvalidCredentials {
            get {
                return ResourceManager.GetString("Login_InvalidCredentials", resourceCulture);
            }
        }
        
        internal static string Login_PasswordInputError {
            get {
                return ResourceManager.GetString("Login_PasswordInputError", resourceCulture);
            }
        }
        
        internal static string Login_PasswordPrompt {
            get {
                return ResourceManager.GetString("Login_PasswordPrompt", resourceCulture);
            }
        }
        
        internal static string Login_PasswordRecoveryText {
            get {
                return ResourceManager.GetString("Login_PasswordRecoveryText", resourceCulture);
            }
        }
        
        internal static string Login_RememberMe {
            get {
                return ResourceManager.GetString("Login_RememberMe", resourceCulture);
            }
        }
        
        internal static string Login_ResetPasswordFault {
            get {
                return ResourceManager.GetString("Login_ResetPasswordFault", resourceCulture);
            }
        }
        
        internal static string Login_ResetPasswordSuccess {
            get {
                return ResourceManager.GetString("Login_ResetPasswordSuccess", resourceCulture);
            }
        }
        
        internal static string Login_Title {
            get {
                return ResourceManager.GetString("Login_Title", resourceCulture);
            }
        }
        
        internal static string Login_UserNameInputError {
            get {
                return ResourceManager.GetString("Login_UserNameInputError", resourceCulture);
            }
        }
        
        internal static string Login_UserNamePrompt {
            get {
                return ResourceManager.GetString("Login_UserNamePrompt", resourceCulture);
            }
        }
        
        internal static string MasterReportNotFound {
            get {
                return ResourceManager.GetString("MasterReportNotFound", resourceCulture);
            }
        }
        
        internal static string MasterReportsProvider_MasterReportName {
            get {
                return ResourceManager.GetString("MasterReportsProvider_MasterReportName", resourceCulture);
            }
        }
        
        internal static string MemoryInfo {
            get {
                return ResourceManager.GetString("MemoryInfo", resourceCulture);
            }
        }
        
        internal static string ModelAlreadyExistsDialog_Title {
            get {
                return ResourceManager.GetString("ModelAlreadyExistsDialog_Title", resourceCulture);
            }
        }
        
        internal static string ModelDataProviderNotValid {
            get {
                return ResourceManager.GetString("ModelDataProviderNotValid", resourceCulture);
            }
        }
        
        internal static string ModelDataProviderValid {
            get {
                return ResourceManager.GetString("ModelDataProviderValid", resourceCulture);
            }
        }
        
        internal static string ModelEditor_AttributeReferenceCollectionEditor_Title {
            get {
                return ResourceManager.GetString("ModelEditor_AttributeReferenceCollectionEditor_Title", resourceCulture);
            }
        }
        
        internal static string ModelEditor_AttributeReferenceEditor_Title {
            get {
                return ResourceManager.GetString("ModelEditor_AttributeReferenceEditor_Title", resourceCulture);
            }
        }
        
        internal static string ModelEditor_DatabaseProcessingFailDetails {
            get {
                return ResourceManager.GetString("ModelEditor_DatabaseProcessingFailDetails", resourceCulture);
            }
        }
        
        internal static string ModelEditor_DatabaseProcessingFailed {
            get {
                return ResourceManager.GetString("ModelEditor_DatabaseProcessingFailed", resourceCulture);
            }
        }
        
        internal static string ModelEditor_HiddenFields_Title {
            get {
                return ResourceManager.GetString("ModelEditor_HiddenFields_Title", resourceCulture);
            }
        }
        
        internal static string ModelEditor_ModelNotCompatible_ColumnNotFound {
            get {
                return ResourceManager.GetString("ModelEditor_ModelNotCompatible_ColumnNotFound", resourceCulture);
            }
        }
        
        internal static string ModelEditor_ModelNotCompatible_ColumnTypeMismatch {
            get {
                return ResourceManager.GetString("ModelEditor_ModelNotCompatible_ColumnTypeMismatch", resourceCulture);
            }
        }
        
        internal static string ModelEditor_ModelNotCompatible_ConstraintNotFound {
            get {
                return ResourceManager.GetString("ModelEditor_ModelNotCompatible_ConstraintNotFound", resourceCulture);
            }
        }
        
        internal static string ModelEditor_ModelNotCompatible_ParameterNotFound {
            get {
                return ResourceManager.GetString("ModelEditor_ModelNotCompatible_ParameterNotFound", resourceCulture);
            }
        }
        
        internal static string ModelEditor_ModelNotCompatible_ParameterTypeMismatch {
            get {
                return ResourceManager.GetString("ModelEditor_ModelNotCompatible_ParameterTypeMismatch", resourceCulture);
            }
        }
        
        internal static string ModelEditor_ModelNotCompatible_ProcedureNotFound {
            get {
                return ResourceManager.GetString("ModelEditor_ModelNotCompatible_ProcedureNotFound", resourceCulture);
            }
        }
        
        internal static string ModelEditor_ModelNotCompatible_RelationNotFound {
            get {
                return ResourceManager.GetString("ModelEditor_ModelNotCompatible_RelationNotFound", resourceCulture);
            }
        }
        
        internal static string ModelEditor_ModelNotCompatible_TableNotFound {
            get {
                return ResourceManager.GetString("ModelEditor_ModelNotCompatible_TableNotFound", resourceCulture);
            }
        }
        
        internal static string ModelEditor_SelectField_Title {
            get {
                return ResourceManager.GetString("ModelEditor_SelectField_Title", resourceCulture);
            }
        }
        
        internal static string ModelEditorAddAction {
            get {
                return ResourceManager.GetString("ModelEditorAddAction", resourceCulture);
            }
        }
        
        internal static string ModelEditorAttributeListTitle {
            get {
                return ResourceManager.GetString("ModelEditorAttributeListTitle", resourceCulture);
            }
        }
        
        internal static string ModelEditorContinueDraftDialogHint {
            get {
                return ResourceManager.GetString("ModelEditorContinueDraftDialogHint", resourceCulture);
            }
        }
        
        internal static string ModelEditorContinueDraftDialogTitle {
            get {
                return ResourceManager.GetString("ModelEditorContinueDraftDialogTitle", resourceCulture);
            }
        }
        
        internal static string ModelEditorDraftLabelFormat {
            get {
                return ResourceManager.GetString("ModelEditorDraftLabelFormat", resourceCulture);
            }
        }
        
        internal static string ModelEditorEditAction {
            get {
                return ResourceManager.GetString("ModelEditorEditAction", resourceCulture);
            }
        }
        
        internal static string ModelEditorEntityListTitle {
            get {
                return ResourceManager.GetString("ModelEditorEntityListTitle", resourceCulture);
            }
        }
        
        internal static string ModelEditorModelNameLabel {
            get {
                return ResourceManager.GetString("ModelEditorModelNameLabel", resourceCulture);
            }
        }
        
        internal static string ModelEditorModelNameLabelFormat {
            get {
                return ResourceManager.GetString("ModelEditorModelNameLabelFormat", resourceCulture);
            }
        }
        
        internal static string ModelEditorRegenerateAction {
            get {
                return ResourceManager.GetString("ModelEditorRegenerateAction", resourceCulture);
            }
        }
        
        internal static string ModelEditorRelationListTitle {
            get {
                return ResourceManager.GetString("ModelEditorRelationListTitle", resourceCulture);
            }
        }
        
        internal static string ModelEditorSaveAndPublishButtonTooltip {
            get {
                return ResourceManager.GetString("ModelEditorSaveAndPublishButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ModelEditorSaveDraftButtonTooltip {
            get {
                return ResourceManager.GetString("ModelEditorSaveDraftButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ModelEditorShowPropertiesButtonTooltip {
            get {
                return ResourceManager.GetString("ModelEditorShowPropertiesButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ModelEditorValidateButtonTooltip {
            get {
                return ResourceManager.GetString("ModelEditorValidateButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ModelHistory_Header_Actions {
            get {
                return ResourceManager.GetString("ModelHistory_Header_Actions", resourceCulture);
            }
        }
        
        internal static string ModelHistory_Header_Comments {
            get {
                return ResourceManager.GetString("ModelHistory_Header_Comments", resourceCulture);
            }
        }
        
        internal static string ModelHistory_Header_Date {
            get {
                return ResourceManager.GetString("ModelHistory_Header_Date", resourceCulture);
            }
        }
        
        internal static string ModelHistory_Header_Version {
            get {
                return ResourceManager.GetString("ModelHistory_Header_Version", resourceCulture);
            }
        }
        
        internal static string ModelHistory_RevertTo {
            get {
                return ResourceManager.GetString("ModelHistory_RevertTo", resourceCulture);
            }
        }
        
        internal static string ModelList_CloneCommentTemplate {
            get {
                return ResourceManager.GetString("ModelList_CloneCommentTemplate", resourceCulture);
            }
        }
        
        internal static string ModelList_Name_Required {
            get {
                return ResourceManager.GetString("ModelList_Name_Required", resourceCulture);
            }
        }
        
        internal static string ModelNameTooLongErrorMessage {
            get {
                return ResourceManager.GetString("ModelNameTooLongErrorMessage", resourceCulture);
            }
        }
        
        internal static string ModelNameValidationErrorMessage {
            get {
                return ResourceManager.GetString("ModelNameValidationErrorMessage", resourceCulture);
            }
        }
        
        internal static string ModelPermission_CreateReport {
            get {
                return ResourceManager.GetString("ModelPermission_CreateReport", resourceCulture);
            }
        }
        
        internal static string ModelPropertyCommandTimeoutDescription {
            get {
                return ResourceManager.GetString("ModelPropertyCommandTimeoutDescription", resourceCulture);
            }
        }
        
        internal static string ModelPropertyCommandTimeoutLabel {
            get {
                return ResourceManager.GetString("ModelPropertyCommandTimeoutLabel", resourceCulture);
            }
        }
        
        internal static string ModelPropertyConnectionStringLabel {
            get {
                return ResourceManager.GetString("ModelPropertyConnectionStringLabel", resourceCulture);
            }
        }
        
        internal static string ModelPropertyModelNameDescription {
            get {
                return ResourceManager.GetString("ModelPropertyModelNameDescription", resourceCulture);
            }
        }
        
        internal static string ModelPropertyModelNameLabel {
            get {
                return ResourceManager.GetString("ModelPropertyModelNameLabel", resourceCulture);
            }
        }
        
        internal static string ModelView_Cancel {
            get {
                return ResourceManager.GetString("ModelView_Cancel", resourceCulture);
            }
        }
        
        internal static string ModelView_Clone {
            get {
                return ResourceManager.GetString("ModelView_Clone", resourceCulture);
            }
        }
        
        internal static string ModelView_CreateReport {
            get {
                return ResourceManager.GetString("ModelView_CreateReport", resourceCulture);
            }
        }
        
        internal static string ModelView_Delete {
            get {
                return ResourceManager.GetString("ModelView_Delete", resourceCulture);
            }
        }
        
        internal static string ModelView_Download {
            get {
                return ResourceManager.GetString("ModelView_Download", resourceCulture);
            }
        }
        
        internal static string ModelView_DraftSavedMark {
            get {
                return ResourceManager.GetString("ModelView_DraftSavedMark", resourceCulture);
            }
        }
        
        internal static string ModelView_Edit {
            get {
                return ResourceManager.GetString("ModelView_Edit", resourceCulture);
            }
        }
        
        internal static string ModelView_History {
            get {
                return ResourceManager.GetString("ModelView_History", resourceCulture);
            }
        }
        
        internal static string ModelView_NoReports {
            get {
                return ResourceManager.GetString("ModelView_NoReports", resourceCulture);
            }
        }
        
        internal static string ModelView_NReportsFormat {
            get {
                return ResourceManager.GetString("ModelView_NReportsFormat", resourceCulture);
            }
        }
        
        internal static string ModelView_Permissions {
            get {
                return ResourceManager.GetString("ModelView_Permissions", resourceCulture);
            }
        }
        
        internal static string ModelView_Rename {
            get {
                return ResourceManager.GetString("ModelView_Rename", resourceCulture);
            }
        }
        
        internal static string ModelView_RenameCommentTemplate {
            get {
                return ResourceManager.GetString("ModelView_RenameCommentTemplate", resourceCulture);
            }
        }
        
        internal static string ModelView_RevertCommentTemplate {
            get {
                return ResourceManager.GetString("ModelView_RevertCommentTemplate", resourceCulture);
            }
        }
        
        internal static string ModelView_Update {
            get {
                return ResourceManager.GetString("ModelView_Update", resourceCulture);
            }
        }
        
        internal static string MsSqlPanel_ConnectToDatabase {
            get {
                return ResourceManager.GetString("MsSqlPanel_ConnectToDatabase", resourceCulture);
            }
        }
        
        internal static string MsSqlPanel_LogOnToServer {
            get {
                return ResourceManager.GetString("MsSqlPanel_LogOnToServer", resourceCulture);
            }
        }
        
        internal static string MsSqlPanel_PasswordPrompt {
            get {
                return ResourceManager.GetString("MsSqlPanel_PasswordPrompt", resourceCulture);
            }
        }
        
        internal static string MsSqlPanel_ProviderFriendlyName {
            get {
                return ResourceManager.GetString("MsSqlPanel_ProviderFriendlyName", resourceCulture);
            }
        }
        
        internal static string MsSqlPanel_ServerName {
            get {
                return ResourceManager.GetString("MsSqlPanel_ServerName", resourceCulture);
            }
        }
        
        internal static string MsSqlPanel_UserNamePrompt {
            get {
                return ResourceManager.GetString("MsSqlPanel_UserNamePrompt", resourceCulture);
            }
        }
        
        internal static string MsSqlPanel_UseServerAuthentication {
            get {
                return ResourceManager.GetString("MsSqlPanel_UseServerAuthentication", resourceCulture);
            }
        }
        
        internal static string MsSqlPanel_UseWindowsAuthentication {
            get {
                return ResourceManager.GetString("MsSqlPanel_UseWindowsAuthentication", resourceCulture);
            }
        }
    }
}
