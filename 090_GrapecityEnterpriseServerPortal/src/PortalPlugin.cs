/*
 * Declares the portal module's server plugin. Its constructor publishes three groups of setting
 * descriptors, each with edition-dependent defaults: portal appearance and behaviour, default
 * document theme, and audit log storage. Configure later binds one configuration into three plain
 * settings classes whose property names match the descriptor keys, ignoring case. Enumerated
 * settings are offered as label-to-number-string maps, and the enums at the end give those numbers
 * meaning by member position. The plugin must be built with a non-null edition code, and the
 * settings objects hold only C# defaults until Configure runs.
 */
using Grapecity.Enterprise.Server.Plugins;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;


namespace Grapecity.Enterprise.Server.Portal
{
    /// <summary>
    /// Settings and Assets are assigned in the constructor, so the schema exists as soon as the
    /// object is built, whether or not Configure is ever called.
    /// </summary>
    public class PortalPlugin : Grapecity.Enterprise.Server.Plugins.ServerPlugin
    {
        /// <summary>
        /// Created eagerly so Configure can bind into existing instances. Before binding they hold
        /// zero, false or null values; for example Theme is PortalTheme.Default (0), not the
        /// edition default shown in the descriptor.
        /// </summary>
        PortalSettings _settings = new PortalSettings();
        DocumentThemeSettings _documentThemeSettings = new DocumentThemeSettings();
        AuditLogSettings _auditLogSettings = new AuditLogSettings();
        /// <summary>
        /// Stays null until Configure assigns it.
        /// </summary>
        ILogger<PortalPlugin> _logger;

