/*
 * Finds the model entity bound to a stored procedure and returns its parameters keyed by name,
 * each paired with its type and value expression. It returns null when no entity is bound and an
 * empty dictionary when the entity has no parameters.
 */
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.DataModel.SemanticModeling.Definition;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using System;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor.DsvCompatibilityChecking
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ProcedureParametersProvider.cs")]
    internal sealed class ProcedureParametersProvider : IProcedureParametersProvider
    {
        private readonly SemanticModel _model;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// No argument is checked here; a null model or service provider fails only when
        /// GetParameters runs.
        /// </summary>
        public ProcedureParametersProvider(SemanticModel model, IServiceProvider serviceProvider)
        {
            _model = model;
            _serviceProvider = serviceProvider;
        }

        public IDictionary<string, KeyValuePair<DataType, Expression>> GetParameters(DataSourceView dsv, string schema, string name)
        {
            // simulate entity name for table binding
            var bindingFactory = _serviceProvider.GetSvc<IGeneratorFactory>().CreateBindingFactory(dsv);
            // The binding name is built from the procedure name and schema by a binding factory
            // for this view, so it can be compared with entity binding names.
            string binding = bindingFactory.CreateTableBinding(name, schema).Name;

            // Entities without a binding are skipped, and the first entity whose binding name
            // matches is used.
            var entity = _model.Entities.FirstOrDefault(x => x.Binding != null && x.Binding.Name == binding);

            if (entity == null)
                return null;

            // ToDictionary throws ArgumentException if two parameters share a name.
            if (entity.Parameters == null)
                return new Dictionary<string, KeyValuePair<DataType, Expression>>();
            else
                return entity.Parameters.ToDictionary(x => x.Name,
                    x => new KeyValuePair<DataType, Expression>(x.Type, x.Value));
        }
    }
}
