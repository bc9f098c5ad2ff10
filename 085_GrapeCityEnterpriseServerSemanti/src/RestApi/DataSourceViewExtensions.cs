/*
 * Opens database connections for a data source view and reads schema items through them.
 * OpenConnection resolves user-context tokens only while it creates and opens the connection of
 * the first data source. The schema methods build on OpenConnection and copy their results into
 * arrays before the connection is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi
{
        [MigrationInfo("ARS 12.2 release", @"ars9.sln", "RestApi", "DataSourceViewExtensions.cs")]
        internal static class DataSourceViewExtensions
        {
            public static IDbConnection OpenConnection(this DataSourceView dataSourceView, IUserContextProvider userContextProvider)
            {
            if (dataSourceView == null) throw new ArgumentNullException("dataSourceView");

                // Disposing the token state at the end of this block restores the unresolved
                // connection strings on the view; the returned connection has already been opened
                // with the resolved string.
                using (ConnectionStringFacility.ProcessConnectionStringTokens(dataSourceView, userContextProvider))
                {
                    DataSource dataSource = dataSourceView.DataSources[0];

                    IDbConnection connection = dataSource.CreateConnection();

                    connection.Open();

                    return connection;
                }
            }

            public static IEnumerable<RelationalSchemaItem> GetSchema(this DataSourceView dataSourceView, SchemaType schemaType, SchemaFilter filter, IUserContextProvider userContextProvider)
            {
                using (IDbConnection connection = dataSourceView.OpenConnection(userContextProvider))
                {
                    // ToArray is needed because a lazy sequence returned from inside the using
                    // block would be enumerated after the connection was disposed.
                    return connection.GetDataSourceSchema(schemaType, filter)
                        .OfType<RelationalSchemaItem>()
                        .ToArray();
                }
            }

            public static IEnumerable<RelationalSchemaItem> GetNewDataSourceItems(this GrapeCity.DataModel.RelationalProvider.Definition.RelationalDataSourceView dataSourceView, IUserContextProvider userContextProvider)
            {
                using (IDbConnection connection = dataSourceView.OpenConnection(userContextProvider))
                {
                    RelationalSchemaItem[] tables = connection.GetDataSourceSchema(SchemaType.Tables)
                        .OfType<RelationalSchemaItem>()
                        .ToArray();

                    RelationalSchemaItem[] views = connection.GetDataSourceSchema(SchemaType.Views)
                        .OfType<RelationalSchemaItem>()
                        .ToArray();

                    // Keeps only the tables and views not already in the view, matched on exact
                    // schema and table name. For example, if dbo.Orders is mapped and the database
                    // has dbo.Orders, dbo.Customers and sales.V1, Customers and V1 are returned.
                    return tables.Concat(views)
                        .Where(x => dataSourceView.Tables.FirstOrDefault(t => t.DbSchemaName == x.Schema && t.DbTableName == x.Name) == null)
                        .ToArray();
                }
            }
        }
}