        /// <summary>
        /// edition must be non-null because ToUpper is called on it. Comparing the upper-cased text
        /// with "EN" makes "en" and "En" select the same branches, and any other value, including
        /// an empty string, gets the alternative defaults.
        /// </summary>
        public PortalPlugin(string edition) : base("portal", "Portal")
        {
            Description = "Portal module for BELROVAN";
            this.IconCssClass = "mdi mdi-web";

            // Maps each display label to the matching enum member's integer written as a string.
            // The stored setting is that string, and binding converts it back into PortalTheme.
            // Two labels differ from the member names, so they are literals rather than nameof.
            // For example, "Dark Forest" maps to "6" because DarkForest is the seventh member.
            Dictionary<string, string> theme = new Dictionary<string, string>
            {
                { nameof(PortalTheme.Default), $"{(int)PortalTheme.Default}" },
                { nameof(PortalTheme.Light), $"{(int)PortalTheme.Light}" },
                { "ActiveReports Server", $"{(int)PortalTheme.ARS}" },
                { nameof(PortalTheme.Blue), $"{(int)PortalTheme.Blue}" },
                { nameof(PortalTheme.Red), $"{(int)PortalTheme.Red}" },
                { nameof(PortalTheme.Forest), $"{(int)PortalTheme.Forest}" },
                { "Dark Forest", $"{(int)PortalTheme.DarkForest}" },
                { nameof(PortalTheme.Green), $"{(int)PortalTheme.Green}" }
            };
            // A non-EN edition falls back to the generic image path; the result feeds the
            // LoginImage descriptor below.
            string loginImage = edition.ToUpper() == "EN" ? "/login-image-en.jpg" : "/login-image.jpg";
            string defaultTitle = edition.ToUpper() == "EN" ? "Cyravex Enterprise" : "Wyn嵌入式商业智能软件";
            // Adds two extra choices only for EN, written as the literals "8" and "9" to match the
            // positions of WarmLight and MinimalBlue in PortalTheme. Dictionary.Add throws on a
            // duplicate label, which the fixed entries above do not produce.
            if (edition.ToUpper() == "EN")
            {
                theme.Add("Warm Light", "8");
                theme.Add("Minimal Blue", "9");
            }

            // The third argument of each descriptor equals, ignoring case, a property name in one
            // of the settings classes that Configure binds, for example "defaultTagsMode" and
            // DefaultTagsMode. Renaming either side breaks that pairing, because Bind matches
            // names and ignores keys that have no property.
            this.Settings = new List<SettingsGroup>
            {
                new SettingsGroup
                {
                    // Configure binds all three settings classes against the same IConfiguration,
                    // so this group key does not keep their names apart. A property name shared by
                    // two classes would receive the same value in both.
                    Key = "portal",
                    Name = "Portal Settings",
                    Description = "Configure Document and Admin portals",
                    IconCssClass= "mdi mdi-web",
                    Properties = new PropertyDescriptor[]
                    {
                        new PropertyDescriptor("Theme", "enum_Theme", "theme")
                        {
                            // EN defaults to "9", which binds to MinimalBlue; other editions
                            // default to "0", PortalTheme.Default. "9" is added to the map only
                            // for EN, so each edition's default is one of its own available
                            // values.
                            AvailableValues = theme,
                            DefaultValue = edition.ToUpper() == "EN" ? "9" : "0"
                        },
                        new PropertyDescriptor("Tags Model", "enum_TagsMode", "defaultTagsMode")
                        {
                            AvailableValues = new Dictionary<string, string>
                            {
                                { nameof(TagsMode.List), $"{(int)TagsMode.List}" },
                                { nameof(TagsMode.TreeView), $"{(int)TagsMode.TreeView}" }
                            },
                            DefaultValue = $"{(int)TagsMode.TreeView}"
                        },
                        new PropertyDescriptor("Title", "string", "title"){DefaultValue = edition.ToUpper() == "EN" ? "Cyravex Enterprise" : "Cyravex"},
                        new PropertyDescriptor("DefaultLanguageResource", "string", "defaultLanguageResource"){DefaultValue = ""},
                        new PropertyDescriptor("Default Document Sort Column", "enum_DefaultDocumentSortColumn", "defaultDocumentSortColumn")
                        {
                            AvailableValues = new Dictionary<string, string>
                            {
                                { nameof(DefaultDocumentSortColumn.Name), $"{(int)DefaultDocumentSortColumn.Name}" },
                                { nameof(DefaultDocumentSortColumn.Modified), $"{(int)DefaultDocumentSortColumn.Modified}" },
                                { nameof(DefaultDocumentSortColumn.Created), $"{(int)DefaultDocumentSortColumn.Created}" },
                                { nameof(DefaultDocumentSortColumn.Type), $"{(int)DefaultDocumentSortColumn.Type}" }
                            },
                            DefaultValue = $"{(int)DefaultDocumentSortColumn.Modified}"
                        },
                        new PropertyDescriptor("Default Document Sort Type", "enum_DefaultDocumentSortType", "defaultDocumentSortType")
                        {
                            AvailableValues = new Dictionary<string, string>
                            {
                                { nameof(DefaultDocumentSortType.ASC), $"{(int)DefaultDocumentSortType.ASC}" },
                                { nameof(DefaultDocumentSortType.DESC), $"{(int)DefaultDocumentSortType.DESC}" }
                            },
                            DefaultValue = $"{(int)DefaultDocumentSortType.DESC}" //DESC
                        },
                        new PropertyDescriptor("portalUri", "string", "portalUri"){DefaultValue=""},
                        new PropertyDescriptor("DisplayEmptyTags", "bool", "displayEmptyTags"){DefaultValue = true},
                        new PropertyDescriptor("Favicon", "string", "favicon"){DefaultValue = "/favicon-white.ico"},
                        new PropertyDescriptor("LargeLogo", "string", "largeLogo"){DefaultValue = "/large-logo-white.svg"},
                        new PropertyDescriptor("SmallLogo", "string", "smallLogo"){DefaultValue = "/small-logo-white-us.svg"},
                        new PropertyDescriptor("LoginLogo", "string", "loginLogo"){DefaultValue = edition.ToUpper() == "EN" ? "/login-logo.png" : "/small-logo-white.png"},
                        new PropertyDescriptor("LoginImage", "string", "loginImage"){DefaultValue = loginImage},
                        new PropertyDescriptor("LoginTip", "string", "loginTip"){DefaultValue = ""},
                        new PropertyDescriptor("Css", "string", "css"){DefaultValue = ""},
                        new PropertyDescriptor("Html", "string", "html"){DefaultValue = ""},
                        new PropertyDescriptor("AllowCustomSchedule", "bool", "allowCustomSchedule"){DefaultValue = false},
                        new PropertyDescriptor("EnableWebPageDocument", "bool", "enableWebPageDocument"){DefaultValue = edition.ToUpper() == "EN" ? false : true},
                        new PropertyDescriptor("AllowEditPersonalInformation", "bool", "allowEditPersonalInformation"){DefaultValue = true},
                        new PropertyDescriptor("AllowEditPersonalTheme", "bool", "allowEditPersonalTheme"){DefaultValue = true},
                        new PropertyDescriptor("AllowUrlHideActions", "bool", "allowUrlHideActions"){DefaultValue = true},
                        new PropertyDescriptor("AllowRoleControlColumn", "bool", "allowRoleControlColumn"){DefaultValue = false},
                        new PropertyDescriptor("HideActions", "string", "hideActions"){DefaultValue = ""},
                        new PropertyDescriptor("HideDocumentListColumns", "string", "hideDocumentListColumns"){DefaultValue = ""},
                        new PropertyDescriptor("HideWelcomeScreen", "bool", "hideWelcomeScreen"){DefaultValue = edition.ToUpper() == "EN" ? false : true},
                        new PropertyDescriptor("WCAGCompatibility", "bool", nameof(_settings.WCAGCompatibility)){DefaultValue = false},
                        new PropertyDescriptor("AutoDismissNotifications", "bool", "autoDismissNotifications"){DefaultValue = false},
                        new PropertyDescriptor("DurationOfNotifications", "int", "durationOfNotifications"){DefaultValue = 3},
                        new PropertyDescriptor("DefaultDocumentViewType", "bool", "defaultDocumentViewType") {DefaultValue = true },
                        new PropertyDescriptor("ShowGlobalTenant", "bool", "showGlobalTenant" ) {DefaultValue = false },
                        new PropertyDescriptor("EnableNewCreationPanel", "bool", "EnableNewCreationPanel" ) { DefaultValue = false},
                        new PropertyDescriptor("EnableDocumentDraft", "bool", "EnableDocumentDraft"){DefaultValue = false},
                        new PropertyDescriptor("EnablePreviewDocumentByTitle", " bool", "enablePreviewDocumentByTitle" ) { DefaultValue = edition.ToUpper() == "EN" ? false : true }
                    }
                },
                new SettingsGroup
                {
                    Key = "DocumentTheme",
                    Name = "Document Theme Settings",
                    Description = "Configure Default Document Theme",
                    IconCssClass = "mdi mdi-palette",
                    Properties = new PropertyDescriptor[]
                    {
                        new PropertyDescriptor("DefaultThemeId", "string", "defaultThemeId"){DefaultValue=""}
                    }
                },
                new SettingsGroup
                {
                    Key = "auditlog",
                    Name = "AuditLog Settings",
                    Description = "Configure Audit log information",
                    IconCssClass = "mdi mdi-eye",
                    Properties = new PropertyDescriptor[]
                    {
                        new PropertyDescriptor("TurnOnAuditing", "bool", "turnOnAuditing"){DefaultValue = false},
                        new PropertyDescriptor("StoreDays", "int", "storeDays"){ DefaultValue= 30, MinValue = 0, MaxValue = 9999},
                        new PropertyDescriptor("Provider", "string", "provider"){DefaultValue = "MS SQL Server"},
                        new PropertyDescriptor("OpenAdvancedOption", "bool", "openAdvancedOption"){DefaultValue = false},
                        new PropertyDescriptor("ConnectionString", "string", "connectionString"),
                        new PropertyDescriptor("SqlServerServerName", "string", "sqlServerServerName"),
                        new PropertyDescriptor("SqlServerPort", "string", "sqlServerPort"),
                        new PropertyDescriptor("SqlServerDatabaseName", "string", "sqlServerDatabaseName"),
                        new PropertyDescriptor("SqlServerAuthenticationMethod", "string", "sqlServerAuthenticationMethod"){DefaultValue = "integration"},
                        new PropertyDescriptor("SqlServerUserName", "string", "sqlServerUserName"),
                        new PropertyDescriptor("SqlServerPassword", "string", "sqlServerPassword"),
                        new PropertyDescriptor("MySqlServerName", "string", "mySqlServerName"),
                        new PropertyDescriptor("MySqlPort", "string", "mySqlPort"),
                        new PropertyDescriptor("MySqlDatabaseName", "string", "mySqlDatabaseName"),
                        new PropertyDescriptor("MySqlUserName", "string", "mySqlUserName"),
                        new PropertyDescriptor("MySqlPassword", "string", "mySqlPassword"),
                        new PropertyDescriptor("OracleServerName", "string", "oracleServerName"),
                        new PropertyDescriptor("OraclePort", "string", "oraclePort"),
                        new PropertyDescriptor("OracleServiceName", "string", "oracleServiceName"),
                        new PropertyDescriptor("OracleUserName", "string", "oracleUserName"),
                        new PropertyDescriptor("OraclePassword", "string", "oraclePassword"),
                        new PropertyDescriptor("PostgresHost", "string", "postgresHost"),
                        new PropertyDescriptor("PostgresPort", "string", "postgresPort"),
                        new PropertyDescriptor("PostgresDatabaseName", "string", "postgresDatabaseName"),
                        new PropertyDescriptor("PostgresUserName", "string", "postgresUserName"),
                        new PropertyDescriptor("PostgresPassword", "string", "postgresPassword"),
                    }
                }
            };
            // The plugin declares no assets; an empty array keeps Assets non-null.
            this.Assets = new Asset[0];
        }



