using System.Collections.Generic;
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// Root schema. Extra graph types passed in are registered, and those named "...Mutation" or
    /// "...Query" are also merged into the root types.
    /// </summary>
    public class DocumentSchema : GraphQlDocumentSchema
    {
        public DocumentSchema(IEnumerable<IGraphType> graphTypes = null)
        {
            Query = new PortalQuery();
            Mutation = new Mutations();

            if (graphTypes != null)
                foreach (var graphType in graphTypes)
                {
                    // The suffix match is case-sensitive, and a null Name is never merged. A type
                    // with the suffix must implement IObjectGraphType or the cast below throws.
                    IObjectGraphType target = graphType.Name?.EndsWith("Mutation") == true? Mutation:
                        graphType.Name?.EndsWith("Query") == true? Query: null;

                    if (target != null)
                    {
                        // Fields are added one by one into the shared root. Two contributors
                        // defining the same field name would collide there.
                        foreach (var field in ((IObjectGraphType)graphType).Fields)
                            target.AddField(field);
                    }

                    // A plug-in type that other fields also name by class is registered by class, so
                    // the schema holds one instance of it; types built around an argument stay
                    // registered as the instance given.
                    if (target == null && graphType.GetType().GetConstructor(System.Type.EmptyTypes) != null)
                        RegisterType(graphType.GetType());
                    else
                        RegisterType(graphType);
                }

            // DocumentType is not reachable from the root fields alone, so it is registered
            // explicitly to make it part of the schema.
            RegisterType(typeof(DocumentType));
        }
    }
}
