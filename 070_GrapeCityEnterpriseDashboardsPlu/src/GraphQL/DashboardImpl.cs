/*
 * Loads a dashboard by id by finding its Document record in the storage session, opening that
 * record's attachment, reading the whole attachment as text and deserializing it from JSON into
 * Models.Dashboard. Each lookup step can fail with a plain Exception whose message names the
 * dashboard id.
 */
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Dashboards.Plugin.Models;
using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.GraphQL
{
    internal static class DashboardImpl
    {
        public static Models.Dashboard GetDocument(string dashboardId, IQueryContext queryContext)
        {
            // Whitespace-only ids are rejected as well as null or empty ones, before any storage
            // query is made.
            if(string.IsNullOrWhiteSpace(dashboardId))
            {
                throw new Exception("Dashboard id is null or empty");
            }
            // FirstOrDefault yields null when no record matches, which the next check turns into
            // an exception.
            var spreadSheetDbEntry = queryContext.StorageSession.Query<Document>()
                    .Where(d => d.Id == dashboardId)
                    .FirstOrDefault();
            if (spreadSheetDbEntry == null)
            {
                throw new Exception($"dashboard with id '{dashboardId}' is not found.");
            }
            var attachmentId = spreadSheetDbEntry.AttachmentId;
            // The attachment is found by the record's AttachmentId, not the dashboard id, and the
            // using block disposes the stream after reading.
            using (Stream stream = queryContext.StorageSession.GetAttachmentContentById<Document>(attachmentId))
            {
                if (stream == null)
                {
                    throw new Exception($"Attachment for dashboard with id '{dashboardId}' is not found.");
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    string json = reader.ReadToEnd();
                    return JsonConvert.DeserializeObject<Models.Dashboard>(json);
                }
            }
        }
    }
}