        /// <summary>
        /// Must run after construction for the settings objects to hold configured values. Bind
        /// copies each key it finds onto the property of the same name, converting strings such as
        /// "true", "30" or "9" to bool, int or enum, and leaves properties without a key unchanged.
        /// Calling Configure twice therefore layers the second configuration over the first, and a
        /// value that cannot be converted makes Bind throw.
        /// </summary>
        public void Configure(IConfiguration configuration, ILogger<PortalPlugin> logger)
        {
            _logger = logger;
            // Each bind targets a separate object and reads only the property names that object
            // declares, so the three calls are independent of their order.
            configuration.Bind(_settings);
            configuration.Bind(_documentThemeSettings);
            configuration.Bind(_auditLogSettings);
        }

        public override int DataModelVersion => 0;
    }

    /// <summary>
    /// Filled by the first Bind in Configure. Enum properties accept the numeric strings the
    /// descriptors offer; for example "1" for DefaultTagsMode gives TreeView.
    /// </summary>
    public class PortalSettings
    {
        /// <summary>
        /// Bound from the "theme" key, whose stored value is the number string from the theme map.
        /// </summary>
        public PortalTheme Theme { get; set; }
        public string DefaultLanguageResource { get; set; }
        public TagsMode DefaultTagsMode { get; set; }
        public bool DisplayEmptyTags { get; set; }
        public string Title { get; set; }
        public string PortalUri { get; set; }
        public string Favicon { get; set; }
        public string LargeLogo { get; set; }
        public string SmallLogo { get; set; }
        public string LoginLogo { get; set; }
        public string LoginImage { get; set; }
        public string LoginTip { get; set; }
        public bool AllowCustomSchedule { get; set; }
        public bool EnableWebPageDocument { get; set; }
        public bool AllowEditPersonalInformation { get; set; }
        public bool AllowEditPersonalTheme { get; set; }
        public bool AllowUrlHideActions { get; set; }
        public string HideActions { get; set; }
        public string HideDocumentListColumns { get; set; }
        /// <summary>
        /// Its descriptor key is produced by nameof, so it is exactly "WCAGCompatibility", and
        /// renaming this property renames the key with it.
        /// </summary>
        public bool WCAGCompatibility { get; set; }
        public bool EnableNewCreationPanel { get; set; }
        public bool DefaultDocumentViewType { get; set; }

