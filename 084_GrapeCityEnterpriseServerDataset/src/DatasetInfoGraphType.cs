/*
 * Maps a DatasetInfo object onto a GraphQL object type whose fields are read directly from the
 * matching properties, with no lookups or conversion, so renaming or retyping a DatasetInfo
 * property needs the same change here.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DatasetInfoGraphType : ObjectGraphType<DatasetInfo>
    {
        public DatasetInfoGraphType()
        {
            Field<StringGraphType>("id")
            .Description("The dataset id")
            .Resolve(context => context.Source.Id);

            Field<StringGraphType>("name")
            .Description("The dataset name")
            .Resolve(context => context.Source.Name);

            // Unlike the indexed field on the Dataset type, which looks the dataset up through the
            // storage session, this reports the value already held on the DatasetInfo.
            Field<BooleanGraphType>("indexed")
            .Description("Indicate if the dataset is indexed")
            .Resolve(context => context.Source.Indexed);

            Field<BooleanGraphType>("isMultiTenant")
            .Description("Whether the dataset is multi-tenant-compliant.")
            .Resolve(context => context.Source.IsMultiTenant);

            Field<BooleanGraphType>("supportIncrementalUpdate")
            .Description("Whether the dataset supports incremental-update.")
            .Resolve(context => context.Source.SupportIncrementalUpdate);
        }

    }
}
