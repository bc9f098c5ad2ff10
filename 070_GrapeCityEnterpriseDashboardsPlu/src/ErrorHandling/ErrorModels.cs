/*
 * Turns plugin and analysis-service failures into ErrorModel instances that carry a plugin error
 * code and a Context of named values describing the failure. Simple models set a fixed code in
 * their constructor. The analysis-service, manager and draft models translate a foreign numeric
 * code through a static lookup table, falling back to 200000 for unlisted codes, and then add
 * Context entries chosen by the resolved code. NotPermittedException and DocumentNotFoundException
 * carry a document id, name and type, which their FromException factories copy into the matching
 * model's Context.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Dashboards.Core.ErrorHandling;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ErrorHandling
{
    public class ModelInvalidErrorModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        public ModelInvalidErrorModel(string parameter) : base()
        {
            ErrorCode = 200001;
            // The offending parameter is stored under the key "Invalid Parameter", which contains
            // a space, unlike every other Context key in this file.
            Context.Add("Invalid Parameter", parameter);
        }
    }

    public class NotFoundErrorModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        public NotFoundErrorModel(string docId, string documentName, DocumentType type) : base()
        {
            ErrorCode = 200002;
            Context.Add("DocumentId", docId);
            Context.Add("DocumentName", documentName);
            Context.Add("DocumentType", type);
        }

        /// <summary>
        /// Maps the exception's DocumentId, DocumentName and DocumentType one-to-one onto the
        /// constructor's three Context entries.
        /// </summary>
        public static NotFoundErrorModel FromException(DocumentNotFoundException e)
        {
            return new NotFoundErrorModel(e.DocumentId, e.DocumentName, e.DocumentType);
        }
    }

    public class DocumentExistErrorModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        public DocumentExistErrorModel(string title) : base()
        {
            ErrorCode = 200101;
            Context.Add("Title", title);
        }
    }

    public class UnauthorizedErrorModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        public UnauthorizedErrorModel(string docId, string documentName, DocumentType type) : base()
        {
            ErrorCode = 200201;
            Context.Add("DocumentId", docId);
            Context.Add("DocumentName", documentName);
            Context.Add("DocumentType", type);
        }

        public static UnauthorizedErrorModel FromException(NotPermittedException e)
        {
            return new UnauthorizedErrorModel(e.DocumentId, e.DocumentName, e.DocumentType);
        }
    }

    public class DocumentCountExceededErrorModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        public DocumentCountExceededErrorModel() : base()
        {
            this.ErrorCode = 200102;
        }
    }

    public class InvalidLicenseErrorModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        public InvalidLicenseErrorModel() : base()
        {
            this.ErrorCode = 200003;
        }
    }

    public class AnalysisServiceErrorModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        /// <summary>
        /// Keys are analysis-service error codes and values are the plugin codes reported instead.
        /// Two source codes, 78010 and 79011, share 200214, and codes missing from the table become
        /// 200000 in the constructor.
        /// </summary>
        public static Dictionary<int, int> ErrorCodeMapping = new Dictionary<int, int>
        {
            { 78007, 200220 },
            { 78008, 200221 },
            { 78009, 200222 },
            { 78010, 200214 },
            { 78011, 200223 },
            { 78021, 200229 },
            { 78022, 200228 },
            { 79001, 200211 },
            { 79003, 200212 },
            { 79004, 200213 },
            { 79005, 200225 },
            { 79006, 200226 },
            { 79007, 200227 },
            { 79011, 200214 },
            { 79015, 200215 },
            { 79016, 200216 },
            { 79017, 200217 },
            { 79018, 200218 },
        };

        /// <summary>
        /// The switch runs on the resolved plugin code, not on e.ErrorCode, to decide which e.Data
        /// entries go into Context. For example, e.ErrorCode 79003 maps to 200212. DatasetId is
        /// then copied from e.Data, and if a helper is given and the id is non-empty, a DatasetName
        /// is added too. Unmapped codes end at 200000 and add nothing.
        /// </summary>
        public AnalysisServiceErrorModel(AnalysisServiceException e, PermissionHelper _permissionHelper) : base()
        {
            if (ErrorCodeMapping.ContainsKey(e.ErrorCode))
            {
                ErrorCode = ErrorCodeMapping[e.ErrorCode];
            }
            else
            {
                ErrorCode = 200000;
            }

            switch (ErrorCode)
            {
                case 200212:
                case 200213:
                    // The null-conditional operator keeps a missing DatasetId entry from throwing:
                    // the null id is still added to Context, but the name lookup below is skipped.
                    var id = e.Data["DatasetId"]?.ToString();
                    Context.Add("DatasetId", id);
                    if (_permissionHelper != null && !string.IsNullOrEmpty(id))
                    {
                        // Item1 of the document info is used as the name. An empty name falls back
                        // to the id, so DatasetName is not blank whenever it is added.
                        var name = _permissionHelper.GetDocumentInfo(id).Item1;
                        Context.Add("DatasetName", string.IsNullOrEmpty(name) ? id : name);
                    }
                    break;
                case 200214:
                    // The value comes from the MaxQueryDataRows entry but is exposed under the
                    // MaxAggDataPoints key.
                    Context.Add("MaxAggDataPoints", e.Data["MaxQueryDataRows"]);
                    break;
                case 200215:
                case 200216:
                    Context.Add("Property", e.Data["Property"]);
                    break;
                case 200217:
                case 200218:
                    Context.Add("Parameter", e.Data["Parameter"]);
                    Context.Add("DataType", e.Data["DataType"]);
                    break;
                case 200223:
                    Context.Add("ContextName", e.Data["ContextName"]);
                    Context.Add("ContextType", e.Data["ContextType"]);
                    break;
                default: break;
            }
        }
    }
    public class CotManagerExceptionModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        /// <summary>
        /// Only manager code 10144 is recognised, so every other value becomes 200000.
        /// </summary>
        public static Dictionary<int, int> ErrorCodeMapping = new Dictionary<int, int>
        {
            {10144, 200224},
        };

        /// <summary>
        /// The dataset id comes in as an argument rather than from ex.Data. For 200224 it is added
        /// to Context even when empty, and only the name lookup is skipped.
        /// </summary>
        public CotManagerExceptionModel(Exception ex, string datasetId, PermissionHelper _permissionHelper) : base()
        {
            // Precondition: ex.Data must hold a boxed int under "_errorCode", because this
            // unboxing cast accepts no other type.
            var value = (int)ex.Data["_errorCode"];
            if (ErrorCodeMapping.ContainsKey(value))
            {
                ErrorCode = ErrorCodeMapping[value];
            }
            else
            {
                ErrorCode = 200000;
            }

            switch (ErrorCode)
            {
                case 200224:
                    Context.Add("DatasetId", datasetId);
                    if (_permissionHelper != null && !string.IsNullOrEmpty(datasetId))
                    {
                        var name = _permissionHelper.GetDocumentInfo(datasetId).Item1;
                        Context.Add("DatasetName", string.IsNullOrEmpty(name) ? datasetId : name);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public class DraftErrorModel : GrapeCity.Enterprise.Dashboards.Core.ErrorHandling.ErrorModel
    {
        /// <summary>
        /// Draft codes 20402 and 20403 map to 200103 and 200104. Anything else, including the -1
        /// produced for an unparsable code, maps to 200000.
        /// </summary>
        static Dictionary<int, int> ErrorCodeMapping = new Dictionary<int, int>
        {
            {20402, 200103},
            {20403, 200104},
        };
        /// <summary>
        /// Call this before FromException, which reads ex.Data["ErrorCode"] without checking that
        /// the entry exists. It returns false for a null exception or null Data.
        /// </summary>
        public static bool CheckErrorCode(OperationCanceledException ex)
        {
            if (ex == null || ex.Data == null) return false;
            return ex.Data.Contains("ErrorCode");
        }
        public static DraftErrorModel FromException(OperationCanceledException ex)
        {
            // A message stored in Data takes precedence over the exception's own Message.
            var errorMessage = ex.Data.Contains("ErrorMessage") ? ex.Data["ErrorMessage"].ToString() : ex.Message;
            int errCode;
            // The code is parsed from its string form, so a boxed int and a numeric string both
            // work, and a value such as "abc" becomes -1.
            var errorCode = int.TryParse(ex.Data["ErrorCode"].ToString(), out errCode) ? errCode : -1;
            
            return new DraftErrorModel(errorCode, errorMessage);
        }

        public DraftErrorModel(int errorCode, string errorMessage) : base()
        {
            if (ErrorCodeMapping.ContainsKey(errorCode))
            {
                ErrorCode = ErrorCodeMapping[errorCode];
            }
            else
            {
                ErrorCode = 200000;
            }
            ErrorMessage = errorMessage;
        }
    }

    public class KnownErrorException : Exception
    {
        public int ErrorCode { get; set; }

        public KnownErrorException(int errorCode) : this(errorCode, string.Empty)
        {
        }

        public KnownErrorException(int errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// Holds the document the caller was denied access to. UnauthorizedErrorModel.FromException
    /// reads these three properties, and the base Exception is built without a message.
    /// </summary>
    public class NotPermittedException : Exception
    {
        public string DocumentId { get; set; }

        public string DocumentName { get; set; }

        public DocumentType DocumentType { get; set; }
        
        public NotPermittedException(string documentId, string documentName, DocumentType type)
        {
            this.DocumentId = documentId;
            this.DocumentName = documentName;
            this.DocumentType = type;
        }
    }

    public class DocumentNotFoundException : Exception
    {
        public string DocumentId { get; set; }

        public string DocumentName { get; set; }

        public DocumentType DocumentType { get; set; }

        public DocumentNotFoundException(string documentId, string documentName, DocumentType type)
        {
            this.DocumentId = documentId;
            this.DocumentName = documentName;
            this.DocumentType = type;
        }
    }
}
