/*
 * Turns one Service entry of the configuration into flat launch settings, filling gaps from the
 * root SystemConfig's global settings. Command, health check, restart count and output redirection
 * fall back to global values. URLs are built from the cluster host and the service's port when
 * absent. root must be a SystemConfig or the casts throw, and the nullable values read with .Value
 * must be set.
 */
using System.Collections.Generic;
using ConfigMigration.Configuration.V60;
using ConfigMigration;

namespace ServiceMonitor.Utils
{
    public class ServiceProcessStartInfo
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public bool Disabled { get; set; }
        public List<KeyValuePair<string, string>> EnvironmentVariables { get; set; } = new List<KeyValuePair<string, string>>();
        public string Urls { get; set; }
        public bool HealthCheckEnabled { get; set; }
        public int HealthCheckInterval { get; set; }
        public int HealthCheckMaxRetryCount { get; set; }
        public string HealthCheckUrl { get; set; }
        public string Assembly { get; set; }

        public string OS { get; set; }
        public int TryRestartCount { get; set; }
        public bool RedirectOutputOfService { get; set; }

        public ServiceProcessStartInfo(Service service, IConfigNode root)
        {
            var globalSettings = ((SystemConfig)root).GlobalSettings;

            Name = service.Name;
            Command = string.IsNullOrEmpty(service.Command) ? globalSettings.Command : service.Command;
            Arguments = string.IsNullOrEmpty(service.Arguments) ? "" : service.Arguments;
            // Disabled has no fallback, so a null value throws InvalidOperationException.
            Disabled = service.Disabled.Value;

            if (string.IsNullOrEmpty(service.Urls))
            {
                var host = ((SystemConfig)root).Cluster.Host;
                Urls = "http://" + host + ":" + service.UrlPort;
            }
            else
            {
                Urls = service.Urls;
            }

            // The whole health check object is taken from either the service or the globals, not
            // merged field by field, so the chosen one must set all three values.
            var healthCheck = service.HealthCheck ?? globalSettings.HealthCheck;
            HealthCheckEnabled = healthCheck.Enabled.Value;
            HealthCheckInterval = healthCheck.Interval.Value;
            HealthCheckMaxRetryCount = healthCheck.MaxRetryCount.Value;
            HealthCheckUrl = service.HealthCheckUrl;

            WorkingDirectory = string.IsNullOrEmpty(service.WorkingDirectory) ? "" : service.WorkingDirectory;
            Assembly = service.Assembly;

            EnvironmentVariables = service.GetEnvironments(root);

            // The service value wins when present; otherwise the global value is used and must be
            // non-null.
            TryRestartCount = service.TryRestartCount ?? globalSettings.TryRestartCount.Value;
            OS = service.OS;

            RedirectOutputOfService = service.RedirectOutputOfService ?? globalSettings.RedirectOutputOfService.Value;
        }
    }
}
