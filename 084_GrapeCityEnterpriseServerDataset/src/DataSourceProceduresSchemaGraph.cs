/*
 * Exposes a data source schema name and its procedure names through GraphQL. Both fields read
 * directly from a DataSourceProceduresSchemaType instance, so either can resolve to null when it
 * was never set.
 */
#nullable enable
using System.Collections.Generic;
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Dataset;

public class DataSourceProceduresSchemaGraphType : ObjectGraphType<DataSourceProceduresSchemaType>
{
    public DataSourceProceduresSchemaGraphType()
    {
        Field<StringGraphType>("schema", "Name of DataSource Schema", resolve: x => x.Source.Schema);
        Field<ListGraphType<StringGraphType>>("procedureNames", "Procedure names of Schema", resolve: x => x.Source.ProcedureNames);
    }
}

public class DataSourceProceduresSchemaType
{
    public string? Schema { get; set; }
    public List<string>? ProcedureNames { get; set; }
}
