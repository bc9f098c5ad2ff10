/*
 * Manages push-dataset records in storage. Each dataset is a Document whose attachment holds a
 * PushDatasetModel with the columns and the push token, plus optional DocumentTag links. Every
 * method works on the caller's session. Adding, deleting and updating stage their changes and then
 * commit them with ApplyChangesAsync at the end. The read method only fetches data.
 */
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    public class PushDatasetService : IPushDatasetService
    {
        private readonly ILogger _logger;

        public PushDatasetService(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory?.CreateLogger<PushDatasetService>() ?? new NullLogger<PushDatasetService>();
        }

        public async Task<string> AddDatasetAsync(IStorageSession session, AddPushDatasetRequestModel model)
        {
            var doc = new Document
            {
                Title = model.Name,
                Description = model.Description,
                FileExt = DatasetConstants.PushDatasetFileExtension,
                DocumentType = DatasetConstants.DocumentType
            };
            var dataset = new PushDatasetModel()
            {
                Columns = model.Columns,
                PushDataToken = model.PushDataToken
            };

            // The attachment is uploaded first, because adding the document needs the attachment
            // id.
            var attachmentId = await session.UploadAttachmentAsync<Document, PushDatasetModel>(dataset);
            var docEnv =
                await session.AddAsync(doc, attachmentId, model.Comment);
            var tags = model.tagIds;
            // One DocumentTag is added per tag id, so a repeated id gives repeated links. A null
            // or empty list adds no tags.
            if (tags != null && tags.Any())
            {
                foreach (var tag in tags)
                {
                    var docTag = new DocumentTag { DocumentId = docEnv.Id, TagId = tag };
                    await session.AddAsync(docTag, null, null);
                }
            }

            await session.ApplyChangesAsync();
            return docEnv.Id;
        }

        public async Task DeleteDatasetAsync(IStorageSession session, string datasetId)
        {
            await session.DeleteAsync<Document>(datasetId);
            // The tag links are found by document id and deleted one by one, in the same session
            // as the document.
            var documentTags = await session.Query<DocumentTag>().Where(item => item.Value.DocumentId == datasetId).AsAsync(session).ToListAsync();
            foreach (var documentTag in documentTags)
            {
                await session.DeleteAsync<DocumentTag>(documentTag.Id);
            }

            await session.ApplyChangesAsync();
        }

        public async Task<PushDatasetModel> GetPushDatasetAsync(IStorageSession session, string id)
        {
            // Loads the document first, then fetches the model through the document's
            // AttachmentId.
            var attachment = await session
                .GetAsync<Document>(id);

            var pushDatasetModel = await session
                .GetAttachmentContentByIdAsync<Document, PushDatasetModel>(attachment.AttachmentId);
            return pushDatasetModel;
        }

        public async Task<Envelope<Server.Storage.Document>> UpdateDatasetAsync(IStorageSession session, UpdatePushDatasetRequestModel model)
        {
            var doc = await session.GetAsync<Document>(model.DatasetId);
            doc.Value.Title = model.Name;
            doc.Value.Description = model.Description;
            doc.Value.FileExt = DatasetConstants.PushDatasetFileExtension;
            doc.Value.DocumentType = DatasetConstants.DocumentType;
            var dataset = new PushDatasetModel()
            {
                Columns = model.Columns,
                PushDataToken = model.PushDataToken
            };
            // Every update uploads a new attachment built from the request's columns and token,
            // and points the document at it. The whole model is replaced, not merged.
            var attachmentId = await session.UploadAttachmentAsync<Document, PushDatasetModel>(dataset);
            var docEnv = await session
                .UpdateAsync(model.DatasetId, doc.Value, attachmentId, model.Comment, true);
            await session.ApplyChangesAsync();
            return docEnv;
        }
        
    }
}
