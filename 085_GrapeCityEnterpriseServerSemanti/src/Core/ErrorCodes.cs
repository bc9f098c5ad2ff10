/*
 * Central table of string error codes that ArsException, ErrorInfo and ValidationResult carry to
 * identify a failure apart from its message text. Every value here is distinct, and each equals
 * its member name except InvalidVersion, whose value is "InvalidVersionNumber", and the
 * ArErrorCodePrefix string. Almost all members are const, so their values are copied into each
 * compiled caller. Changing a value therefore only takes effect in callers that are rebuilt, while
 * renaming a member leaves the value callers see unchanged. The regions are for reading only and
 * play no part in lookup.
 */
namespace GrapeCity.Enterprise.Server.Semantic.Core
{
    /// <summary>
    /// A set of error codes and associated text strings
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Core", "ErrorCodes.cs")]
    public static class ErrorCodes
    {
        /// <summary>
        /// A prefix string, not a code; it ends with a dot, so appending a name gives text such as
        /// "ReportError." followed by that name.
        /// </summary>
        public const string ArErrorCodePrefix = "ReportError.";

        #region "Generic/Rest"

        /// <summary>
        /// ArsException's field initializer assigns this code to its error-code field. Both of its
        /// public constructors then overwrite it with their own errorCode argument, which may be
        /// null.
        /// </summary>
        public const string InternalServerError = "InternalServerError";

        #endregion

        #region "Schedule Errors"
        
        /// <summary>
        /// Schedule codes begin here. Like every constant in the class, the value is plain text
        /// equal to the name, so it can be compared directly against the ErrorCode of an
        /// ArsException or an ErrorInfo.
        /// </summary>
        public const string DuplicateSchedule = "DuplicateSchedule";

        public const string DuplicateDocumentName = "DuplicateDocumentName";

        public const string InvalidDocumentName = "InvalidDocumentName";

        public const string InvalidReportContent = "InvalidReportContent";

        public const string InvalidSchedulePolicy = "InvalidSchedulePolicy";

        public const string ScheduleNotFound = "ScheduleNotFound";

        public const string InvalidScheduleName = "InvalidScheduleName";

        public const string InvalidScheduleTemplateData = "InvalidScheduleTemplateData";

        public const string InvalidEmbeddedImage = "InvalidEmbeddedImage";

        public const string ScheduleTemplateNotFound = "ScheduleTemplateNotFound";

        #endregion

        #region "User Errors"

        /// <summary>
        /// The User Errors region also holds codes about subreports, assemblies and reports, so a
        /// code's region says little about where it is raised.
        /// </summary>
        public const string SubreportIsUsed = "SubreportIsUsed";

        public const string InvalidUserName = "InvalidUserName";

        public const string SelfDepriveAdminRights = "SelfDepriveAdminRights";

        public const string DisableSelf = "DisableSelf";

        public const string DeleteSelf = "DeleteSelf";

        public const string AssemblyIsUsed = "AssemblyIsUsed";

        public const string DuplicateUserName = "DuplicateUserName";

        public const string ReportNotFound = "ReportNotFound";

        public const string InvalidJsonInput = "InvalidJsonInput";

        /// <summary>
        /// BadRequest and InvalidRequest are separate values, so a caller testing for one will not
        /// match the other.
        /// </summary>
        public const string BadRequest = "BadRequest";

        public const string AuthenticationFailed = "AuthenticationFailed";

        public const string AccessDenied = "AccessDenied";

        #endregion

        #region "Report & Document Errors"
        
        /// <summary>
        /// ValidationResult.FatalError(ResourceManager, errorCode, ...) uses the code itself as the
        /// resource key, so a code passed there needs a resource entry with exactly this value.
        /// GetString returns null for a missing key, and string.Format then throws
        /// ArgumentNullException.
        /// </summary>
        public const string DocumentNotFound = "DocumentNotFound";

        public const string ValidationFailed = "ValidationFailed";

        public const string MasterReportNotFound = "MasterReportNotFound";

        public const string CannotDeleteDefaultTheme = "CannotDeleteDefaultTheme";

        public const string DataSetIsUsed = "DataSetIsUsed";

        public const string DataSourceIsUsed = "DataSourceIsUsed";

        public const string DataSourceIsUsedInReport = "DataSourceIsUsedInReport";

