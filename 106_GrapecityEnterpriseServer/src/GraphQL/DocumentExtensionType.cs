using GraphQL.Types;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.GraphQL
{
    /// <summary>
    /// Base of a plug-in's document type in the server's GraphQL schema (IServerPlugin
    /// GetGraphQlDocumentExtensions): a concrete type of the shared document interface that carries
    /// every field and interface of the server's document type, plus the plug-in's own fields.
    /// Derived types set Name and IsTypeOf to claim their documents.
    /// </summary>
    public abstract class DocumentExtensionType : ObjectGraphType<Envelope<Document>>
    {
        protected DocumentExtensionType(IComplexGraphType documentType)
        {
            foreach (var field in documentType.Fields)
            {
                AddField(field);
            }
            if (documentType is IImplementInterfaces withInterfaces)
            {
                foreach (var interfaceType in withInterfaces.Interfaces)
                {
                    Interfaces.Add(interfaceType);
                }
            }
        }
    }
}
