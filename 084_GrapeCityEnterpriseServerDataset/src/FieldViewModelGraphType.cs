/*
 * Exposes each property of a FieldViewModel as a string GraphQL field and serves as the element
 * type of the fields list on a dataset definition.
 */
using GraphQL.Types;
namespace Grapecity.Enterprise.Server.Dataset
{
     public class FieldViewModelGraphType: ObjectGraphType<FieldViewModel>
    {
        public FieldViewModelGraphType()
        {
            // For streaming and push datasets only Column, DataType and FieldType are assigned
            // when the view models are built, so table and the remaining fields return whatever
            // the model holds by default; query-based datasets fill them from their dataset view
            // model.
            Field<StringGraphType>("table")
            .Description("the field table")
            .Resolve(context => context.Source.Table);

            Field<StringGraphType>("column")
            .Description("the field column")
            .Resolve(context => context.Source.Column);

            Field<StringGraphType>("alias")
            .Description("the field alias")
            .Resolve(context => context.Source.Alias);

            Field<StringGraphType>("description")
            .Description("the field description")
            .Resolve(context => context.Source.Description);

            Field<StringGraphType>("dataType")
            .Description("the field data type")
            .Resolve(context => context.Source.DataType);

            Field<StringGraphType>("format")
            .Description("the field format")
            .Resolve(context => context.Source.Format);

            Field<StringGraphType>("fieldType")
            .Description("the field fieldType")
            .Resolve(context => context.Source.FieldType);

            Field<StringGraphType>("aggregation")
            .Description("the field aggregation")
            .Resolve(context => context.Source.Aggregation);

            Field<StringGraphType>("rawType")
            .Description("the field raw type")
            .Resolve(context => context.Source.RawType);

            Field<StringGraphType>("msDescription")
            .Description("the field MSDescription")
            .Resolve(context => context.Source.MSDescription);
        }

    }
}
