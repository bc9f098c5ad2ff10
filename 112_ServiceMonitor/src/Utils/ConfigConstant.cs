/*
 * Collects configuration keys as colon-separated paths, the section form that .NET configuration
 * uses, so code reads settings through a constant rather than a repeated literal. Short keys such
 * as GlobalSettings, Server and the worker names are section roots, and the longer keys extend
 * them one segment at a time. Because these are const, their values are copied into each compiled
 * call site, so a changed value takes effect in another assembly only after that assembly is
 * rebuilt.
 */
namespace ServiceMonitor.Utils;

public static class ConfigConstant
{
  public const string GlobalSettings                                  = "GlobalSettings";
  public const string GlobalSettingsLogLevelDefault                   = "GlobalSettings:LogLevel:Default";
  public const string GlobalSettingsIdentityUrl                       = "GlobalSettings:IdentityServerUrl";
  public const string GlobalSettingsSchedulerConfig                   = "GlobalSettings:SchedulerConfig";
  public const string GlobalSettingsAnalysisDBSeedNodes               = "GlobalSettings:AnalysisDBSeedNodes";
  public const string GlobalSettingsWorkerBackendConfig               = "GlobalSettings:WorkerBackendConfig";
  public const string GlobalSettingsWorkerBackendConfigServerUrl      = "GlobalSettings:WorkerBackendConfig:ServerUrl";
  /// <summary>
  /// Server is the prefix for every key from ServerUrls to ExtraHttpHeaders; for example,
  /// BuiltInHttpsCertificatePath adds BuiltInHttps, Certificate and Path below it, five levels
  /// below Services.
  /// </summary>
  public const string Server                                          = "Services:Server";
  public const string ServerUrls                                      = "Services:Server:Urls";
  public const string LoopbackUrl                                     = "Services:Server:LoopbackUrl";
  public const string EnableBuiltInHttps                              = "Services:Server:BuiltInHttps:EnableBuiltInHttps";
  public const string EnableHttpsDefaultPort                          = "Services:Server:BuiltInHttps:EnableHttpsDefaultPort";
  public const string BuiltInHttpsCertificatePath                     = "Services:Server:BuiltInHttps:Certificate:Path";
  public const string EnableSoftDelete                                = "Services:Server:SoftDelete:EnableSoftDelete";
  public const string SoftDeleteRetentionTime                         = "Services:Server:SoftDelete:RetentionTime";
  /// <summary>
  /// Cors is the section that holds AllowedOrigins and ExposedHeaders, which are declared further
  /// down after the ApplicationInsights keys.
  /// </summary>
  public const string Cors                                            = "Services:Server:Cors";
  public const string UseApplicationInsights                          = "Services:Server:ApplicationInsights:UseApplicationInsights";
  public const string InstrumentationKey                              = "Services:Server:ApplicationInsights:InstrumentationKey";
  public const string CorsAllowedOrigins                              = "Services:Server:Cors:AllowedOrigins";
  public const string CorsExposedHeaders                              = "Services:Server:Cors:ExposedHeaders";
  public const string ExtraHttpHeaders                                = "Services:Server:ExtraHttpHeaders:Headers";
  /// <summary>
  /// Each of the three workers repeats the same two keys, IdentityServerUrl and
  /// WorkerBackend:ServerUrl, under its own section, while the global backend key uses
  /// WorkerBackendConfig instead of WorkerBackend.
  /// </summary>
  public const string CotWorker                                       = "Services:CotWorker";
  public const string CotWorkerIdentityServerUrl                      = "Services:CotWorker:IdentityServerUrl";
  public const string CotWorkerBackendServerUrl                       = "Services:CotWorker:WorkerBackend:ServerUrl";
  public const string ReportingWorker                                 = "Services:ReportingWorker";
  public const string ReportingWorkerIdentityServerUrl                = "Services:ReportingWorker:IdentityServerUrl";
  public const string ReportingWorkerBackendServerUrl                 = "Services:ReportingWorker:WorkerBackend:ServerUrl";
  public const string DashboardWorker                                 = "Services:DashboardWorker";
  public const string DashboardWorkerIdentityServerUrl                = "Services:DashboardWorker:IdentityServerUrl";
  public const string DashboardWorkerBackendServerUrl                 = "Services:DashboardWorker:WorkerBackend:ServerUrl";
  public const string MemoryDBServiceServerUrl                        = "Services:MemoryDBService:ServerUrl";
  /// <summary>
  /// The primary node's host and port sit under a separate Cluster root, outside both Services and
  /// GlobalSettings.
  /// </summary>
  public const string ClusterPrimaryNodeHost                          = "Cluster:PrimaryNode:Host";
  public const string ClusterPrimaryNodePort                          = "Cluster:PrimaryNode:Port";
}
