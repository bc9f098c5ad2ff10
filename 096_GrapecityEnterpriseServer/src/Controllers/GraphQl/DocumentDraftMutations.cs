/*
 * Registers the GraphQL mutation field deleteDocDraft, which deletes a document draft by id
 * through the request's IDocumentDraftService and then commits the storage session. The field
 * returns true on success. Failures do not propagate: every caught exception becomes a
 * CustomGraphQLExecutionError added to context.Errors, and the field returns false.
 */
using Grapecity.Enterprise.Server.GraphQL;
using GraphQL;
using GraphQL.Types;
using Microsoft.Extensions.DependencyInjection;
using Grapecity.Enterprise.Server.Services;
using System;


namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// GraphQL 文档草稿数据变更.
    /// </summary>
    public class DocumentDraftMutations : ObjectGraphType
    {
        /// <summary>
        /// 构造函数.
        /// </summary>
        public DocumentDraftMutations()
        {
            this.Field<BooleanGraphType>(
                "deleteDocDraft",
                "Delete document draft by draft id.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>()
                    {
                        Name = "draftId",
                        Description = "Draft id.",
                    }),
                context =>
                {
                    var draftId = context.GetArgument<string>("draftId");
                    // The raw argument is normalized by Storage.DocumentDraft.ParseId, and the
                    // service receives only the parsed id.
                    draftId = Storage.DocumentDraft.ParseId(draftId);

                    var queryContext = context.GetQueryContext();
                    var provider=queryContext.Services;
                    // The service comes from the query context's provider, not from constructor
                    // injection.
                    var service=provider.GetService<IDocumentDraftService>();
                    try
                    {
                        service.Delete(draftId);
                        // Changes are committed only after Delete returns; if Delete throws, this
                        // line is skipped.
                        queryContext.StorageSession.ApplyChanges();

                        return true;
                    }
                    catch (OperationCanceledException ex) when (DocumentDraftService.CheckErrorCode(ex, "ErrorCode"))
                    {
                        // Only cancellations that pass the ErrorCode filter reach here; any other
                        // OperationCanceledException falls through to the generic handler.
                        var (code, msg) = DocumentDraftService.GetErrorInfo(ex, "ErrorCode", "ErrorMessage");
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            code,
                            msg));
                        return false;
                    }
                    // 捕捉自定义异常,异常处理后有错误产生。 
                    catch (CustomGraphQLExecutionError ex)
                    {
                        // Only the code is kept; the message is replaced with an empty string.
                        context.Errors.Add(new CustomGraphQLExecutionError(ex.Code, ""));
                        return false;
                    }
                    // 未经异常处理
                    catch (Exception)
                    {
                        // Any other failure maps to the fixed code 20401 with no message.
                        context.Errors.Add(new CustomGraphQLExecutionError(20401, ""));
                        return false;
                    }
                }
                );
        }
    }
}
