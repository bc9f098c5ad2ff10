using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using Server.Tests;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>
    /// The connection string the analysis plug-in (063) writes for a query over a Json data source
    /// through the memory DB service, read back by the dataset plug-in's (084) memory DB connection;
    /// both plug-ins are loaded from the server's output folder.
    /// </summary>
    public class MemoryDbConnectionStringTests
    {
        private sealed class PluginContext : AssemblyLoadContext
        {
            private readonly string[] _directories;

            public PluginContext(params string[] directories) => _directories = directories;

            protected override Assembly Load(AssemblyName name) => _directories
                .Select(d => Path.Combine(d, name.Name + ".dll")).Where(File.Exists).Select(LoadFromAssemblyPath).FirstOrDefault();
        }

        /// <summary>Answers ListColumns with the table it is given.</summary>
        public class ColumnsBridge : DispatchProxy
        {
            public DataTable Columns;

            protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name == "ListColumns" ? Columns : throw new NotSupportedException(targetMethod.Name);
        }

        private static Assembly Analysis()
        {
            var server = typeof(ServerProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ServerDirectory").Value;
            var context = new PluginContext(Path.Combine(server, "Plugins", "AnalysisModel"), Path.Combine(server, "Plugins", "Dataset"), server);
            return context.LoadFromAssemblyName(new AssemblyName("Belrovan.AnalysisModel.Plugin"));
        }

        /// <summary>
        /// A provider may give a column's nullability as YES/NO, 1/0, true/false or a database
        /// null; each is read without failing the listing.
        /// </summary>
        [Fact]
        public void Column_nullability_given_as_no_zero_or_null_is_read_as_not_nullable()
        {
            var analysis = Analysis();
            var columns = new DataTable();
            foreach (var name in new[] { "ColumnName", "TableName", "TableSchema", "IS_NULLABLE" }) columns.Columns.Add(name, typeof(object));
            columns.Columns.Add("DataType", typeof(Type));
            foreach (var value in new object[] { "YES", "NO", "1", 0, "true", DBNull.Value }) columns.Rows.Add("c" + columns.Rows.Count, "t", "s", value, typeof(string));
            var bridgeType = analysis.GetType("GrapeCity.Enterprise.Server.AnalysisModel.AnalysisController", true).GetMethod("ListColumns", BindingFlags.NonPublic | BindingFlags.Static).GetParameters()[0].ParameterType;
            var bridge = (ColumnsBridge)DispatchProxy.Create(bridgeType, typeof(ColumnsBridge));
            bridge.Columns = columns;
            var info = Activator.CreateInstance(analysis.GetType("GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.DataSourceInfoViewModel", true));

            var listed = (IEnumerable)analysis.GetType("GrapeCity.Enterprise.Server.AnalysisModel.AnalysisController", true).GetMethod("ListColumns", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { bridge, info, new[] { ("s", "t") } });

            Assert.Equal(new[] { true, false, true, false, true, false }, listed.Cast<object>().Select(c => (bool)c.GetType().GetProperty("IsNullable").GetValue(c)));
        }

        /// <summary>
        /// Updating a meta key sets the new value even when the stored value starts with it or
        /// another key ends with the key's name.
        /// </summary>
        [Fact]
        public void Document_meta_key_is_updated_when_its_old_value_starts_with_the_new_one()
        {
            var update = Analysis().GetType("GrapeCity.Enterprise.Server.AnalysisModel.Helper.Utils", true).GetMethod("AddOrUpdateDocumentMeta");

            Assert.Equal("ANALYSIS_MODEL_TYPE=Cache", update.Invoke(null, new object[] { "ANALYSIS_MODEL_TYPE=CacheMode", "ANALYSIS_MODEL_TYPE", "Cache" }));
            Assert.Equal("X_ANALYSIS_MODEL_TYPE=Direct;ANALYSIS_MODEL_TYPE=Direct", update.Invoke(null, new object[] { "X_ANALYSIS_MODEL_TYPE=Direct", "ANALYSIS_MODEL_TYPE", "Direct" }));
            Assert.Equal("a=1;ANALYSIS_MODEL_TYPE=Direct", update.Invoke(null, new object[] { "a=1;ANALYSIS_MODEL_TYPE=Direct", "ANALYSIS_MODEL_TYPE", "Direct" }));
        }

        [Fact]
        public void A_user_parameter_value_holding_a_semicolon_is_read_back_whole_by_the_memory_DB_connection()
        {
            var server = typeof(ServerProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ServerDirectory").Value;
            var context = new PluginContext(Path.Combine(server, "Plugins", "AnalysisModel"), Path.Combine(server, "Plugins", "Dataset"), server);
            var analysis = context.LoadFromAssemblyName(new AssemblyName("Belrovan.AnalysisModel.Plugin"));
            var dataset = context.LoadFromAssemblyName(new AssemblyName("Belrovan.Dataset.Plugin"));

            var analyzerType = analysis.GetType("GrapeCity.Enterprise.Server.AnalysisModel.Analyzer.ModelX.ModelXAnalyzer", true);
            var analyzer = RuntimeHelpers.GetUninitializedObject(analyzerType);
            var token = analyzerType.GetField("_authToken", BindingFlags.NonPublic | BindingFlags.Instance);
            token.SetValue(analyzer, Activator.CreateInstance(token.FieldType, "Bearer abc"));
            var modelType = analysis.GetType("GrapeCity.Enterprise.Server.AnalysisModel.ExposedService.MemorydbQueryModel", true);
            var parameterType = modelType.GetNestedType("EntityParameter");
            var parameter = Activator.CreateInstance(parameterType);
            parameterType.GetProperty("ParameterName").SetValue(parameter, "DataSourceParameter_region");
            parameterType.GetProperty("ParameterValue").SetValue(parameter, "North;South");
            var parameters = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(parameterType));
            parameters.Add(parameter);
            var entityParameters = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), parameters.GetType()));
            entityParameters.Add("b3JkZXJz", parameters);
            var buildResults = Activator.CreateInstance(typeof(List<>).MakeGenericType(analyzerType.GetNestedType("BuildResult", BindingFlags.NonPublic)));
            var queryEntities = Activator.CreateInstance(typeof(List<>).MakeGenericType(modelType.GetNestedType("QueryEntity")));
            var connectionString = (string)analyzerType.GetMethod("GenerateMemorydbConnectionString", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(analyzer, new[] { "ds1", buildResults, queryEntities, entityParameters, null });

            var connectionType = dataset.GetType("Grapecity.Enterprise.Server.Dataset.AnalysisPluginInteraction.MemorydbInteraction.MemorydbConnection", true);
            var query = connectionType.GetField("_memorydbQuery").GetValue(Activator.CreateInstance(connectionType, connectionString, null));
            var read = (IList)((IDictionary)query.GetType().GetProperty("EntityParameters").GetValue(query))["b3JkZXJz"];
            Assert.Equal("ds1", query.GetType().GetProperty("DatasourceId").GetValue(query));
            Assert.Equal("Bearer abc", query.GetType().GetProperty("Token").GetValue(query));
            Assert.Equal("North;South", read[0].GetType().GetProperty("ParameterValue").GetValue(read[0]));
        }
    }
}
