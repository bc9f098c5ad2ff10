/*
 * Describes one data source provider to GraphQL with four string fields (name, display name,
 * category and editor config) and a boolean unavailable flag, each resolved directly from the
 * DataSourceCategory source object.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Dataset;

public class DataSourceCategoryGraphType : ObjectGraphType<DataSourceCategory>
{
    public DataSourceCategoryGraphType()
    {
        Field<StringGraphType>(
            "name",
            "Datasource provider name",
            resolve: x => x.Source.Name);

        Field<StringGraphType>(
            "displayName",
            "Datasource provider display name",
            resolve: x => x.Source.DisplayName);

        Field<StringGraphType>(
            "category",
            "Datasource provider category",
            resolve: x => x.Source.Category);

        // The editor config is returned as the stored string. Nothing here parses it as JSON, so
        // clients must parse it themselves.
        Field<StringGraphType>(
            "editorConfig",
            "Datasource provider editor config json string",
            resolve: x => x.Source.EditorConfig);

        Field<BooleanGraphType>(
            "unavailable",
            "Datasource provider editor config json string",
            resolve: x => x.Source.Unavailable);
    }
}
