/*
 * Static helpers that reach into semantic provider objects from tests: they pull the model out of
 * a connection and the query out of a command, build a function descriptor, and compile a semantic
 * query into query trees. Most results come back through ref arguments, while Compile and
 * ResolveModel return them.
 */
using System;
using System.ComponentModel.Design;
using System.Data.Common;

using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using GrapeCity.DataModel.SemanticProvider.Data;

namespace GrapeCity.DataModel.SemanticProvider.Tests
{
    static class InternalAccessor
    {
        /// <summary>
        /// Conditional on DEBUG or NUNIT: where neither symbol is defined, calls are dropped and
        /// the ref argument keeps its previous value.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("NUNIT")]
        public static void CreateFunctionDescriptor(
            ref FunctionDescriptor functionDescriptor,
            String functionName, String description, String category, bool isAggregate,
            ArgumentDescriptor returnDescriptor, params ArgumentDescriptor[] argumentDescriptors)
        {
            functionDescriptor = new FunctionDescriptor(functionName, description, category, isAggregate,
                returnDescriptor, argumentDescriptors);
        }

        /// <summary>
        /// Reads ModelDefinition.Model without null checks, so a missing connection or definition
        /// throws, whereas ResolveModel returns null in those cases.
        /// </summary>
        public static void GetSemanticModelFromSmConnection(SemanticConnection semanticConnection, ref SemanticModel semanticModel)
        {
            semanticModel = semanticConnection.ModelDefinition.Model;
        }

        public static void GetSemanticQueryFromSmCommand(SemanticCommand semanticCommand, ref SemanticQuery semanticQuery)
        {
            semanticQuery = semanticCommand.SemanticQuery;
        }

        /// <summary>
        /// Builds with a new SemanticModelFunctionCompilerManager and null as the second
        /// constructor argument, and returns one QueryTree per element of the array that Build
        /// produces.
        /// </summary>
        public static Querying.QueryTree[] Compile(SemanticQuery semanticQuery)
        {
            var builder = new Querying.QueryBuilder(new SemanticModelFunctionCompilerManager(), null);
            return builder.Build(semanticQuery);
        }

        public static SemanticModel ResolveModel(SemanticConnection connection)
        {
            if (connection == null)
                return null;
            if(connection.ModelDefinition == null)
                return null;

            return connection.ModelDefinition.Model;
        }
    }
}
