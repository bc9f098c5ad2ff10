/*
 * Builds audit-log request records for document actions and hands them to the audit-log service.
 * The public overloads accept a report id, a stored document envelope, a revision, or raw document
 * fields, and all of them fill a RequestInfo. Most of them take the client IP, device and source
 * from request headers and the server IP and user from the HttpContext; one overload takes these
 * from an AuditLogParam instead. StartAddRequestLog adds the names and versions of linked semantic
 * models and then writes the log on a background task. The GenerateParameterString helpers format
 * report parameters as text for the Parameters field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Belrovan.Server.Controllers;
using Microsoft.AspNetCore.Http;
using Document = Grapecity.Enterprise.Server.Storage.Document;

namespace Grapecity.Enterprise.Reporting.Plugin
{
    internal static class DocumentAuditLogImpl
    {
        #region "DocumentAuditLog変数定義"
        /// <summary>
        /// Logs nothing if the id parses as a temporary id or cannot be parsed as a storage
        /// document id. Otherwise it loads the stored revision so that the title, type and version
        /// can be logged.
        /// </summary>
        internal static void AddDocumentAuditLog(IStorageSession storageSession, IAuditLogService auditLogService, HttpContext httpContext,
        string reportId, string requestId, string actionType, string parameters, string description)
        {
            string temporaryId;
            if (!Utils.TryParseTemporaryId(reportId, out temporaryId)&& StorageDocumentId.TryParse(reportId, out var targetReport))
            {
                try
                {

                    var doc = storageSession.Get<Document>(targetReport.DocId, targetReport.Revision);
                    AddDocumentAuditLog(storageSession, auditLogService, httpContext, doc, requestId, actionType, parameters, description);
                }
                catch (Exception ex) when (ex is EntityNotFoundException || ex is RevisionNotFoundException)
                {
                    // If the document or revision no longer exists, the raw reportId is logged as
                    // the document id, and the name, type and version are left empty.
                    AddDocumentAuditLog(storageSession, auditLogService, httpContext, string.Empty, reportId, string.Empty, string.Empty, requestId, actionType, parameters, description);
                }
            }
        }

        internal static void AddDocumentAuditLog(IStorageSession storageSession, IAuditLogService auditLogService, HttpContext httpContext, Envelope<Document> docEnv,
            string requestId, string actionType, string parameters, string description)
        {
            AddDocumentAuditLog(storageSession, auditLogService, httpContext, docEnv.Id, docEnv.Value.Title, docEnv.Value.DocumentType, docEnv.Version.ToString(),
                requestId, actionType, parameters, description);
        }

        /// <summary>
        /// Unlike the envelope overload, this one logs the revision's RefId as the document id.
        /// </summary>
        internal static void AddDocumentAuditLog(IStorageSession storageSession, IAuditLogService auditLogService, HttpContext httpContext, Revision<Document> docEnv,
            string requestId, string actionType, string parameters, string description)
        {
            AddDocumentAuditLog(storageSession, auditLogService, httpContext, docEnv.RefId, docEnv.Value.Title, docEnv.Value.DocumentType, docEnv.Version.ToString(),
                requestId, actionType, parameters, description);
        }

        /// <summary>
        /// Takes the caller's details from an AuditLogParam instead of an HttpContext, so it can be
        /// used where no HTTP request is at hand.
        /// </summary>
        internal static void AddDocumentAuditLog(IStorageSession storageSession, IAuditLogService auditLogService, Envelope<Document> docEnv,
            string requestId, string actionType, string parameters, string description, AuditLogParam auitLogParam)
        {
            var auditLogRequestInfo = new RequestInfo()
            {
                RequestID = requestId,
                ActionType = actionType,
                RequestDevice = auitLogParam.RequestDevice,
                RequestSource = auitLogParam.RequestSource,
                DocumentId = docEnv.Id,
                DocumentName = docEnv.Value.Title,
                DocumentType = docEnv.Value.DocumentType,
                DocumentVersion = docEnv.Version.ToString(),
                ClientIP = auitLogParam.ClientIP,
                ServerIP = auitLogParam.ServerIP,
                Parameters = parameters,
                Description = description
            };

            StartAddRequestLog(storageSession, docEnv.Id, auditLogRequestInfo, auditLogService, auitLogParam.UserInfo, docEnv.Version.ToString());
        }

        internal static void AddDocumentAuditLog(IStorageSession storageSession, IAuditLogService auditLogService, HttpContext httpContext, string documentId,
            string documentName, string documentType, string documentVersion,
            string requestId, string actionType, string parameters, string description)
        {
            var serverIP = httpContext.Connection.LocalIpAddress.ToString();
            var userInfo = httpContext.User;
            // A missing header does not fail; its value is just left empty in the log entry.
            httpContext.Request.Headers.TryGetValue("RemoteIpAddress", out var clientIP);
            httpContext.Request.Headers.TryGetValue("RequestDevice", out var requestDevice);
            httpContext.Request.Headers.TryGetValue("RequestSource", out var requestSource);
            var auditLogRequestInfo = new RequestInfo()
            {
                RequestID = requestId,
                ActionType = actionType,
                RequestDevice = requestDevice,
                RequestSource = requestSource,
                DocumentId = documentId,
                DocumentName = documentName,
                DocumentType = documentType,
                DocumentVersion = documentVersion,
                ClientIP = clientIP,
                ServerIP = serverIP,
                Parameters = parameters,
                Description = description
            };

            StartAddRequestLog(storageSession, documentId, auditLogRequestInfo, auditLogService, userInfo, documentVersion);
        }

        private static void StartAddRequestLog(IStorageSession storageSession, string documentId, RequestInfo auditLogRequestInfo,
            IAuditLogService auditLogService, ClaimsPrincipal userInfo, string documentVersion
            )
        {
            // The reference lookup runs under the local admin identity rather than the caller's.
            // That impersonated session is disposed before the log is written.
            using (var s = storageSession.Impersonate(Users.LocalAdmin))
            {
                //インポート時にドキュメント参照が作成されているため参照をもとにセマンティックモデルの情報を取得
                var drQuery = s.Query<DocumentReference>().Where(dr => dr.Value.DocumentId == documentId && dr.Value.DocumentVersion.ToString() == documentVersion
                  && dr.Value.ResourceType == "smdsc");
                var docQuery = s.Query<Document>();
                // Pairs each matching reference with the document it points to, giving that
                // document's title and the referenced version.
                var refInfo = drQuery.Join(docQuery, dr => dr.Value.RefId, doc => doc.Id, (dr, doc) => new
                {
                    refDocVersion = dr.Value.RefVersion,
                    refDocName = doc.Value.Title
                });
                if (refInfo.Count() > 0)
                {
                    // Several linked models are comma-joined. For example, models "Sales" v3 and
                    // "Stock" v1 give names "Sales,Stock" and versions "3,1". If none are found,
                    // both fields keep whatever value they had.
                    auditLogRequestInfo.SemanticModelName = string.Join(",", refInfo.Select(r => r.refDocName));
                    auditLogRequestInfo.SemanticModelVersion = string.Join(",", refInfo.Select(r => r.refDocVersion));
                }
            }
            // The write is not awaited, so the caller returns at once, and any exception from
            // AddRequestLog is not seen by the caller.
            Task.Run(() =>
            {
                auditLogService.AddRequestLog(auditLogRequestInfo, userInfo);
            });
        }

        internal static string GenerateParameterString(Dictionary<string, List<KeyValuePair<string, Variant>>> Parameters)
        {
            // Keeps only each pair's Key as the value label and drops the Variant. For example,
            // Region with [("East",…),("West",…)] becomes Region → ["East","West"].
            var ParameterDic = Parameters.ToDictionary(p => p.Key
                    , p => p.Value.Select(v => (object)v.Key).ToArray());

            return GenerateParameterString(ParameterDic);
        }

        internal static string GenerateParameterString(Dictionary<string, object[]> Parameters)
        {
            // Each entry is written as "Key=(v1,v2); " with a trailing space. For example,
            // {Region:[East,West]} gives "Region=(East,West); ". An empty dictionary gives an
            // empty string, and an empty array gives "Key=(); ".
            var ParameterBuilder = new StringBuilder();
            foreach (var param in Parameters)
            {
                ParameterBuilder.Append(param.Key + "=(");
                ParameterBuilder.Append(string.Join(",", param.Value));
                ParameterBuilder.Append("); ");
            }
            return ParameterBuilder.ToString();
        }

        #endregion
    }
}
