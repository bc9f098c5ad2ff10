namespace Grapecity.Enterprise.Server.Scheduler.GraphQl
{
    /// <summary>
    /// Error message and codes for scheduler plugin.
    /// </summary>
    public static class SchedulerPluginErrorConsts
    {
        /// <summary>
        /// Permission required.
        /// </summary>
        public const int PermissionRequiredErrorCode = 30001;
        /// <summary>
        /// Permission required.
        /// </summary>
        public const string PermissionRequiredErrorMessage = "Permission Required.";

        /// <summary>
        /// Document not found error.
        /// </summary>
        public const int DocumentNotFoundErrorCode = 30002;
        /// <summary>
        /// Document not found error.
        /// </summary>
        public const string DocumentNotFoundErrorMessage = "Document not found.";

        /// <summary>
        /// Required document admin or owner.
        /// </summary>
        public const int OwnerRequiredErrorCode = 30003;
        /// <summary>
        /// Required document admin or owner.
        /// </summary>
        public const string OwnerRequiredErrorMessage = "Administrator or document owner required.";

        /// <summary>
        /// Task invalid error.
        /// </summary>
        public const int TaskInvalidErrorCode = 30004;
        /// <summary>
        /// Task invalid error.
        /// </summary>
        public const string TaskInvalidErrorMessage = "Failed to create task - task is invalid.";

        /// <summary>
        /// Error related to store until :time.
        /// </summary>
        public const int TaskInvalidWithTimeErrorCode = 30005;
        /// <summary>
        /// Error related to store until :time.
        /// </summary>
        public const string TaskInvalidWithTimeErrorMessage = "Failed to create task - Store until is earlier than start time.";

        /// <summary>
        /// Error related to email addresses.
        /// </summary>
        public const int TaskInvalidWithEmailErrorCode = 30006;
        /// <summary>
        /// Error message for email address error.
        /// </summary>
        public const string TaskInvalidWithEmailErrorMessage = "Failed to create task - recipients email address outside your organization.";

        /// <summary>
        /// Task not found error message with task id.
        /// </summary>
        public const int TaskNotFoundErrorCode = 30007;
        /// <summary>
        /// Task not found error message with task id.
        /// </summary>
        public const string TaskNotFoundErrorMessage = "Task <{taskId}> not found.";
        /// <summary>
        /// Invalid task data.
        /// </summary>
        public const int InvalidTaskDataErrorCode = 30008;
        /// <summary>
        /// Invalid task data.
        /// </summary>
        public const string InvalidTaskDataErrorMessage = "Invalid task data provided.";

        /// <summary>
        /// Task invalid error message with id.
        /// </summary>
        public const int TaskInvalidWithIdErrorCode = 30009;
        /// <summary>
        /// Task invalid error message with task id.
        /// </summary>
        public const string TaskInvalidWithIdErrorMessage = "Task <{taskId}> invalid.";

        /// <summary>
        /// Task datasource append invalid error
        /// </summary>
        public const int TaskDatasourceAppendInvalidErrorCode = 30010;
        /// <summary>
        /// Task datasource append invalid error message with docEnv value.
        /// </summary>
        public const string TaskDataSourceAppendInvalidErrorMessage = "DataSource <{docEnv.Value.Title}> can't append data.";

        /// <summary>
        /// The task location is invalid.
        /// </summary>
        public const int TaskDatasourceLocaltionInvalidErrorCode = 30011;
        /// <summary>
        /// The task location is invalid.
        /// </summary>
        public const string TaskDatasourceLocaltionInvalidErrorMessage = "Location <{taskInfoDto.Location}> not exists.";

        /// <summary>
        /// Task operation type is invalid.
        /// </summary>
        public const int TaskDatasourceOperationInvalidErrorCode = 30012;
        /// <summary>
        /// Task operation type is invalid.
        /// </summary>
        public const string TaskDatasourceOperationInvalidErrorMessage = "Operation <{taskInfoDto.OperationType}> is invalid.";

        /// <summary>
        /// Write permission required.
        /// </summary>
        public const int WritePermissonRequireErrorCode = 30013;
        /// <summary>
        /// Write permission required.
        /// </summary>
        public const string WritePermissonRequireErrorMessage = "Write Permission Require.";

        /// <summary>
        /// Delete permission required.
        /// </summary>
        public const int DeletePermissionRequireErrorCode = 30014;
        /// <summary>
        /// Delete permission required.
        /// </summary>
        public const string DeletePermissonRequireErrorMessage = "Delete Permission Require.";

        /// <summary>
        /// Directory is invalid.
        /// </summary>
        public const int DirectoryInvalidErrorCode = 30015;
        /// <summary>
        /// Directory is invalid.
        /// </summary>
        public const string DirectoryInvalidErrorMessage = "Directory invalid.";

        /// <summary>
        /// Several schedules share the same directory.
        /// </summary>
        public const int DirectorySameErrorCode = 30016;
        /// <summary>
        /// Several schedules share the same directory.
        /// </summary>
        public const string DirectorySameErrorMessage = "Each schedule should correspond to a separate directory.";

        /// <summary>
        /// Read permission required.
        /// </summary>
        public const int ReadPermissonRequireErrorCode = 30017;
        /// <summary>
        /// Read permission required.
        /// </summary>
        public const string ReadPermissonRequireErrorMessage = "Read Permission Require.";

        /// <summary>
        /// Report not delivered because it is empty.
        /// </summary>
        public const int NotDeliveredErrorCode = 30018;
        /// <summary>
        /// Report not delivered because it is empty.
        /// </summary>
        public const string NotDeliveredMessage = "Not delivered because the report is empty";

        /// <summary>
        /// No permission to create/update manual and one time task.
        /// </summary>
        public const int NoManualAndOneTimeTaskPermissionErrorCode = 30019;
        /// <summary>
        /// No permission to create/update manual and one time task.
        /// </summary>
        public const string NoManualAndOneTimeTaskPermissionMessage = "Your cannot create or update manual and one time task due to settings by administrator";

        /// <summary>
        /// No permission to create/update task to output file share.
        /// </summary>
        public const int NoFileShareDeliveryPermissionErrorCode = 30020;
        /// <summary>
        /// No permission to create/update task to output file share.
        /// </summary>
        public const string NoFileShareDeliveryPermissionMessage = "Delivery cannot be file share due to settings by administrator";

        /// <summary>
        /// Task is invalid without portal uri error.
        /// </summary>
        public const int PortalUriNotSetErrorCode = 30021;
        /// <summary>
        /// Task is invalid without portal uri error.
        /// </summary>
        public const string PortalUriNotSetMessage = "Portal URI is required when creating tasks for report.";

        /// <summary>
        /// Task is invalid without data source portal uri error.
        /// </summary>
        public const int PortalUriNotSetInDataSourceErrorCode = 30022;
        /// <summary>
        /// Task is invalid without data source portal uri error.
        /// </summary>
        public const string PortalUriNotSetInDataSourceMessage = "Portal URI is required when creating tasks for data source. Please contact the Administrator.";

        /// <summary>
        /// Task is invalid without dataset portal uri error.
        /// </summary>
        public const int PortalUriNotSetInDatasetErrorCode = 30023;
        /// <summary>
        /// Task is invalid without dataset portal uri error.
        /// </summary>
        public const string PortalUriNotSetInDatasetMessage = "Portal URI is required when creating tasks for dataset. Please contact the Administrator.";

        /// <summary>
        /// Duplicate schedule task error message.
        /// </summary>
        public const int DuplicateScheduleTaskErrorCode = 30024;
        /// <summary>
        /// Duplicate schedule task error message.
        /// </summary>
        public const string DuplicateScheduleTaskErrorMessage = "Duplicate schedule task.";

        /// <summary>
        /// Expried task error.
        /// </summary>
        public const int ExpriedTaskErrorCode = 30025;
        /// <summary>
        /// Expried task error.
        /// </summary>
        public const string ExpriedTaskErrorMessage = "Failed to update task in DB storage and execution persistence: provided task is outdated.";

        /// <summary>
        /// Failed to remove task from scheduler.
        /// </summary>
        public const int RemoveTaskFailedErrorCode = 30026;
        /// <summary>
        /// Failed to remove task from scheduler.
        /// </summary>
        public const string RemoveTaskFailedErrorMessage = "Failed to remove task.";
        
        /// <summary>
        /// Template used in this task did not exist.
        /// </summary>
        public const int TemplateNotExistsErrorCode = 30027;
        /// <summary>
        /// Template used in this task did not exist.
        /// </summary>
        public const string TemplateNotExistsMessage = "Template used in this task did not exist";
    }
}
