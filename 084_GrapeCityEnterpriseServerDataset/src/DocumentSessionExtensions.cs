/*
 * Storage-session helpers that load documents for the current user and turn failures into plugin
 * errors. GetDatasourceAsync maps a permission failure to an access-denied error. That error
 * carries the data source title, which is read through a session impersonating LocalAdmin. Any
 * other failure becomes a not-found error. DocumentReferenceCheckerAsync loads each id as the
 * current user and separates missing ids from refused ones. It reloads the refused ones as
 * LocalAdmin so it can report them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace Grapecity.Enterprise.Server.Dataset
{
    static class DocumentSessionExtensions
    {
        public static async Task<Revision<Document>> GetDatasourceAsync(this IStorageSession session, string datasourceId, int? revision = null)
        {
            try
            {
                return await session.GetAsync<Document>(datasourceId, revision);
            }
            catch (GrapeCity.Enterprise.Storage.Facade.Exceptions.NoEntityPermissionException)
            {
                // The title is looked up as LocalAdmin because the current user has just failed to
                // read it. An exception yields an empty name, while a missing document or value
                // yields null.
                var dataSourceName = async () =>
                {
                    using (var adminSession = session.Impersonate(Users.LocalAdmin))
                    {
                        try
                        {
                            var dataSource = await adminSession.FetchAsync<Document>(datasourceId);
                            return dataSource?.Value?.Title;
                        }
                        catch { }
                        return string.Empty;
                    }
                };

                var paramValuesDict = new Dictionary<string, string>
                {
                    { "datasourceName", await dataSourceName() },
                };
                // This is thrown from inside a catch clause, so the sibling catch below does not
                // intercept it. Callers see access-denied rather than not-found.
                throw new Grapecity.Enterprise.Server.Dataset.DatasetPluginException("err_DataSourceAccessDenied", "Data source access denied.", paramValuesDict);
            }
            catch
            {
                // Any other failure, including storage errors unrelated to permissions, is
                // reported as not-found with the requested id.
                throw new Grapecity.Enterprise.Server.Dataset.DatasetPluginException("err_DataSourceNotFound", "Data source not found.",
                    new Dictionary<string, string>{
                        { "datasourceId", datasourceId }
                    });
            }
        }

        public static async Task<Revision<Document>> GetSemanticModelAsync(this IStorageSession session, SemanticModelOperation requestedOperation, StorageDocumentId semanticModelDocId)
        {
            var semanticModelDocTask = session.GetAsync<Document>(semanticModelDocId.DocId, semanticModelDocId.Revision);

            return await semanticModelDocTask;
        }

        /// <summary>
        /// 文档引用权限检查方法，用来检查sourceIds里的文档在当前登入用户是否有访问权限
        /// </summary>
        /// <param name="session">当前会话</param>
        /// <param name="sourceIds">目标文档ids</param>
        /// <param name="revision">版本号</param>
        /// <returns>返回值ValueTuple里有两个List：1，当前用户没有访问权限的文档。2，找不到的文档id。</returns>
        public static async Task<(List<Revision<Document>> nosufficientPermissionDocs, List<string> notFoundDocIds)> DocumentReferenceCheckerAsync(this IStorageSession session, List<string> sourceIds, int? revision = null)
        {
            var currentDocList = new List<Revision<Document>>();
            var documentList = new List<Revision<Document>>();
            var notFoundDocIds = new List<string>();
            foreach (var id in sourceIds)
            {
                try
                {
                    // The same revision argument is used for every id.
                    currentDocList.Add(await session.GetAsync<Document>(id, revision));
                }
                catch (EntityNotFoundException)
                {
                    notFoundDocIds.Add(id);
                }
                catch
                {
                    // Any failure other than not-found counts as a permission refusal, and the
                    // document is reloaded as LocalAdmin. If that reload fails, the exception
                    // propagates out of this method.
                    using (var adminSession = session.Impersonate(Users.LocalAdmin))
                    {
                        documentList.Add(await adminSession.GetAsync<Document>(id, revision));
                    }
                }
            }
            // A refused document is reported only when no readable document has the same Title.
            // Example: A is readable with title Sales and B is refused with title Costs, which
            // gives [B]. If B were also titled Sales, it would be dropped.
            List<Revision<Document>> nosufficientPermissionDocs = documentList.Where(doc => currentDocList.FirstOrDefault(currentDoc => doc?.Value?.Title == currentDoc?.Value?.Title) == null).ToList();
            return (nosufficientPermissionDocs, notFoundDocIds);
        }
    }
}
