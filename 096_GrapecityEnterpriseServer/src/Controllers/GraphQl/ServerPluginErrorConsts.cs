/*
 * Pairs error codes with message texts for server plugin failures around documents, tags, roles,
 * user info, permissions and drafts, plus a set of string-coded upload errors. The int codes are
 * grouped by range: 200xx for documents and tags, 201xx for roles, 202xx for user info, 203xx for
 * permissions and 204xx for drafts. Upload codes are strings with an uploadErr_ prefix instead.
 * Every member is const, so its value is copied into each calling assembly at compile time, and
 * changing a value here only takes effect in callers after they are rebuilt.
 */
using Grapecity.Enterprise.Server.Storage;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Instrumentation;
using GraphQL.Types;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Storage.Facade;
using IdentityModel.Client;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using Microsoft.IdentityModel.JsonWebTokens;
using Serilog;
namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public static class ServerPluginErrorConsts
    {
        /// <summary>
        /// The underscore is a digit separator, so the value is 20001; later codes write the same
        /// kind of number without separators.
        /// </summary>
        public const int RequiredParameterMissingErrorCode = 20_001;
        /// <summary>
        /// The {parameter} placeholder is stored literally in this constant; nothing in this class
        /// fills it in.
        /// </summary>
        public const string RequiredParameterMissingErrorMessage = "{parameter} is a required parameter.";


        public const int DocumentNameExistsErrorCode = 20_002;
        public const string DocumentNameExistsErrorMessage = "Document name exists.";

        /// <summary>
        /// Code 20003 pairs with a message saying the document cannot be duplicated because access
        /// is denied.
        /// </summary>
        public const int DocumentAccessDeniedErrorCode = 20_003;
        public const string DocumentAccessDeniedErrorMessage = "Access denied, the document can not be duplicated.";

        public const int NoEntityPermissionErrorCode= 20_004;
        public const string NoEntityPermissionErrorMessage = "Entity not found.";

        public const int ExceedLicenseCountErrorCode = 20005;
        public const string ExceedLicenseCountErrorMessage = "Document exceed license limit.";

        public const int DocumentNotFoundErrorCode = 20006;
        public const string DocumentNotFoundErrorMessage = "Document not found.";

        /// <summary>
        /// Code 20007 covers a document type that is unknown or not registered.
        /// </summary>
        public const int UnknwonDocumentTypeErrorCode = 20007;
        public const string UnknwonDocumentTypeErrorMessage = "unknown/unregistered document Type.";

        public const int DocumentUsedByOtherDocumentsErrorCode = 20008;
        public const string DocumentUsedByOtherDocumentsErrorMessage = "The document is referenced by other document.";

        public const int NoEntityPermissionToRenameErrorCode = 20009;
        public const string NoEntityPermissionToRenameErrorMessage = "No permission to rename the document.";

        public const int RemoveDefaultThemeErrorCode = 20010;
        public const string RemoveDefaultThemeErrorMessage = "Default document theme can not be deleted.";

        public const int NoPermissionErrorCode = 20011;
        public const string  NoPermissionErrorMessage = "Document with title is denied.";

        public const int  RemoveBuiltInDocumentErrorCode = 20012;
        public const string RemoveBuiltInDocumentErrorMessage= "Built-in document can not be deleted.";

        public const int UpdateDocumentDescriptionErrorCode = 20013;
        /// <summary>
        /// The message names no specific permission and tells the user to contact an administrator
        /// instead.
        /// </summary>
        public const string UpdateDocumentDescriptionErrorMessage = "Update document description failed. You do not have sufficient permissions on this document to perform the action. Please contact your administrator in case you feel this is incorrect.";
        
        public const int InvalidDocumentNameErrorCode = 20014;
        /// <summary>
        /// In the source, \\ is one backslash and \" is a plain double quote, so users see a single
        /// backslash and a quote among the restricted symbols, along with the rule against a
        /// leading dot.
        /// </summary>
        public const string InvalidDocumentNameErrorMessage = "Invalid document name. Document name can not be empty and please do not use restricted symbols < > \\ : ? * / | \" and do not use . (dot) as the first symbol in the document name.";
        /// <summary>
        /// From here on, 20025 and up appear before 20015, so the listing is not in numeric order;
        /// only the value identifies an error.
        /// </summary>
        public const int UnknownDeleteErrorCode = 20025;
        public const string UnknownDeleteErrorMessage = "Unknown error";

        public const int DuplicateDocumentErrorCode = 20026;
        public const string DuplicateDocumentErrorMessage = "The document can not be duplicated.";
        public const int InvalidDocumentTypeErrorCode = 20027;
        public const string InvalidDocumentTypeErrorMessage = "Invalid document type.";

        /// <summary>
        /// The message bars any tag name whose first character is a dollar sign.
        /// </summary>
        public const int InvalidTagNameErrorCode = 20015;
        public const string InvalidTagNameErrorMessage = "TagName cannot start with \"$\"";

        public const int TagNotFoundErrorCode = 20016;
        public const string TagNotFoundErrorMessage = "Tag with the id not found.";

        public const int TagNameExistsErrorCode = 20017;
        /// <summary>
        /// The tag messages use single-brace placeholders such as {name}, {urlName} and {order},
        /// unlike the doubled braces in the upload messages below.
        /// </summary>
        public const string TagNameExistsErrorMessage = "Tag with the name '{name}' already exists.";

        public const int TagUrlNameExistsErrorCode = 20018;
        public const string TagUrlNameExistsErrorMessage = "Tag with the url '{urlName}' already exists.";

        public const int TagOrderExistsErrorCode = 20019;
        public const string TagOrderExistsErrorMessage = "Tag with the order '{order}' already exists.";

        /// <summary>
        /// Reported when fromTagId equals toTagId.
        /// </summary>
        public const int TagIdSameErrorCode = 20020;
        public const string TagIdSameErrorMessage = "fromTagId cannot same as toTagId.";

        /// <summary>
        /// By its message, a null toTagId is refused only when updateParent is false.
        /// </summary>
        public const int ToTagIdIsNullErrorCode = 20021;
        public const string ToTagIdIsNullErrorMessage = "'toTagId' cannot be null when 'updateParent' is false.";

        public const int AddTagDocNotFoundErrorCode = 20027;
        public const string AddTagDocNotFoundErrorMessage = "Document not found.";

        public const int AddTagTagNotFoundErrorCode = 20028;
        public const string AddTagTagNotFoundErrorMessage = "Tag not found.";

        /// <summary>
        /// Used when a tag takes a name reserved by the system; {name} marks where that name goes.
        /// </summary>
        public const int SystemReservedTagErrorCode = 20029;
        public const string SystemReservedTagErrorMessage = "Can not use system reserved tag name '{name}'.";
 
        public const int TagOrganizationIdInvalidErrorCode = 20030;
        public const string TagOrganizationIdInvalidErrorMessage = "Organization id is invalid.";
            
        
        /// <summary>
        /// Role errors open the 201xx range.
        /// </summary>
        public const int AddRoleErrorCode = 20101;
        public const string AddRoleErrorMessage = "Add role failed.";

        public const int DeleteRoleErrorCode = 20102;
        public const string DeleteRoleErrorMessage = "Delete role failed.";

        /// <summary>
        /// User info errors use the 202xx range.
        /// </summary>
        public const int UserInfoNotFoundErrorCode = 20201;
        public const string UserInfoNotFoundErrorMessage = "User is not properly registered in the system.";

        public const int UserInfoUpdateFailedErrorCode = 20202;
        public const string UserInfoUpdateFailedErrorMessage = "Document not found (or you do not have read permissions).";

        /// <summary>
        /// 20301 is a general permission failure, separate from the per-document permission codes
        /// above.
        /// </summary>
        public const int NoSufficientPermissionsErrorCode = 20301;
        public const string NoSufficientPermissionsErrorMessage = "You do not have sufficient permissions to do this operation.";
        
        /// <summary>
        /// Draft-related codes occupy the 204xx range.
        /// </summary>
        public const int DeleteDraftErrorCode = 20401;
        /// <summary>
        /// 20402 reports a draft that is pending approval.
        /// </summary>
        public const int DraftIsApprovalErrorCode = 20402;
        public const string DraftIsApprovalErrorMessage = "The document is pending approval.";
        /// <summary>
        /// 20403 reports that the draft feature is switched off.
        /// </summary>
        public const int DraftIsDisabledErrorCode = 20403;
        public const string DraftIsDisabledErrorMessage = "the document draft feature has been disabled";
        /// <summary>
        /// Upload errors use string codes from uploadErr_10016 to uploadErr_10024 rather than int
        /// codes.
        /// </summary>
        public const string FileExistsErrorCode = "uploadErr_10016";
        /// <summary>
        /// The braces are doubled, and because this is a plain const string rather than a format or
        /// interpolated string, the value keeps {{filename}} with both pairs.
        /// </summary>
        public const string FileExistErrorMessage = "File with name {{filename}} already exists in current session";
        public const string FileIsBeingUplaodErrorCode = "uploadErr_10017";
        /// <summary>
        /// Reported when a switch to chunked upload is requested for a file that is already being
        /// uploaded as a stream.
        /// </summary>
        public const string FileIsBeingUplaodErrorMessage = "Unable to switch to chunked upload mode, file is already being uploaded by stream";
        public const string TemporaryFileIsNotProviderdErrorCode = "uploadErr_10018";
        public const string TemporaryFileIsNotProviderdErrorMessage = "Path to folder for temporary files is not provided!";
        public const string AttributeIsNullErrorCode = "uploadErr_10019";
        /// <summary>
        /// {{attributeName}} also keeps its doubled braces literally in this constant.
        /// </summary>
        public const string AttributeIsNullErrorMessage = "{{attributeName}} is null";
        public const string FileNameIsEmptyErrorCode = "uploadErr_10020";
        public const string FileNameIsEmptyErrorMessage = "Empty file name!";
        public const string FileContentIsEmptyErrorCode = "uploadErr_10021";
        public const string FileContentIsEmptyErrorMessage = "Empty file content!";
        public const string FileIdIsEmptyErrorCode = "uploadErr_10022";
        public const string FileIdIsEmptyErrorMessage = "Empty file id!";
        public const string UploadSessionIdIsEmptyErrorCode = "uploadErr_10023";
        public const string UploadSessionIdIsEmptyErrorMessage = "Empty upload session id!";
        /// <summary>
        /// Last upload code, 10024, for an upload file that does not exist.
        /// </summary>
        public const string FileDoesNotExistErrorCode = "uploadErr_10024";
        public const string FileDoesNotExistErrorMessage = "Upload file does not exist.";
    }
}