        public const string DataSourceNotFound = "DataSourceNotFound";

        public const string ScheduleTemplateIsUsed = "ScheduleTemplateIsUsed";

        public const string TagIsRoleRoot = "TagIsRoleRoot";

        public const string SetAdminRootTag = "SetAdminRootTag";

        public const string ModelIsUsed = "ModelIsUsed";

        public const string CodeBasedReportClassNotFound = "CodeBasedReportClassNotFound";

        public const string InvalidExportExtension = "InvalidExportExtension";

        /// <summary>
        /// ArsException.InvalidLicenseException raises this code with a message naming the sales
        /// contact and no parameters.
        /// </summary>
        public const string NoLicense = "NoLicense";

        /// <summary>
        /// ArsException.ExpiredLicenseException raises this code for the ended-evaluation case,
        /// also without parameters.
        /// </summary>
        public const string LicenseExpired = "LicenseExpired";

        public const string MasterIsUsed = "MasterIsUsed";

        public const string ImageIsUsed = "ImageIsUsed";

        public const string StyleSheetIsUsed = "StyleSheetIsUsed";

        public const string ModelConnectionStringCannotBeChanged = "ModelConnectionStringCannotBeChanged";

        public const string ModelConnectionStringValidation = "ModelConnectionStringValidation";

        public const string DocumentNotInCache = "DocumentNotInCache";

        public const string CannotMoveTag = "CannotMoveTag";

        public const string CannotRenameTag = "CannotRenameTag";

        public const string PasswordRecoveryUrlError = "PasswordRecoveryUrlError";

        public const string StreamCantBeRead = "StreamCantBeRead";

        public const string InvalidUserDataPassed = "InvalidUserDataPassed";

        public const string LoggingError = "LoggingError";

        public const string InvalidRolesPassed = "InvalidRolesPassed";

        public const string EmailNotUnique = "EmailNotUnique";

        /// <summary>
        /// The member name and value differ here: code comparing against the literal must use
        /// "InvalidVersionNumber", not "InvalidVersion".
        /// </summary>
        public const string InvalidVersion = "InvalidVersionNumber";

        public const string NoPage = "NoPage";

        public const string PrinterIsUsed = "PrinterIsUsed";

        public const string InvalidRequest = "InvalidRequest";

        public const string AgentIdsNotFound = "AgentIdsNotFound";

        public const string PrinterNotFound = "PrinterNotFound";

        public const string AgentNotFound = "AgentNotFound";

        public const string NoActivateAgent = "NoActivateAgent";

        public const string InvalidEmail = "InvalidEmail";

        public const string MissedRequiredUserFields = "MissedRequiredUserFields";
        #endregion

        #region "RDL Errors"

        /// <summary>
        /// The codes in this region cover job cancellation, element lookup and loading report
        /// assemblies. Each Assembly-prefixed code is a separate value, so callers can tell those
        /// failures apart without parsing messages.
        /// </summary>
        public const string JobIsCancelled = "JobIsCancelled";

        public const string FailedToLocateElement = "FailedToLocateElement";

        public const string AssemblyFailedToLoad = "AssemblyFailedToLoad";

        public const string NoReportsFoundIntoAssembly = "NoReportsFoundIntoAssembly";

        public const string AssemblyIncorrectImageRuntime = "AssemblyIncorrectImageRuntime";

        public const string AssemblyNoPublicKeyToken = "AssemblyNoPublicKeyToken";

        public const string AssemblyBadTargetPlatform = "AssemblyBadTargetPlatform";

        public const string AssemblyBadReference = "AssemblyBadReference";

        public const string AssemblyBadActiveReportsReference = "AssemblyBadActiveReportsReference";

        public const string AssemblyNoReportsCreated = "AssemblyNoReportsCreated";

        public const string AssemblyCannotCastReport = "AssemblyCannotCastReport";

        public const string AssemblyReportCreateFailed = "AssemblyReportCreateFailed";

        public const string AssemblyReportMissingCtor = "AssemblyReportMissingCtor";

        public const string AssemblyCannotInstantiate = "AssemblyCannotInstantiate";

        public const string UnknownSharedPolicyTemplateContent = "UnknownSharedPolicyTemplateContent";

        public const string InvalidSharedPolicyTemplate = "InvalidSharedPolicyTemplate";

