/*
 * Describes a DatasetDefinition to GraphQL as two lists, parameters and fields, each resolved
 * straight from the source object and shaped by the parameter and field graph types.
 */
using GraphQL.Types;
namespace Grapecity.Enterprise.Server.Dataset
{
    public class DatasetDefinitionGraphType: ObjectGraphType<DatasetDefinition>
    {
        public DatasetDefinitionGraphType()
        {
            Field<ListGraphType<QueryParameterViewModelGraphType>>("parameters")
            .Description("The dataset parameters")
            .Resolve(context => context.Source.Parameters);

            Field<ListGraphType<FieldViewModelGraphType>>("fields")
            .Description("The dataset fields")
            .Resolve(context => context.Source.Fields);
        }
        
    }
}
