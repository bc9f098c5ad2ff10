/*
 * Exposes a QueryParameterViewModel as a GraphQL object with string fields plus one boolean, and
 * is the element type of a dataset definition's parameters list.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class QueryParameterViewModelGraphType: ObjectGraphType<QueryParameterViewModel>
    {
        public QueryParameterViewModelGraphType()
        {
            // Only query-based datasets produce entries here; streaming and push dataset
            // definitions always send an empty parameters list.
            Field<StringGraphType>("name")
            .Description("the parameter name")
            .Resolve(context => context.Source.Name);

            Field<StringGraphType>("parameterType")
            .Description("the parameter type")
            .Resolve(context => context.Source.ParameterType);

            Field<StringGraphType>("parameterValue")
            .Description("the parameter value")
            .Resolve(context => context.Source.ParameterValue);

            Field<StringGraphType>("parameterDefaultValue")
            .Description("the parameter defaultValue")
            .Resolve(context => context.Source.ParameterDefaultValue);

            Field<StringGraphType>("dataType")
            .Description("the parameter dataType")
            .Resolve(context => context.Source.DataType);

            // The one boolean field, passed through from the view model unchanged.
            Field<BooleanGraphType>("multivalue")
            .Description("true if the parameter value is multivalued else false")
            .Resolve(context => context.Source.Multivalue);
        }

        
    }
}
