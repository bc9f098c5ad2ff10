/*
 * Defines plain data classes for a dataset profile and its calculated expressions, along with
 * GraphQL object types that expose them. CalculatedExpressionType maps each expression property to
 * a field through a property selector. DashboardDatasetProfileType maps Id and Type the same way
 * and adds a list field whose resolver returns the profile's CalculatedExpressions, each element
 * then shaped by CalculatedExpressionType.
 */
namespace GrapeCity.Enterprise.Dashboards.Plugin.GraphQL;

public class CalculatedExpression
{
    public string Name { get; set; }
    public string Type { get; set; }
    public string DataType { get; set; }
    public string Entity { get; set; }
    public string Expression { get; set; }
}
    
public class CalculatedExpressionType : global::GraphQL.Types.ObjectGraphType<CalculatedExpression>
{
    public CalculatedExpressionType()
    {
        // Sets the type name published in the GraphQL schema.
        Name = "CalculatedExpressionType";
        Field(rd => rd.Name)
            .Description("Name of the calculated expression");
        Field(rd => rd.Type)
            .Description("Type of the calculated expression");
        Field(rd => rd.DataType)
            .Description("Data type of the calculated expression");
        Field(rd => rd.Entity)
            .Description("Entity name of the calculated expression");
        Field(rd => rd.Expression)
            .Description("Expression of the calculated expression");
    }
}
    
public class DashboardDatasetProfile
{
    public string Id { get; set; }
    public string Type { get; set; }
    /// <summary>
    /// Starts as an empty list, so a profile built without expressions resolves to an empty list
    /// rather than null.
    /// </summary>
    public List<CalculatedExpression> CalculatedExpressions { get; set; } = new();
}
    
public class DashboardDatasetProfileType : global::GraphQL.Types.ObjectGraphType<DashboardDatasetProfile>
{
    public DashboardDatasetProfileType()
    {
        Name = "DashboardDatasetProfileType";
        Field(rd => rd.Id)
            .Description("ID of the related dataset");
        Field(rd => rd.Type)
            .Description("Dataset type");
        // Declared with an explicit name and resolver rather than a selector, so the schema field
        // name is set here.
        Field<global::GraphQL.Types.ListGraphType<CalculatedExpressionType>>(
                "calculatedExpressions",
                "Calculated expressions defined in the dataset",
                resolve: context => context.Source.CalculatedExpressions
            );
    }
}  
