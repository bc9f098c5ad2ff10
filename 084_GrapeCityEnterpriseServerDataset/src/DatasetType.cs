/*
 * Extends the shared document GraphQL type into a Dataset type, which the schema picks for
 * envelopes whose document type is "dataset", and adds resolvers that fetch dataset details from
 * storage. Each resolver gets the query context from the GraphQL context and works through its
 * storage session. The indexed field reads a cached or fetched Dataset record, and
 * referenceDataSourceNames batches lookups across the whole request through a data loader. The
 * definition, expirationTime and streamingDatasetColumn fields branch on the document's file
 * extension to choose which attachment model to read.
 */
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Storage.Facade;
using GraphQL.DataLoader;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Dataset.Services;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.Enterprise.Storage.Extension;

namespace Grapecity.Enterprise.Server.Dataset
{
    class DatasetType : DocumentExtensionType
    {
        public DatasetType(IComplexGraphType documentType) : base(documentType)
        {
            Name = "Dataset";

            // Abstract-type resolution relies on this test; anything that is not an
            // Envelope<Document>, or has a null value, yields false rather than throwing.
            IsTypeOf = (obj) => (obj as Envelope<Document>)?.Value?.DocumentType == "dataset";

            Field<BooleanGraphType>()
                .Name("indexed")
                .Resolve(context =>
                {
                    var queryContext = context.GetQueryContext();
                    var storageSession = queryContext.StorageSession;
                    // The lookup is keyed by "DocId" with the document id; if nothing is found,
                    // the null-conditional chain gives null and the field reports false instead of
                    // failing.
                    var indexed = storageSession.ReadCacheOrFetch<Dataset>("DocId", context.Source.Id)?.Value.Indexed ?? false;
                    return indexed;
                });

            Field<ListGraphType<StringGraphType>>()
                .Name("referenceDataSourceNames")
                .Resolve(context =>
                {
                    var queryContext = context.GetQueryContext();
                    IDataLoaderContextAccessor accessor = context.GetQueryContext().Services.GetRequiredService<IDataLoaderContextAccessor>();
                    // The loader is registered once per data loader context under this name, and
                    // later resolutions reuse it, so the closure and the storage session it
                    // captured come from the first dataset resolved in the request; ids queued by
                    // all datasets in the result are then fetched together.
                    IDataLoader<string, IList<string>> loader = accessor.Context.GetOrAddBatchLoader<string, IList<string>>("Batch-fetch referenced datasources of dataset", async (keys, cancellationToken) =>
                    {
                        // One call covers every queued id rather than one call per dataset.
                        var datasetReferenceMap = DatasetPushService.CollectReferenceDataSource(queryContext.StorageSession, keys);
                        // Flattens the entries of each requested id and regroups them by the
                        // DatasetId they carry, keeping only the datasource names; for example
                        // keys a and b, with a mapped to entries (a, ds1) and (a, ds2) and b
                        // absent, give a → [ds1, ds2] and no entry for b.
                        var results = keys
                        .Where(id => datasetReferenceMap.ContainsKey(id))
                        .SelectMany(id => datasetReferenceMap[id])
                        .GroupBy(g => g.DatasetId)
                        .ToDictionary(
                            g => g.Key,
                            g => (IList<string>)g.Select(gg => gg.DatasourceName).ToList()
                             );

                        // The result is computed synchronously; Task.FromResult only satisfies the
                        // async delegate.
                        return await Task.FromResult(results);
                    });
                    // Returns a pending result that the loader fills when it dispatches the batch,
                    // not the list itself.
                    return loader.LoadAsync(context.Source.Id);
                });

            Field<DatasetDefinitionGraphType>("definition")
            .Description("The dataset model definition")
            .Resolve(context =>
            {
                var queryContext = context.GetQueryContext();
                // Leading dots are trimmed so that ".ext" and "ext" compare the same against the
                // constant.
                if (context.Source.Value.FileExt.TrimStart(new char[] { '.' }) == DatasetConstants.StreamingDatasetFileExtension)
                {
                    // Streaming models carry columns only, so the definition gets an empty
                    // parameter list and each field is tagged Normal with just its column name and
                    // type.
                    var streamingDataset = queryContext.StorageSession.GetAttachmentContent<Server.Storage.Document, StreamingDatasetModel>(context.Source);
                    List<QueryParameterViewModel> parameters = new List<QueryParameterViewModel>();
                    List<FieldViewModel> fields = new List<FieldViewModel>();
                    foreach (var field in streamingDataset.Columns)
                    {
                        fields.Add(new FieldViewModel()

                        {
                            Column = field.Name,
                            DataType = field.Type,
                            FieldType = "Normal",
                        });
                    }
                    return new DatasetDefinition()
                    {
                        Parameters = parameters,
                        Fields = fields
                    };
                }
                else if (context.Source.Value.FileExt.TrimStart(new char[] { '.' }) == DatasetConstants.PushDatasetFileExtension)
                {
                    // Push datasets are shaped the same way as streaming ones, reading
                    // PushDatasetModel columns instead.
                    var streamingDataset = queryContext.StorageSession.GetAttachmentContent<Server.Storage.Document, PushDatasetModel>(context.Source);
                    List<QueryParameterViewModel> parameters = new List<QueryParameterViewModel>();
                    List<FieldViewModel> fields = new List<FieldViewModel>();
                    foreach (var field in streamingDataset.Columns)
                    {
                        fields.Add(new FieldViewModel()

                        {
                            Column = field.Name,
                            DataType = field.Type,
                            FieldType = "Normal",
                        });
                    }
                    return new DatasetDefinition()
                    {
                        Parameters = parameters,
                        Fields = fields
                    };
                }
                else
                {
                    // Any other extension is treated as a query-based dataset document and
                    // converted through its view model, so parameters come from its query and
                    // fields keep every view-model property.
                    var dataset = queryContext.StorageSession.GetAttachmentContent<Server.Storage.Document, DataSetDocument>(context.Source);
                    DatasetViewModel datasetViewModel = dataset.ToViewMoel();
                    return new DatasetDefinition()
                    {
                        Parameters = datasetViewModel.Query.Parameters,
                        Fields = datasetViewModel.Fields
                    };
                }
            });

            Field<StringGraphType>().Name("expirationTime").Resolve(context =>
            {
                var queryContext = context.GetQueryContext();
                // Only documents whose trimmed extension is "sdst" read the streaming model and
                // return its residence time as is; every other document gets an empty string
                // rather than null.
                if (context.Source.Value.FileExt.TrimStart(new char[] { '.' }) == "sdst")
                {
                    var streamingDataset = queryContext.StorageSession.GetAttachmentContent<Server.Storage.Document, StreamingDatasetModel>(context.Source);
                    return streamingDataset.ResidenceTime;
                }
                else
                {
                    return "";
                }
            });
            Field<ListGraphType<ColumnType>>().Name("streamingDatasetColumn").Resolve(context =>
            {
                var queryContext = context.GetQueryContext();
                // Same "sdst" test as expirationTime; the attachment is requested again here
                // rather than shared between resolvers, and non-streaming documents return null,
                // not an empty list.
                if (context.Source.Value.FileExt.TrimStart(new char[] { '.' }) == "sdst")
                {
                    var streamingDataset = queryContext.StorageSession.GetAttachmentContent<Server.Storage.Document, StreamingDatasetModel>(context.Source);
                    return streamingDataset.Columns;
                }
                else
                {
                    return null;
                }
            });
        }

    }
}
