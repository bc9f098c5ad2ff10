/*
 * Defines the GraphQL "WebPage" type on top of the shared document type. It claims only envelopes
 * whose document type is the web page key. Its url field is resolved by reading the document's
 * stored attachment.
 */
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.GraphQL;
using GraphQL.Types;
using GrapeCity.Enterprise.Storage.Facade;

namespace Belrovan.SharedResources.Plugin.GraphQL
{
    public class WebPageType : DocumentExtensionType
    {
        public WebPageType(IComplexGraphType documentType) : base(documentType)
        {
            Name = "WebPage";
            // IsTypeOf returns false for anything that is not an Envelope<Document>, or whose
            // Value is null, so such objects are never resolved as WebPage.
            IsTypeOf = obj =>
            {
                var envelope = obj as Envelope<Document>;
                return envelope?.Value?.DocumentType == SharedResourcesPlugin.WebPageDocType.Key;
            };

            Field<StringGraphType>("url", null, null, context =>
            {
                var queryContext = context.GetQueryContext();
                var storageSession = queryContext.StorageSession;
                var url = string.Empty;
                // The attachment is fetched by the source document's id and deserialized as a
                // WebpageAttachment. The stream is disposed before the URL is returned.
                using (var stream = storageSession.GetAttachmentContent<Document>(context.Source.Id))
                {
                    var attachments = ModelSerializer<WebpageAttachment>.Deserialize(stream);
                    url = attachments.Url;
                }

                return url;
            });
        }
    }
}
