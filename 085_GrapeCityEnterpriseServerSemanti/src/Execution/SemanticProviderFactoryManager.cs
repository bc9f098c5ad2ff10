/*
 * Registers the five built-in relational data provider factories once, then builds semantic-model
 * connections bound to a storage session and user context. The static constructor runs before the
 * first call to CreateConnection, so registration has been attempted by the time any connection is
 * created.
 */
using GrapeCity.DataModel.DataProviders.MSSQL;
using GrapeCity.DataModel.DataProviders.MySQL;
using GrapeCity.DataModel.DataProviders.Oracle;
using GrapeCity.DataModel.DataProviders.PostgreSQL;
using GrapeCity.DataModel.DataProviders.SQLite;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using SemanticModelDataProvider.ModelDataProvider;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.Execution
{
    /// <summary>
    /// Manager for semantic DataProviderFactory
    /// </summary>
    public class SemanticProviderFactoryManager
    {
        private static readonly Type[] _presetProviderFactories = new[] {
            typeof(MsSqlDataProviderFactory),
            typeof(MySqlDataProviderFactory),
            typeof(OracleDataProviderFactory),
            typeof(PostgreSqlDataProviderFactory),
            typeof(SQLiteDataProviderFactory)
        };

        static SemanticProviderFactoryManager()
        {
            //Register the data providers in the core.
            foreach (var type in _presetProviderFactories)
            {
                try
                {
                    // If a type is not a DataProviderFactory, the cast gives null and factory.Name
                    // throws. That failure, like any other, is caught below, written to the
                    // console and skipped, so one broken provider leaves the others registered.
                    var factory = Activator.CreateInstance(type) as GrapeCity.DataModel.SemanticModeling.RelationalModel.DataProviderFactory;
                    DataProviderRegistry.Register(factory.Name, factory);
                    Console.WriteLine("Semantic data provider loaded. Factory=" + factory.Name);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Failed loading semantic data provider. Factory type={type.Name}, Exception={ex}");
                }
            }
        }

        public static IDbConnection CreateConnection(string connectionString, IStorageSession session, IDictionary<string, string[]> userContext)
        {
            // A new factory and context are made on each call. The connection string is set only
            // after the connection exists, and the connection is returned without being opened
            // here.
            NewSemanticModelDataProviderFactory factory = new NewSemanticModelDataProviderFactory();
            factory.DataSourceConnectionContext = new SemanticDataSourceConnectionContext(session, userContext);
            var connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }
    }
}
