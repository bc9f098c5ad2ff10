/*
 * Filters document and draft queries by license and defines the GraphQL mutations for publish
 * requests. LicenseDocFilter hides documents whose extension is "dst" unless the license carries
 * the board-service flag. PublishRequestMutations registers three fields: publish, doApprove and
 * doReject. Each one resolves IPublishRequestService from the query context and passes it the
 * arguments. Any OperationCanceledException accepted by DocumentDraftService.CheckErrorCode
 * becomes a CustomGraphQLExecutionError, and the field returns null.
 */
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Http;
using Belrovan.Server.License;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public partial class PortalQuery : ObjectGraphType
    {
    }

    public static class LicenseDocFilter
    {
        /// <summary>
        /// ANDs the licensed plugin bits with LicensedBoardService, so the result is zero only when
        /// that flag is missing. For example, bits that include LicensedBoardService give a nonzero
        /// result, licenseDST is false, and the query comes back unchanged.
        /// </summary>
        public static IQueryable<Envelope<Document>> ApplyExtFilter(IQueryable<Envelope<Document>> docQuery, HttpContext httpContext)
        {
            {
                var licensedPlugin = LicenseHelper.GetLicensedPlugins(httpContext);
                bool licenseDST = (licensedPlugin & LicensedPluginEnum.LicensedBoardService) == 0;
                if (licenseDST)
                {
                    // The Where is added to the IQueryable, so it runs when the caller enumerates
                    // the query. Both forms, with and without the leading dot, are excluded. The
                    // comparison is exact and case-sensitive, so a value such as ".DST" still
                    // passes.
                    return docQuery.Where(d => d.Value.FileExt != ".dst" && d.Value.FileExt != "dst");
                }

                return docQuery;
            }
        }

        public static IQueryable<Envelope<DocumentDraft>> ApplyExtFilter(IQueryable<Envelope<DocumentDraft>> docQuery, HttpContext httpContext)
        {
            {
                // Same test as the Document overload, but it reads the flags from the
                // LicensedPlugins property of GetLicenseStatus rather than from
                // GetLicensedPlugins.
                var licensedPlugin = LicenseHelper.GetLicenseStatus(httpContext);
                bool licenseDST = (licensedPlugin.LicensedPlugins & LicensedPluginEnum.LicensedBoardService) == 0;

                if (licenseDST)
                {
                    return docQuery.Where(d => d.Value.FileExt != ".dst" && d.Value.FileExt != "dst");
                }

                return docQuery;
            }
        }
    }

    /// <summary>
    /// Publish request mutations.
    /// </summary>
    public class PublishRequestMutations : ObjectGraphType
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PublishRequestMutations()
        {
            // Returns the string from service.Create. Because draftId is declared non-null,
            // GraphQL validation rejects a request without it before this resolver runs.
            Field<StringGraphType>("publish", "Request document draft approve.", new QueryArguments
             {
                 new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "draftId", Description = "Draft id." },
             },
#pragma warning disable CS8625 // 无法将 null 字面量转换为非null 的引用类型。
                 context =>
                {
                    string draftId = context.GetArgument<string>("draftId", null);
                    IQueryContext qctx = context.GetQueryContext();
                    IPublishRequestService service = qctx.Services.GetService<IPublishRequestService>();

                    try
                    {
                        return service.Create(draftId);
                    }
                    catch (OperationCanceledException ex) when (DocumentDraftService.CheckErrorCode(ex))
                    {
                        // Reached only when CheckErrorCode accepts the exception. Any other
                        // exception, including an OperationCanceledException it rejects,
                        // propagates out of the resolver. The error is recorded in context.Errors
                        // and the field resolves to null.
                        var (code, message) = DocumentDraftService.GetErrorInfo(ex);
                        context.Errors.Add(new CustomGraphQLExecutionError(code, message));
                        return null;
                    }
                }
#pragma warning restore CS8625 // 无法将 null 字面量转换为非null 的引用类型。
                 );

            // The resolver returns a (success, documentId) tuple, which DoApproveReplyType maps
            // onto output fields.
            Field<DoApproveReplyType>("doApprove", "Approve the publish request by the publishRequestId.", new QueryArguments
            {
                new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "publishRequestId", Description = "Publish request id." },
                new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "commit", Description = "Commit info." },
            },
#pragma warning disable CS8625 // 无法将 null 字面量转换为非null 的引用类型。
                context =>
            {
                string publishRequestId = context.GetArgument<string>("publishRequestId", null);
                string commit = context.GetArgument<string>("commit", null);
                IQueryContext qctx = context.GetQueryContext();
                IPublishRequestService service = qctx.Services.GetService<IPublishRequestService>();

                try
                {
                    // Unlike doReject, this resolver does not call ApplyChanges on the storage
                    // session itself.
                    return service.DoApprove(publishRequestId, commit);
                }
                catch (OperationCanceledException ex) when (DocumentDraftService.CheckErrorCode(ex))
                {
                    var (code, message) = DocumentDraftService.GetErrorInfo(ex);
                    context.Errors.Add(new CustomGraphQLExecutionError(code, message));
                    return null;
                }
            }
#pragma warning restore CS8625 // 无法将 null 字面量转换为非null 的引用类型。
            );

            Field<BooleanGraphType>("doReject", "Reject the publish request info by the publishRequestId.", new QueryArguments
            {
                new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "publishRequestId", Description = "Publish request id." },
                new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "commit", Description = "Commit info." },
            },
#pragma warning disable CS8625 // 无法将 null 字面量转换为非null 的引用类型。
                context =>
            {
                string publishRequestId = context.GetArgument<string>("publishRequestId", null);
                string commit = context.GetArgument<string>("commit", null);
                IQueryContext qctx = context.GetQueryContext();
                IPublishRequestService service = qctx.Services.GetService<IPublishRequestService>();

                try
                {
                    // Takes the same arguments as doApprove, but it returns a plain boolean rather
                    // than a reply object.
                    bool result = service.DoReject(publishRequestId, commit);

                    // Runs only after DoReject returns. If DoReject throws, ApplyChanges is
                    // skipped.
                    qctx.StorageSession.ApplyChanges();
                    return result;
                }
                catch (OperationCanceledException ex)
                    when (DocumentDraftService.CheckErrorCode(ex))
                {
                    var (code, message) = DocumentDraftService.GetErrorInfo(ex);
                    context.Errors.Add(new CustomGraphQLExecutionError(code, message));
                    // BooleanGraphType is nullable, so the client sees null together with the
                    // recorded error.
                    return null;
                }
            }
#pragma warning restore CS8625 // 无法将 null 字面量转换为非null 的引用类型。
                 );
        }
    }

    /// <summary>
    /// Exposes a bare string source as the non-null publishRequestId field.
    /// </summary>
    internal class PublishReplyType : ObjectGraphType<string>
    {
        public PublishReplyType()
        {
            Field<NonNullGraphType<StringGraphType>>("publishRequestId",
                resolve: x => x.Source);
        }
    }

    /// <summary>
    /// The tuple element names come from the generic argument, so each resolver reads
    /// Source.success or Source.documentId directly. Neither field is non-null, so either may
    /// resolve to null.
    /// </summary>
    internal class DoApproveReplyType : ObjectGraphType<(bool success, string documentId)>
    {
        public DoApproveReplyType()
        {
            Field<BooleanGraphType>("success",
                resolve: x => x.Source.success);
            Field<StringGraphType>("documentId",
                resolve: x => x.Source.documentId);
        }
    }
}
