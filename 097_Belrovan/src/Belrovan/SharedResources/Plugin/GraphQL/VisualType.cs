/*
 * Exposes visual documents (document type "visual") to GraphQL as a "Visual" type whose "info"
 * field returns the Visual record linked to the document. The resolver first checks that the
 * document exists, then looks for a Visual record whose DocumentId points to it. VisualInfoType
 * maps that record's properties to fields.
 */
using System;
using System.Linq;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GraphQL.Types;
using static Grapecity.Enterprise.Server.GraphQL.ResolveFieldContextExtension;

namespace Belrovan.SharedResources.Plugin.GraphQL;

internal class VisualType : DocumentExtensionType
{
    public VisualType(IComplexGraphType documentType) : base(documentType)
    {
        Name = "Visual";
        IsTypeOf = obj => obj is GrapeCity.Enterprise.Storage.Facade.Envelope<Document> envelope && envelope.Value?.DocumentType == "visual";
        Field<VisualInfoType>("info", resolve: (context) =>
        {
            var queryContext = context.GetQueryContext();
            var documentId = context.Source.Id;
            if (string.IsNullOrWhiteSpace(documentId))
                throw new Exception("Visual id is null or empty");
            // A missing document raises an error, whereas an existing document without a linked
            // Visual record yields null info.
            if (!queryContext.StorageSession.Query<Document>().Any(d => d.Id == documentId))
                throw new Exception($"Visual with id '{documentId}' is not found.");
            // If several Visual records share the DocumentId, only the first one the query returns
            // is used.
            var visual = queryContext.StorageSession.Query<Visual>().FirstOrDefault(x => x.Value.DocumentId == documentId);
            return visual?.Value;
        });
    }
}
internal class VisualInfoType : ObjectGraphType<Visual>
{
    public VisualInfoType()
    {
       // Name is the only field declared non-nullable; every other field may resolve to null.
       Field(expression: x => x.VisualId, nullable: true);
       Field(expression: x => x.VisualVersion, nullable: true);
       Field(expression: x => x.Name);
       Field(expression: x => x.DisplayName, nullable: true);
       Field(expression: x => x.Icon, nullable: true);
       Field(expression: x => x.IconCss, nullable: true);
       Field(expression: x => x.Configuration, nullable: true);
       Field(expression: x => x.VisualType, nullable: true);
       Field(expression: x => x.Certified, nullable: true);
       Field(expression: x => x.AuthRequired, nullable: true);
    }
}