        public const string UnsupportedDocumentType = "UnsupportedDocumentType";

        public const string AssemblyNotFound = "AssemblyNotFound";

        public const string NoAssemblyResourceId = "NoAssemblyResourceId";

        public const string SubreportMapperMapTo = "SubreportMapperMapTo";

        public const string DrillthroughMapperMapTo = "DrillthroughMapperMapTo";

        public const string ScriptsAreNotAllowed = "ScriptsAreNotAllowed";

        public const string OleObjectsAreNotSupported = "OleObjectsAreNotSupported";

        public const string SectionReportValidationFailed = "SectionReportValidationFailed";

        #endregion

        #region "Code based reports errors"

        public const string InvalidReportClassName = "InvalidReportClassName";

        #endregion

        #region "Semantic connection string errors"

        /// <summary>
        /// Codes for semantic-model connection strings. ConnectionStringNotProvided and
        /// MissedConnectionString are two different values, so a check for one does not catch the
        /// other.
        /// </summary>
        public const string ReportIsNotBoundToSemanticModel = "ReportIsNotBoundToSemanticModel";
        public const string InvalidSemanticConnectionString = "InvalidSemanticConnectionString";
        public const string InvalidHost = "InvalidHost";
        public const string InvalidUri = "InvalidUri";
        public const string ConnectionStringNotProvided = "ConnectionStringNotProvided";
        public const string ProviderNotSpecifiedInConnectionString = "ProviderNotSpecifiedInConnectionString";
        public const string CannotCreateConnection = "CannotCreateConnection";
        public const string MissedConnectionString = "MissedConnectionString";

        #endregion

        #region "Http Server errors"

        /// <summary>
        /// InvalidUserNameOrEmail, InvalidUserName and InvalidEmail are three separate values, so
        /// matching one never matches the others.
        /// </summary>
        public const string InvalidUserNameOrEmail = "InvalidUserNameOrEmail";

        public const string InvalidRecoveryKey = "InvalidRecoveryKey";

        public const string UserNameOrEmailNotPassed = "UserNameOrEmailNotPassed";

        public const string UserNameOrPasswordNotPassed = "UserNameOrPasswordNotPassed";

        public const string FailedSendEmail = "FailedSendEmail";

        public const string TokenNotPassed = "TokenNotPassed";

        public const string NotificationUrlIsNotSet = "NotificationUrlIsNotSet";

        public const string SecurityProviderTestFailed = "SecurityProviderTestFailed";

        public const string SecurityProviderTestingIsNotSupported = "SecurityProviderTestingIsNotSupported";

        public const string UnknownReportType = "UnknownReportType";

        public const string UnknownModelContent = "UnknownModelContent";

        public const string InvalidDefaultStyleSchema = "InvalidDefaultStyleSchema";

        public const string InvalidResourceContent = "InvalidResourceContent";

        public const string InvalidHelpUrl = "InvalidHelpUrl";

        public const string InvalidDataSourceContent = "InvalidDataSourceContent";

        public const string InvalidDataSetContent = "InvalidDataSetContent";

        public const string InvalidImageContent = "InvalidImageContent";

        public const string InvalidSerialKey = "InvalidSerialKey";

        /// <summary>
        /// ArsException.LicenseException raises this code and passes its message both inside the
        /// formatted text and as the single entry of Parameters. For example, "bad key" gives the
        /// message "Invalid license: bad key" and Parameters ["bad key"].
        /// </summary>
        public const string InvalidLicense = "InvalidLicense";

        public const string DuplicateRole = "DuplicateRole";

        public const string NoDataSets = "NoDataSets";

        public const string InvalidName = "InvalidName";

        public const string InvalidSmtpSettings = "InvalidSmtpSettings";

        public const string InvalidDbEntity = "InvalidDbEntity";

        #endregion

        #region "Pro"

        /// <summary>
        /// IncorrectSmtpSettings and InvalidSmtpSettings are distinct values in different regions.
        /// </summary>
        public const string IncorrectSmtpSettings = "IncorrectSmtpSettings";

        /// <summary>
        /// Unlike the other members, this is a static field rather than a const. Its value is read
        /// at run time instead of being copied into callers, so it cannot appear in switch case
        /// labels or attribute arguments.
        /// </summary>
        public static string NoAgentsAvailable = "NoAgentsAvailable";

        #endregion
    }
}