        /// <summary>
        /// The descriptor default "1" binds to Modified.
        /// </summary>
        public DefaultDocumentSortColumn DefaultDocumentSortColumn { get; set; }
        /// <summary>
        /// The descriptor default "1" binds to DESC.
        /// </summary>
        public DefaultDocumentSortType DefaultDocumentSortType { get; set; }
        
    }
    /// <summary>
    /// Holds the single value bound from "defaultThemeId". The descriptor default is an empty
    /// string, but before binding the property is null.
    /// </summary>
    public class DocumentThemeSettings
    {
        public string DefaultThemeId { get; set; }
    }
    /// <summary>
    /// Filled by the third Bind in Configure. Every port is typed as a string, so binding applies
    /// no numeric check to those fields.
    /// </summary>
    public class AuditLogSettings
    {
        public bool TurnOnAuditing { get; set; }
        /// <summary>
        /// The descriptor limits this value to 0 through 9999 with a default of 30. Bind applies no
        /// range check itself, so an out-of-range configured value reaches this property unchanged.
        /// </summary>
        public int StoreDays { get; set; }
        public string Provider { get; set; }
        public bool OpenAdvancedOption { get; set; }
        public string ConnectionString { get; set; }
        public string SqlServerServerName { get; set; }
        public string SqlServerPort { get; set; }
        public string SqlServerDatabaseName { get; set; }
        /// <summary>
        /// The descriptor default is "integration"; before binding the property is null.
        /// </summary>
        public string SqlServerAuthenticationMethod { get; set; }
        public string SqlServerUserName { get; set; }
        public string SqlServerPassword { get; set; }
        public string MySqlServerName { get; set; }
        public string MySqlPort { get; set; }
        public string MySqlDatabaseName { get; set; }
        public string MySqlUserName { get; set; }
        public string MySqlPassword { get; set; }
        public string OracleServerName { get; set; }
        public string OraclePort { get; set; }
        public string OracleServiceName { get; set; }
        public string OracleUserName { get; set; }
        public string OraclePassword { get; set; }
        public string PostgresHost { get; set; }
        public string PostgresPort { get; set; }
        public string PostgresDatabaseName { get; set; }
        public string PostgresUserName { get; set; }
        public string PostgresPassword { get; set; }

    }


    /// <summary>
    /// Members take the implicit values 0 through 9 in declaration order, and the theme map stores
    /// those numbers as strings. Inserting or reordering a member shifts what stored settings mean,
    /// and WarmLight and MinimalBlue must stay 8 and 9 to match the literals in the constructor.
    /// </summary>
    public enum PortalTheme
    {
        Default,
        Light,
        ARS,
        Blue,
        Red,
        Forest,
        DarkForest,
        Green,
        WarmLight,
        MinimalBlue,
    }

    /// <summary>
    /// List is 0 and TreeView is 1, so the descriptor default "1" selects TreeView.
    /// </summary>
    public enum TagsMode
    {
        List,
        TreeView
    }

    /// <summary>
    /// The implicit values 0 through 3 are what the sort-column setting stores, so the default "1"
    /// means Modified.
    /// </summary>
    public enum DefaultDocumentSortColumn
    {
        Name,
        Modified,
        Created,
        Type
    }

    /// <summary>
    /// ASC is 0 and DESC is 1; reordering these would flip the meaning of stored sort settings.
    /// </summary>
    public enum DefaultDocumentSortType
    {
        ASC,
        DESC
    }
}
