/*
 * Persists streaming dataset definitions through an IStorageSession as documents that carry an
 * attachment. The attachment is a StreamingDatasetModel with the columns, residence time and push
 * token. Adding and updating both upload a fresh attachment before writing the document, and
 * nothing is stored until ApplyChangesAsync. GetAllStreamingDatasetDataAsync reads the live rows
 * from the in-memory table "table-{id}". Only rows inserted within the residence time are
 * returned, relabelled with the model's column names.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Extension;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;

namespace Grapecity.Enterprise.Server.Services
{
    public class StreamingDatasetService : IStreamingDatasetService
    {
        public async Task<StreamingDatasetModel> GetStreamingDatasetAsync(IStorageSession session, string id)
        {
            StreamingDatasetModel? stream = await session.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, StreamingDatasetModel>(id);
            return stream;
        }

        public async Task<string> AddDatasetAsync(IStorageSession session, AddStreamingDatasetRequestModel model, string? specifiedNewDatasetId = null)
        {
            var doc = new Grapecity.Enterprise.Server.Storage.Document()
            {
                Title = model.Name,
                Description = model.Description,
                FileExt = DatasetConstants.StreamingDatasetFileExtension,
                DocumentType = DatasetConstants.DocumentType,
            };

            var dataset = new StreamingDatasetModel()
            {
                Columns = model.Columns,
                ResidenceTime = model.ResidenceTime,
                PushDataToken = model.PushDataToken,
                ResidenceTimeUnit = model.ResidenceTimeUnit,
            };
            // The attachment is uploaded first so that its id can be linked to the document in the
            // following AddAsync.
            var attachmentId = await session.UploadAttachmentAsync<Grapecity.Enterprise.Server.Storage.Document, StreamingDatasetModel>(dataset);
            // A caller-supplied id takes precedence; otherwise a new GUID string becomes the
            // dataset id.
            var newDatasetId = specifiedNewDatasetId ?? Guid.NewGuid().ToString();
            Envelope<Grapecity.Enterprise.Server.Storage.Document> docEnv = await session.AddAsync(newDatasetId, doc, attachmentId, model.Comment);
            var tags = model.tagIds;
            if (tags != null && tags.Any())
            {
                // Each tag id becomes a separate DocumentTag row that links the new document to
                // the tag.
                foreach (var tag in tags)
                {
                    var docTag = new DocumentTag()
                    {
                        DocumentId = docEnv.Id,
                        TagId = tag,
                    };
                    await session.AddAsync(docTag);
                }
            }

            // The document, its attachment link and the tags are only persisted by this call.
            await session.ApplyChangesAsync();
            return docEnv.Id;
        }

        public async Task<Envelope<Grapecity.Enterprise.Server.Storage.Document>> UpdateDatasetAsync(IStorageSession session, UpdateStreamingDatasetRequestModel model)
        {
            var envDoc = await session.FetchAsync<Grapecity.Enterprise.Server.Storage.Document>(model.DatasetId);
            if (envDoc == null)
            {
                throw new EntityNotFoundException<Grapecity.Enterprise.Server.Storage.Document>(model.DatasetId);
            }

            Grapecity.Enterprise.Server.Storage.Document doc = envDoc.Value;
            doc.Title = model.Name;
            doc.Description = model.Description;
            // The extension and document type are reset on every update, whatever the stored
            // document had.
            doc.FileExt = DatasetConstants.StreamingDatasetFileExtension;
            doc.DocumentType = DatasetConstants.DocumentType;
            var dataset = new StreamingDatasetModel()
            {
                Columns = model.Columns,
                ResidenceTime = model.ResidenceTime,
                PushDataToken = model.PushDataToken,
                ResidenceTimeUnit = model.ResidenceTimeUnit,
            };
            // Every update uploads a whole new attachment rather than editing the old one.
            var attachmentId = await session.UploadAttachmentAsync<Grapecity.Enterprise.Server.Storage.Document, StreamingDatasetModel>(dataset);
            Envelope<Grapecity.Enterprise.Server.Storage.Document> docEnv = await session.UpdateAsync(model.DatasetId, doc, attachmentId, model.Comment, true);

            await session.ApplyChangesAsync();
            return docEnv;
        }

        public async Task<(List<IEnumerable<object>>, List<ColDefinition>)> GetAllStreamingDatasetDataAsync(string datasetId,
            StreamingDatasetModel streamingDatasetModel,
            IDatabaseOperationService databaseOperationService, int rowCount = 0)
        {
            // ResidenceTime is subtracted as is, in the same unit as GetCurrentMillis. For
            // example, a current value of 1,000,000 with ResidenceTime 60,000 keeps rows whose
            // insert_time is above 940,000.
            var expirationTime = Dataset.Utils.Utils.GetCurrentMillis() - streamingDatasetModel.ResidenceTime;
            // Single quotes are doubled because the id sits inside a quoted identifier, so "a'b"
            // becomes 'table-a''b'.
            var escapedDatasetId = datasetId?.Replace("'", "''");
            var querySql = $"select * from 'table-{escapedDatasetId}' where insert_time > {expirationTime}";
            // A rowCount of zero or less means no limit is added.
            if (rowCount > 0) querySql += $" limit {rowCount}";
            using var dataResult = await databaseOperationService.ExecuteQuerySqlAsync(querySql,null);
            var fields = new List<ColDefinition>();
            for (int i = 0; i < dataResult.FieldCount; i++)
            {
                var dbColumnName = dataResult.GetName(i);
                // insert_time is internal bookkeeping and is left out of the returned fields.
                if ("insert_time" == dbColumnName)
                {
                    continue;
                }
                // The database column name is mapped back to the model column to obtain its
                // display name and type. The "!" asserts that every other result column exists in
                // the model.
                var column = streamingDatasetModel.Columns.FirstOrDefault(item => item.DbColumnName == dbColumnName)!;
                fields.Add(new ColDefinition() { Name = column.Name, DataType = column.Type });
            }
            var rows = new List<IEnumerable<object>>();
            while (dataResult.Read())
            {
                var row = new List<object>();
                // FieldCount - 1 values are read, which drops the last column. This assumes
                // insert_time is the last column, so each row lines up with the fields list.
                for (int j = 0; j < dataResult.FieldCount - 1; j++)
                {
                    var val = dataResult.GetValue(j);
                    row.Add(val);
                }
                rows.Add(row);
            }

            return (rows, fields);
        }
    }
}
