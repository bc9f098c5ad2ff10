/*
 * Defines a GraphQL query type whose "datasets" field lists dataset documents, optionally narrowed
 * to those the caller can run. The resolver joins stored documents to dataset records in the
 * request's storage session and keeps only the dataset document type. When the check is asked for
 * and the user is not a super user, it opens a separate execute session for the same user. It then
 * keeps only datasets that have references, all of which resolve to documents visible in that
 * session. Each result becomes a DatasetInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DatasetQuery : ObjectGraphType
    {
        public DatasetQuery()
        {
            Name = "DatasetQuery";

            Field<ListGraphType<DatasetInfoGraphType>>(
                "datasets",
                "Check the current user's permission on dataset document. " +
                "Dataset is a collection consisting of data from a datasource. " +
                "User defines various data conditions by creating a dataset to provider analysis models and services for subsequent data analysis. ",
                arguments: new QueryArguments(
                    new QueryArgument<BooleanGraphType>
                    {
                        Name = "checkExecutePermission",
                        Description = "Whether to check the execution permission."
                    }),
                resolve: context =>
                {
                    // A missing or null argument is treated as false, so by default no permission
                    // filtering happens.
                    var checkExecutePermission = context.GetArgument<bool?>("checkExecutePermission") ?? false;
                    var queryContext = context.GetQueryContext();
                    var storageSessionFactory = queryContext.Services.GetService<IStorageSessionFactory>();
                    var storageSession = queryContext.StorageSession;

                    var allDocuments = storageSession.Query<Storage.Document>();
                    var datasets = storageSession.Query<Dataset>();
                    // Inner join on the document id, so documents without a dataset record and
                    // dataset records without a document are both dropped.
                    var allDatasetDocuments = allDocuments
                        .Join(datasets, doc => doc.Id, de => de.Value.DocId, (doc, de) => new {doc, de})
                        .Where(h => h.doc.Value.DocumentType == DatasetConstants.DocumentType);
                    // ToList runs the storage query now, so the later Where filters in memory and
                    // never sends a second query to the store.
                    var query = allDatasetDocuments.Select(h => new
                    {
                        h.doc.Id,
                        Name = h.doc.Value.Title,
                        h.de.Value.Indexed,
                        h.doc.Version,
                        h.de.Value.IsMultiTenant,
                        SupportIncrementalUpdate = h.de.Value.SupportIncreUpdate
                    }).ToList().AsEnumerable();

                    // Super users skip the check and see every dataset even when the argument is
                    // true.
                    if (checkExecutePermission && !storageSession.CurrentUser.IsSuperUser())
                    {
                        // The execute session is disposed at the end of this block, so everything
                        // read from it must be materialized before then.
                        using var executeSession = storageSessionFactory.OpenExecuteSession(storageSession.CurrentUser);
                        // Id and version are joined into one string so each reference can be
                        // matched with a single set lookup.
                        var datasetIdVersions = new HashSet<string>(query.Select(d => d.Id + d.Version).ToList());
                        var allDocumentReferences = executeSession.Query<DocumentReference>()
                            .Where(r => datasetIdVersions.Contains(r.Value.DocumentId + r.Value.DocumentVersion));

                        var documents = executeSession.Query<Storage.Document>();

                        // GroupJoin plus DefaultIfEmpty acts as a left outer join: a reference
                        // whose target document is not visible in the execute session still yields
                        // one row, with Found false.
                        var datasetDatasources = allDocumentReferences
                            .GroupJoin(documents, dr => new {Id = dr.Value.RefId, Version = dr.Value.RefVersion}, ds => new {ds.Id, ds.Version}, (dr, datasources) => new {dr = dr, datasources = datasources})
                            .SelectMany(h => h.datasources.DefaultIfEmpty(), (h, datasource) => new
                            {
                                h.dr.Value.DocumentId,
                                h.dr.Value.DocumentVersion,
                                Found = datasource != null
                            });

                        // A dataset is allowed only if all its references were found; for example,
                        // references to A (found) and B (not found) give false.
                        var datasourcePermissionDict = datasetDatasources
                            .ToList()
                            .GroupBy(a => new {a.DocumentId, a.DocumentVersion}, a => a.Found)
                            .ToDictionary(g => (g.Key.DocumentId, g.Key.DocumentVersion),
                                g => g.All(gg => gg));

                        // A dataset with no references gets no dictionary entry, so TryGetValue
                        // fails and the dataset is excluded.
                        query = query.Where(d => datasourcePermissionDict.TryGetValue((d.Id, d.Version), out var b) && b);
                    }

                    // Version is used only for matching and is not copied into the returned
                    // DatasetInfo.
                    return query.Select(d => new DatasetInfo
                    {
                        Id = d.Id,
                        Name = d.Name,
                        Indexed = d.Indexed,
                        IsMultiTenant = d.IsMultiTenant,
                        SupportIncrementalUpdate = d.SupportIncrementalUpdate
                    }).ToList();
                }
            );
        }
    }
}
