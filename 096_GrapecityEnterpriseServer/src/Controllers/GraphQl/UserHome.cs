/*
 * Defines GraphQL mutations that set or clear the current user's home document. Each resolver
 * opens a storage session from the query context and loads the caller's UserInfo envelope through
 * UserType.GetUserInfoAsync. It then changes UserHomeDocumentId and writes the envelope back
 * through a session from Impersonate(Users.LocalAdmin), calling Update and then ApplyChanges.
 * setHomeDoc answers with the stored id, or with null and an error added to the context.
 */
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server.GraphQL;
using System.Collections.Generic;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// 设置默认的home document
    /// </summary>
    internal class SetHomeResultType : ObjectGraphType<StorageDocumentId>
    {
        public SetHomeResultType()
        {
            // Exposes the source's DocId as a string; this is the only field on the result.
            Field<StringGraphType>("documentId", resolve: x => x.Source.DocId.ToString());
        }
    }

    public class UserHomeMutations : ObjectGraphType
    {
        public UserHomeMutations()
        {
            FieldAsync<SetHomeResultType>(
                "setHomeDoc",
                "Set a document as a home document. Please notice that a home page only supports the Chinese version.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "documentId", Description = "The id of the document to be set." }),
                async context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    // A whitespace-only id such as "  " passes the non-null schema check, so it is
                    // rejected here with code 20001 and a null result.
                    if (string.IsNullOrWhiteSpace(documentId))
                    {
                        //传入的文档id参数值为空
                        context.Errors.Add(new CustomGraphQLExecutionError(20001, "{parameter} is a required parameter.", new Dictionary<string, object> { { "parameter", "documentId" } }));
                        return null;
                    }

                    var queryContext = (context.GetQueryContext() as QueryContext);

                    using var session = queryContext.GetStorageSession();

                    Envelope<UserInfo> userInfoEnv = await UserType.GetUserInfoAsync(session);
                    // A null envelope means no UserInfo was found for the caller, so code 20201 is
                    // reported and nothing is written.
                    if (userInfoEnv is null)
                    {
                        //该用户信息未正确注册
                        context.Errors.Add(new CustomGraphQLExecutionError(20201, "User is not properly registered in the system.", null));
                        return null;
                    }

                    try
                    {
                        // Only the assignment, Update and ApplyChanges sit inside the try, so only
                        // failures from this write reach the catches below.
                        using (var localSession = session.Impersonate(Users.LocalAdmin))
                        {
                            // The id is stored as given, without a separate lookup of the
                            // document; a DatabaseAccessException from the write is reported as
                            // code 20202 with the id attached.
                            userInfoEnv.Value.UserHomeDocumentId = documentId;
                            localSession.Update(userInfoEnv);
                            localSession.ApplyChanges();
                        }
                    }
                    catch (System.InvalidOperationException)
                    {
                        //个人首页已经设置过了
                        context.Errors.Add(new ExecutionError($"Home document already set for user."));
                        return null;
                    }
                    catch (DatabaseAccessException)
                    {
                        //未找到指定的文档或当前用户对指定文档无查看权限
                        context.Errors.Add(new CustomGraphQLExecutionError(20202, "Document not found (or you do not have read permissions).", new Dictionary<string, object> { { "documentId", documentId } }));
                        return null;
                    }

                    // On success the result echoes the id that was passed in.
                    return new StorageDocumentId(documentId);
                });

            FieldAsync<BooleanGraphType>(
                "clearHomeDoc",
                "Clear all documents under the home page. Notice that the home page only supports the Chinese version.",
                new QueryArguments(),
                async context =>
                {
                    var queryContext = (context.GetQueryContext() as QueryContext);
                    using var session = queryContext.GetStorageSession();
                    var userInfoEnv = await UserType.GetUserInfoAsync(session);
                    // When no UserInfo exists, nothing is written, but the mutation still returns
                    // true.
                    if (userInfoEnv != null)
                    {
                        using var localSession = session.Impersonate(Users.LocalAdmin);
                        // Clearing stores null, not an empty string.
                        userInfoEnv.Value.UserHomeDocumentId = null;
                        localSession.Update(userInfoEnv);
                        localSession.ApplyChanges();
                    }
                    return true;
                });
        }
    }
}
