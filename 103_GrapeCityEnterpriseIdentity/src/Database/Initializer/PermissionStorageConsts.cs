/*
 * Holds the permission name strings, their order numbers and one shared PermissionModel per
 * permission, which the producer list and the revisers read. The revisers match these names
 * against Permissions.Name and RolePermissions.PermissionName. Changing a string would make
 * existing stored rows stop matching, and a reviser would then add the permission again under the
 * new name. The order values rise in the same sequence as the producer list. The PermissionModel
 * instances are static and shared, so every caller receives the same objects.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public static class PermissionStorageConsts
    {
        /// <summary>
        /// Names are lowercase and hyphen-separated, and each is the value stored and compared as a
        /// permission name; RolePermissionReviser passes VIEW_DASHBOARD and VIEW_REPORT directly.
        /// </summary>
        public const string CREATE_DATASOURCE = "create-data-source";
        public const string CREATE_SEMANTICMODEL = "create-semantic-model";
        public const string CREATE_DATASET = "create-dataset";
        public const string CREATE_DASHBOARD = "create-dashboard";
        public const string VIEW_DASHBOARD = "view-dashboard";
        public const string CREATE_REPORT = "create-report";
        public const string VIEW_REPORT = "view-report";
        public const string SCHEDULE_REPORTS = "schedule-reports";
        public const string VIEW_RESOURCE_PORTAL = "view-resource-portal";
        public const string CREATE_INPUTFORM = "create-input-form";
        public const string VIEW_REVISION = "view-revision";
        public const string ALLOW_SHARING = "allow-sharing";
        public const string CREATE_WEBPAGE = "create-web-page";
        public const string ASSIGN_MANAGE_USER = "assign-manage-user";
        public const string MANAGE_USER = "manage-user";
        public const string CREATE_DATA_MONITORING = "create-data-monitoring";
        public const string VIEW_DATA_MONITORING = "view-data-monitoring";

        public const string VIEW_DOCUMENT_INFORMATION = "view-document-information";

        /// <summary>
        /// Order values leave gaps so a permission can sit between two others. For example,
        /// VIEW_DASHBOARD_ORDER 450 sits between create-dashboard at 400 and create-report at 500,
        /// and VIEW_DOCUMENT_INFORMATION_ORDER 3500 sits between view-revision at 3000 and
        /// allow-sharing at 4000.
        /// </summary>
        public const int CREATE_DATASOURCE_ORDER = 100;
        public const int CREATE_SEMANTICMODEL_ORDER = 200;
        public const int CREATE_DATASET_ORDER = 300;
        public const int CREATE_DASHBOARD_ORDER = 400;
        public const int VIEW_DASHBOARD_ORDER = 450;
        public const int CREATE_REPORT_ORDER = 500;
        public const int VIEW_REPORT_ORDER = 550;
        public const int SCHEDULE_REPORTS_ORDER = 600;
        public const int VIEW_RESOURCE_PORTAL_ORDER = 1000;
        public const int CREATE_INPUTFORM_ORDER = 2000;
        public const int VIEW_REVISION_ORDER = 3000;
        public const int VIEW_DOCUMENT_INFORMATION_ORDER = 3500;
        public const int ALLOW_SHARING_ORDER = 4000;
        public const int CREATE_WEBPAGE_ORDER = 5000;
        public const int ASSIGN_MANAGE_USER_ORDER = 6000;
        public const int MANAGE_USER_ORDER = 7000;
        public const int CREATE_DATA_MONITORING_ORDER = 8000;
        public const int VIEW_DATA_MONITORING_ORDER = 9000;

        /// <summary>
        /// Each model is built from its name, its order constant, a string that related permissions
        /// share (here "data"), null and a description sentence.
        /// </summary>
        public static PermissionModel CreateDataSource = new(CREATE_DATASOURCE, CREATE_DATASOURCE_ORDER, "data", null, "Create, view, edit and delete data sources.");
        public static PermissionModel CreateSemanticModel = new(CREATE_SEMANTICMODEL, CREATE_SEMANTICMODEL_ORDER, "data", null, "Create, view, edit and delete semantic models.");
        public static PermissionModel CreateDataSet = new(CREATE_DATASET, CREATE_DATASET_ORDER, "data", null, "Create, view, edit and delete datasets.");

        public static PermissionModel CreateDashboard = new(CREATE_DASHBOARD, CREATE_DASHBOARD_ORDER, "dashboards", null, "Create, view, edit and delete dashboards.");
        public static PermissionModel ViewDashboard = new(VIEW_DASHBOARD, VIEW_DASHBOARD_ORDER, "dashboards", null, "View dashboards.");

        public static PermissionModel CreateReport = new(CREATE_REPORT, CREATE_REPORT_ORDER, "reports", null, "Create, view, edit and delete reports.");
        public static PermissionModel ViewReport = new(VIEW_REPORT, VIEW_REPORT_ORDER, "reports", null, "View reports.");

        /// <summary>
        /// The schedule permission takes the "portal" string as its third argument, not the
        /// "reports" string used by the two report permissions above.
        /// </summary>
        public static PermissionModel CreateSchedule = new(SCHEDULE_REPORTS, SCHEDULE_REPORTS_ORDER, "portal", null, "Create, view, edit and delete the reports/dashboards schedule task.");

        public static PermissionModel ViewResourcePortal = new(VIEW_RESOURCE_PORTAL, VIEW_RESOURCE_PORTAL_ORDER, "portal", null, "View resource portal.");

        public static PermissionModel ViewRevision = new(VIEW_REVISION,VIEW_REVISION_ORDER,"portal",null,"View revision logs.");
        /// <summary>
        /// Placed between ViewRevision and AllowSharing, matching its order value of 3500; the
        /// producer list uses the same position.
        /// </summary>
        public static PermissionModel ViewDocumentInformation = new PermissionModel(VIEW_DOCUMENT_INFORMATION, VIEW_DOCUMENT_INFORMATION_ORDER, "portal", null, "View document information.");
        public static PermissionModel AllowSharing = new(ALLOW_SHARING, ALLOW_SHARING_ORDER, "management", null, "Allow sharing documents to others.");

        /// <summary>
        /// CreateInputForm is always in the producer list, but PermissionReviser adds it to an
        /// existing store only in the Mad region.
        /// </summary>
        public static PermissionModel CreateInputForm = new(CREATE_INPUTFORM, CREATE_INPUTFORM_ORDER, "others", null, "Create, view, edit and delete input forms.");

        public static PermissionModel CreateWebpage = new(CREATE_WEBPAGE, CREATE_WEBPAGE_ORDER, "others", null, "Allow create webpage.");
        /// <summary>
        /// When PermissionReviser adds AssignManageUser and ManageUser, it grants them only to the
        /// admin role. RolePermissionReviser also gives the admin role any stored permission it
        /// lacks.
        /// </summary>
        public static PermissionModel AssignManageUser = new(ASSIGN_MANAGE_USER, ASSIGN_MANAGE_USER_ORDER, "management", null, "Allow organization administrator to assign manage-user permission.");
        public static PermissionModel ManageUser = new(MANAGE_USER, MANAGE_USER_ORDER, "management", null, "Allow organization administrator to manage user.");
        public static PermissionModel CreateDataMonitoring = new(CREATE_DATA_MONITORING, CREATE_DATA_MONITORING_ORDER, "datamonitoring", null, "Create data monitorings.");
        public static PermissionModel ViewDataMonitoring = new(VIEW_DATA_MONITORING, VIEW_DATA_MONITORING_ORDER, "datamonitoring", null, "View data monitorings.");
    }
}
