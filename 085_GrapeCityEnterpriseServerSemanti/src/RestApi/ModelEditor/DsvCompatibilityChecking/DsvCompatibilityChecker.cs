/*
 * Checks that a new relational data source view can replace the current one, and throws
 * InvalidRequestException at the first mismatch it finds. Check walks the current view's
 * non-logical tables in order and then its non-logical relations. Plain tables are matched by
 * schema and table name, then by their columns and unique constraints. Stored procedure tables are
 * matched against the procedures listed by the new view's first data source, then by their
 * parameters, and then by the columns the procedure returns when run with parameter values
 * evaluated from the model. That procedure list is loaded once per Check call and passed by ref so
 * every procedure table reuses it.
 */
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using GrapeCity.Enterprise.Server.Semantic.Core.Servicing;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Resources;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using System;
using System.Linq;
using System.Collections.Generic;
using Table = GrapeCity.DataModel.RelationalProvider.Definition.Table;
using Column = GrapeCity.DataModel.RelationalProvider.Definition.Column;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor.DsvCompatibilityChecking
{
    [Obsolete("Should be removed after sprint 104.")]
    internal sealed class DsvCompatibilityChecker
    {
        /// <summary>
        /// Supplies the model's parameter expressions for a procedure; a null result means no model
        /// entity is bound to it.
        /// </summary>
        private readonly IProcedureParametersProvider _parametersProvider;
        private readonly IProcedureColumnsProvider _columnsProvider;
        private readonly System.IServiceProvider _serviceProvider;

        /// <summary>
        /// All three dependencies are required; a null one throws ArgumentNullException.
        /// </summary>
        public DsvCompatibilityChecker(IProcedureParametersProvider parametersProvider, IProcedureColumnsProvider columnsProvider, System.IServiceProvider serviceProvider)
        {
            if (parametersProvider == null)
                throw new System.ArgumentNullException(nameof(parametersProvider));
            if (columnsProvider == null)
                throw new System.ArgumentNullException(nameof(columnsProvider));
            if (serviceProvider == null)
                throw new System.ArgumentNullException(nameof(serviceProvider));

            _parametersProvider = parametersProvider;
            _columnsProvider = columnsProvider;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Passes a null command timeout through to the full overload.
        /// </summary>
        public void Check(RelationalDataSourceView currentDsv, RelationalDataSourceView newDsv)
        {
            Check(currentDsv, newDsv, null);
        }

        /// <summary>
        /// Returns normally only when every check passes; because tables are checked before
        /// relations, a missing table is reported even when a relation is also missing.
        /// </summary>
        public void Check(RelationalDataSourceView currentDsv, RelationalDataSourceView newDsv, int? commandTimeout)
        {
            if (currentDsv == null)
                throw new System.ArgumentNullException(nameof(currentDsv));
            if (newDsv == null)
                throw new System.ArgumentNullException(nameof(newDsv));

            // Stays null until the first stored procedure table; CheckProcedure fills it, so the
            // database schema query runs at most once per call and never if the view has no
            // procedure tables.
            IList<Procedure> newProcedures = null;

            foreach (Table table in currentDsv.Tables)
            {
                // Logical tables are not required to exist in the new view.
                if (table is GrapeCity.DataModel.RelationalProvider.Definition.LogicalTable)
                    continue; // skip logical tables

                // Procedure tables are checked against the database's procedures rather than
                // against the new view's tables.
                StoredProcedureTable procedureTable = table as StoredProcedureTable;
                if (procedureTable != null)
                {
                    CheckProcedure(procedureTable, newDsv, ref newProcedures, commandTimeout);
                }
                else
                {
                    CheckTable(table, newDsv);
                }
            }

            foreach (var currentRelation in currentDsv.Relations)
            {
                // Relations are matched by name only; their endpoints and constraints are not
                // compared.
                if (currentRelation is GrapeCity.DataModel.RelationalProvider.Definition.LogicalRelation) 
                    continue;

                var newRelation = newDsv.Relations.FirstOrDefault(x => x.Name == currentRelation.Name);
                if (newRelation == null)
                {
                    throw new InvalidRequestException(
                        string.Format(SR.ModelEditor_ModelNotCompatible_RelationNotFound, currentRelation.Name));
                }
            }
        }

        /// <summary>
        /// Looks up the table by its schema and name pair, so a current table with schema dbo and
        /// name Orders needs a table with exactly those two values. Columns are matched by
        /// ElementName and must keep the same ColumnType, while extra columns in the new table are
        /// allowed.
        /// </summary>
        private static void CheckTable(Table currentTable, RelationalDataSourceView newDsv)
        {
            // Find table with same name
            Table newTable = newDsv.Tables.FirstOrDefault(x => x.DbSchemaName == currentTable.DbSchemaName && x.DbTableName == currentTable.DbTableName);
            if (newTable == null)
            {
                throw new InvalidRequestException(string.Format(SR.ModelEditor_ModelNotCompatible_TableNotFound, currentTable));
            }

            // Compare columns
            foreach (Column currentColumn in currentTable.Columns)
            {
                if (currentColumn is GrapeCity.DataModel.RelationalProvider.Definition.LogicalColumn)
                    continue;

                Column newColumn = newTable.Columns.Find(currentColumn.ElementName);
                if (newColumn == null)
                {
                    throw new InvalidRequestException(
                        string.Format(SR.ModelEditor_ModelNotCompatible_ColumnNotFound, currentTable, currentColumn));
                }
                if (newColumn.ColumnType != currentColumn.ColumnType)
                {
                    throw new InvalidRequestException(
                        string.Format(SR.ModelEditor_ModelNotCompatible_ColumnTypeMismatch, currentTable, currentColumn,
                            currentColumn.ColumnType, newColumn.ColumnType));
                }
            }

            // Compare unique constraints
            foreach (UniqueConstraint uniqueConstraint in currentTable.UniqueConstraints)
            {
                // A constraint that is the destination of a logical relation in the current view
                // is skipped, so the new table does not need it.
                if (IsLogicalRelationUniqueConstraint(currentTable.DataSourceView, uniqueConstraint))
                    continue;

                // Constraints are matched by database name only; their columns are not compared.
                if (!newTable.UniqueConstraints.Any(x => x.DbConstraintName == uniqueConstraint.DbConstraintName))
                {
                    throw new InvalidRequestException(string.Format(SR.ModelEditor_ModelNotCompatible_ConstraintNotFound,
                        uniqueConstraint.DbConstraintName, currentTable));
                }
            }
        }

        /// <summary>
        /// The procedure list is built on the first call and stored through the ref argument for
        /// later calls.
        /// </summary>
        private void CheckProcedure(StoredProcedureTable currentProcedure, DataSourceView newDsv, ref IList<Procedure> newProcedures, int? commandTimeout)
        {
            if (newProcedures == null)
            {
                // Only the new view's first data source is queried, and the connection is disposed
                // once the schema has been read.
                using (var connection = newDsv.DataSources[0].CreateConnection())
                {
                    connection.Open();
                    newProcedures = connection.GetDataSourceSchema(GrapeCity.DataModel.SemanticModeling.Data.SchemaType.Procedures).OfType<Procedure>().ToList();
                }
            }
            string procedureSchema = currentProcedure.DbSchemaName;
            string procedureName = currentProcedure.DbTableName;

            // find procedure with same name
            var newProcedure = newProcedures.FirstOrDefault(x => x.Schema == procedureSchema && x.Name == procedureName);
            if (newProcedure == null)
            {
                throw new InvalidRequestException(
                    string.Format(SR.ModelEditor_ModelNotCompatible_ProcedureNotFound, currentProcedure));
            }

            // compare parameters
            foreach (GrapeCity.DataModel.RelationalProvider.Definition.FunctionParameter currentParameter in currentProcedure.Parameters)
            {
                // Parameters are matched by name and must keep the same DataType; parameters that
                // exist only in the new procedure are not reported.
                var newParameter = newProcedure.Parameters.FirstOrDefault(x => x.Name == currentParameter.Name);
                if (newParameter == null)
                {
                    throw new InvalidRequestException(string.Format(SR.ModelEditor_ModelNotCompatible_ParameterNotFound,
                        currentParameter.Name, currentProcedure));
                }

                if (newParameter.DataType != currentParameter.DataType)
                {
                    throw new InvalidRequestException(string.Format(
                        SR.ModelEditor_ModelNotCompatible_ParameterTypeMismatch, currentProcedure,
                        currentParameter.Name, currentParameter.DataType, newParameter.DataType));
                }
            }

            IDictionary<string, KeyValuePair<DataType, Expression>> parameters =
                _parametersProvider.GetParameters(newDsv, procedureSchema, procedureName);

            // With no bound entity, the returned columns are not checked, so the procedure passes
            // after the parameter check.
            if (parameters == null)
            {
                // migrated DSV doesn't have procedure
                return;
            }

            // Parameters whose expression is null are left out, and the rest are evaluated to
            // values. For example, @from with an expression and @to with none yields a dictionary
            // holding only @from.
            IEvaluationService evaluationService = _serviceProvider.GetSvc<IEvaluationService>();
            Dictionary<string, object> values =
                parameters.Where(x => x.Value.Value != null)
                    .ToDictionary(parameter => parameter.Key, parameter => evaluationService.Evaluate(parameter.Value.Value));

            // compare returning columns
            var replacementColumns =
                _columnsProvider.GetColumns(procedureSchema, procedureName, values, commandTimeout).ToList();

            // The procedure is run with those values and the timeout, and each current column's
            // DbColumnName must match a returned column's Name; column types are not compared
            // here.
            foreach (GrapeCity.DataModel.RelationalProvider.Definition.Column currentColumn in currentProcedure.Columns)
            {
                var newColumn = replacementColumns.FirstOrDefault(x => x.Name == currentColumn.DbColumnName);
                if (newColumn == null)
                {
                    throw new InvalidRequestException(string.Format(SR.ModelEditor_ModelNotCompatible_ColumnNotFound,
                        currentProcedure, currentColumn));
                }
            }
        }

        /// <summary>
        /// Returns true when any logical relation of the view has this constraint as its
        /// DestinationConstraint, compared with ==.
        /// </summary>
        private static bool IsLogicalRelationUniqueConstraint(RelationalDataSourceView dataSourceView, UniqueConstraint constraint)
        {
            var logicalRelations = dataSourceView.Relations.OfType<GrapeCity.DataModel.RelationalProvider.Definition.LogicalRelation>();
            return logicalRelations.Any(rel => rel.DestinationConstraint == constraint);
        }
    }
}
