using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Helper
{
    /// <summary>
    /// Fills a notification template: each "{parameter}" named in NotificationContentParameterConstants
    /// (matched ignoring case) becomes this run's value; other text stays as written.
    /// </summary>
    public static class NotificationContentHelper
    {
        private static readonly Regex _parameter = new Regex(
            "\\{(" + NotificationContentParameterConstants.RegexParameterPattern + ")\\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static string BuildNotificationContent(string template, NotificationContentContext context)
        {
            if (string.IsNullOrEmpty(template))
            {
                return template;
            }

            return _parameter.Replace(template, match => GetValue(match.Groups[1].Value.ToLowerInvariant(), context) ?? string.Empty);
        }

        private static string GetValue(string parameter, NotificationContentContext context)
        {
            switch (parameter)
            {
                case NotificationContentParameterConstants.DashboardId:
                    return context.DashboardId;
                case NotificationContentParameterConstants.DashboardName:
                    using (var session = context.SessionFactory.OpenSession(Users.LocalAdmin))
                    {
                        return session.Query<Document>().Where(d => d.Id == context.DashboardId).Select(d => d.Value.Title).FirstOrDefault();
                    }
                case NotificationContentParameterConstants.DashboardUrl:
                    return (context.Configuration["portal:portal:portalUri"] ?? string.Empty).TrimEnd('/') + Constants.DashboardPreviewUrl + context.DashboardId;
                case NotificationContentParameterConstants.Value:
                    return Convert.ToString(context.Value, CultureInfo.CurrentCulture);
                case NotificationContentParameterConstants.Operator:
                    return context.Condition?.Operator;
                case NotificationContentParameterConstants.Threshold:
                    return context.Condition?.Threshold;
                case NotificationContentParameterConstants.Time:
                    return context.ExecutionTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case NotificationContentParameterConstants.Field:
                    return context.Field;
                case NotificationContentParameterConstants.DataMonitoringName:
                    using (var session = context.SessionFactory.OpenSession(Users.LocalAdmin))
                    {
                        return session.Query<Models.DataMonitoring>().Where(d => d.Id == context.DataMonitoringId).Select(d => d.Value.Name).FirstOrDefault();
                    }
                default:
                    return null;
            }
        }
    }
}
