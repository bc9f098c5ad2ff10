/*
 * Holds the settings bound from a request to enable audit logging: the database type, its
 * connection string, a retention period, and whether to add built-in documents.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using static Grapecity.Enterprise.Server.AppExtensions;
using Microsoft.Extensions.Configuration;
using System.ComponentModel.DataAnnotations;

namespace Server.Areas.Admin.Controllers
{
    public class EnableAuditLogModel
    {
        public string DbType { get; set; }
        public string DbConnectionString { get; set; }
        public int DataRetentionPeriod { get; set; }
        public bool AddBuiltInDocuments { get; set; }
    }
}
