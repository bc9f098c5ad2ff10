/*
 * Pairs a plain name/type record with a GraphQL object type that exposes both strings, and sets
 * the schema type name explicitly to ReferencedDataDocument.
 */
using GraphQL.Types;

namespace GrapeCity.Enterprise.Dashboards.Plugin.GraphQL
{
    public class ReferencedDataDocument
    {
        public string Name { get; set; }

        public string Type { get; set; }
    }

    public class ReferencedDataDocumentType : ObjectGraphType<ReferencedDataDocument>
    {
        public ReferencedDataDocumentType()
        {
            Name = "ReferencedDataDocument";
            Field(rd => rd.Name).Description("Name of the data");
            Field(rd => rd.Type).Description("Type of the data");
        }
    }
}
