/*
 * Builds a semantic model from a relational data source view. Each table in scope that has at
 * least one column becomes an entity bound to that table, and then every registered tool runs over
 * the finished model. GenerateUnits adds attributes, role pairs or entities to an existing model
 * from unit descriptions and runs the tools again. Compile checks each entity against the view:
 * its table, its column bindings, and its function parameters and their literal types. It collects
 * errors instead of throwing and joins them with the result of the default semantic model
 * compiler. Tool failures are traced and never stop generation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation
{
    class RelationalSemanticModelGenerator : ISemanticModelGenerator
    {
        /// <summary>
        /// Trace format for a failing tool: {0} receives the tool's type and {1} the exception.
        /// </summary>
        private const string GenerationToolError = "The {0} generation tool failed: {1}";

        /// <summary>
        /// Tools run in insertion order after the entities exist, so callers must add them through
        /// Tools before calling Generate or GenerateUnits.
        /// </summary>
        private readonly IList<ISemanticModelGeneratorTool> _tools;

        public RelationalSemanticModelGenerator()
        {
            _tools = new List<ISemanticModelGeneratorTool>();
        }

        public ICollection<ISemanticModelGeneratorTool> Tools => _tools;

        public SemanticModel Generate(DataSourceView dataSourceView)
        {
            // A null restriction array means every table in the view is considered.
            return Generate(dataSourceView, (object[])null);
        }

        public SemanticModel Generate(DataSourceView dataSourceView, params object[] restrictions)
        {
            if (dataSourceView == null)
            {
                throw new ArgumentNullException(nameof(dataSourceView));
            }

            if (!(dataSourceView is RelationalDataSourceView relationalDataSourceView))
            {
                throw new ArgumentException("Semantic model generation for non relational data source views is not supported.");
            }

            // The restrictions only pick which tables become entities; the new model still refers
            // to the whole view passed in.
            IEnumerable<Table> tables = ProcessRestrictions(relationalDataSourceView.Tables, restrictions);
            return Generate(relationalDataSourceView, tables);
        }

        public SemanticModel Regenerate(SemanticModel semanticModel, params object[] restrictions)
        {
            throw new NotSupportedException();
        }

        public SemanticModel GenerateUnits(SemanticModel semanticModel, IEnumerable<ISemanticModelUnitDescription> unitDescriptions)
        {
            // Every exception raised below, including InvalidCastException when the model's view
            // is not relational, is rethrown as GenerationException with the original message and
            // inner exception.
            try
            {
                var relationalDataSourceView = (RelationalDataSourceView)semanticModel.DataSourceView;

                foreach (ISemanticModelUnitDescription description in unitDescriptions)
                {
                    // A description is tried as an attribute first, then as a role pair, then as
                    // an entity; descriptions of any other type are skipped without error.
                    var attributeDescription = description as AttributeDescription;
                    var rolePairDescription = description as RolePairDescription;
                    var entityDescription = description as EntityDescription;

                    if (attributeDescription != null)
                    {
                        CreateAttribute(semanticModel, attributeDescription);
                    }
                    else if (rolePairDescription != null)
                    {
                        CreateRoles(semanticModel, rolePairDescription);
                    }
                    else if (entityDescription != null)
                    {
                        // Only the first binding is used to name the table, and the new entity
                        // takes the table's friendly name, as in full generation.
                        Table table = relationalDataSourceView.Tables.Find(entityDescription.Bindings[0].Name);
                        semanticModel.Entities.Add(CreateEntity(table, table.FriendlyName));
                    }
                }

                // The tools see the whole model, not just the units added above, so they may
                // revisit entities that already existed.
                foreach (ISemanticModelGeneratorTool tool in _tools)
                {
                    try
                    {
                        tool.Run(semanticModel);
                    }
                    catch (Exception e)
                    {
                        // A failing tool is logged and the loop moves on, so later tools still run
                        // against whatever partial changes the failed tool left.
                        DiagContext.SemanticModeling.TraceError(GenerationToolError, tool.GetType(), e);
                    }
                }

                return semanticModel;
            }
            catch (Exception ex)
            {
                throw new GenerationException(ex.Message, ex);
            }
        }

        internal CompilationResult Compile(SemanticModel semanticModel)
        {
            if (semanticModel == null)
            {
                throw new ArgumentNullException(nameof(semanticModel));
            }

            RelationalDataSourceView dsv = (RelationalDataSourceView)semanticModel.DataSourceView;
            CompilationResult result = new CompilationResult();
            // Each entity is checked independently, and a failed check adds an error and skips
            // only the rest of that entity's checks, never the next entity.
            foreach (Entity entity in semanticModel.Entities)
            {
                Table table = dsv.Tables.Find(entity.Binding.Name);
                if (table == null)
                {
                    result.Errors.Add(CreateError(string.Format(ValidationMessages.MissingTableForEntity, entity.Name)));
                    // With no table there is nothing to check attributes or parameters against, so
                    // the rest of this entity is skipped.
                    continue;
                }

                foreach (Attribute semanticAttribute in entity.Attributes)
                {
                    if (semanticAttribute.Binding == null)
                    {
                        // An attribute with no binding has no column to compare with, so it is
                        // neither validated nor reported.
                        continue;
                    }

                    var column = table.Columns.Find(semanticAttribute.Binding.Name);
                    if (column == null)
                    {
                        result.Errors.Add(CreateError(string.Format(ValidationMessages.MissingColumnForAttribute, entity.Name, semanticAttribute.Name)));
                        continue;
                    }

                    // The attribute validator's own result is merged in, so its errors sit
                    // alongside the missing-table and missing-column errors.
                    result.Join(AttributeGenerator.Validate(semanticAttribute, column));
                }

                var funcTable = table as FunctionalTable;
                // Only functional tables take parameters, so an entity bound to a plain table that
                // declares any parameter is an error.
                if (funcTable == null)
                {
                    if (entity.Parameters.Count > 0)
                    {
                        result.Errors.Add(CreateError(string.Format(ValidationMessages.EntityShouldNotContainParameters, entity.Name)));
                    }

                    continue;
                }

                // A count mismatch is reported, but the name checks below still run. An entity can
                // therefore get both this error and MissingParameter errors, and extra entity
                // parameters unknown to the function are caught only by this count.
                if (entity.Parameters.Count != funcTable.Parameters.Count)
                {
                    result.Errors.Add(CreateError(string.Format(ValidationMessages.InconsistentParametersCount, entity.Name)));
                }

                foreach (FunctionParameter dsvParameter in funcTable.Parameters)
                {
                    // Parameters are paired by exact name; if the entity repeats a name, only the
                    // first one is checked.
                    var semParameter = entity.Parameters.FirstOrDefault(p => p.Name == dsvParameter.Name);
                    if (semParameter == null)
                    {
                        result.Errors.Add(CreateError(string.Format(ValidationMessages.MissingParameter, dsvParameter.Name, entity.Name)));
                        continue;
                    }

                    // Only literal expressions are type-checked; any other expression node is
                    // accepted as consistent here.
                    Func<Expression, FunctionParameter, bool> isConsistentParameter = (expr, funcParam) =>
                    {
                        LiteralNode literalNode = expr.Node as LiteralNode;
                        if (literalNode == null)
                        {
                            return true;
                        }

                        return IsConsistentParameterType(literalNode.DataType, funcParam.DataType);
                    };

                    // Value and DefaultValue are checked separately, so a parameter with both
                    // wrong gets two identical errors.
                    if (semParameter.Value != null && !isConsistentParameter(semParameter.Value, dsvParameter))
                    {
                        result.Errors.Add(CreateError(string.Format(
                            ValidationMessages.InconsistentParameterType,
                            dsvParameter.Name,
                            entity.Name)));
                    }

                    if (semParameter.DefaultValue != null && !isConsistentParameter(semParameter.DefaultValue, dsvParameter))
                    {
                        result.Errors.Add(CreateError(string.Format(
                            ValidationMessages.InconsistentParameterType,
                            dsvParameter.Name,
                            entity.Name)));
                    }
                }
            }

            // The compiler's result and the validation errors gathered above are joined into one
            // CompilationResult.
            return SemanticModelCompiler.DefaultInstance.Compile(semanticModel).Join(result);
        }

        /// <summary>
        /// Restrictions are recognized by the array's runtime type, not by its contents. Loose
        /// arguments passed to the params array arrive as an object[], and any such non-empty array
        /// is rejected, so callers pass a typed string[], DbTableName[] or Table[].
        /// </summary>
        private static IEnumerable<Table> ProcessRestrictions(TableCollection tables, object[] restrictions)
        {
            if (restrictions == null)
            {
                return tables;
            }

            if (restrictions is Table[])
            {
                // A Table[] is returned as given, without checking that its tables belong to the
                // view.
                return (ICollection<Table>)restrictions;
            }

            // An empty default means an empty object[] yields no tables at all, unlike null, which
            // yields every table.
            string[] tableNames = new string[0]; // processing only strings or DbTableNames
            var stringTableNames = restrictions as string[];
            if (stringTableNames != null)
            {
                tableNames = stringTableNames;
            }
            else
            {
                var dbTableNames = restrictions as DbTableName[];
                if (dbTableNames != null)
                {
                    tableNames = new string[restrictions.Length];
                    for (var i = 0; i < restrictions.Length; i++)
                    {
                        // Each DbTableName is turned back into text and reparsed below, so this
                        // relies on its ToString producing a form that ParseFromTableName accepts.
                        tableNames[i] = restrictions[i].ToString();
                    }
                }
                else
                {
                    if (restrictions.Length > 0)
                    {
                        throw new ArgumentException("Unsupported restriction type.");
                    }
                }
            }

            // Each name is split into schema and table and looked up in the view. Names that are
            // not found are dropped, so an unknown name shrinks the result instead of failing.
            // ToArray runs the lookups now rather than during generation.
            return tableNames.Select(fullTableName =>
            {
                DbTableName dbTableName = DbTableName.ParseFromTableName(fullTableName);
                Table table = tables.Find(dbTableName.TableName, dbTableName.SchemaName);
                return table;
            }).Where(table => table != null).ToArray();
        }

        private SemanticModel Generate(DataSourceView dataSourceView, IEnumerable<Table> tables)
        {
            var semModel = new SemanticModel(dataSourceView);
            foreach (var table in tables)
            {
                // Tables with no columns would give entities with nothing to bind, so they are
                // left out of the model.
                if (table.Columns.Count == 0)
                {
                    continue;
                }

                semModel.Entities.Add(CreateEntity(table, table.FriendlyName));
            }

            foreach (ISemanticModelGeneratorTool tool in _tools)
            {
                try
                {
                    tool.Run(semModel);
                }
                catch (Exception e)
                {
                    DiagContext.SemanticModeling.TraceError(GenerationToolError, tool.GetType(), e);
                }
            }

            return semModel;
        }

        private static Entity CreateEntity(Table table, string name)
        {
            // A new provider is created for each entity just to build the table binding.
            var dsvProvider = new RelationalDataSourceViewProvider();

            // Collection name and description come from the table. Every other setting is a fixed
            // default: visible, random instance selection, not a lookup, no inheritance and no
            // security filter.
            var entity = new Entity(name)
            {
                Binding = dsvProvider.CreateBinding(table),
                Hidden = false,
                CollectionName = table.FriendlyName,
                InstanceSelection = InstanceSelectionType.Random,
                IsLookup = false,
                Inheritance = null,
                DisjointInheritance = false,
                DefaultSecurityFilter = null,
                Description = table.Description
            };

            return entity;
        }

        /// <summary>
        /// Maps a literal's semantic type to the CLR types a function parameter may have. Integer
        /// (also named Number) accepts every integral type. A semantic type not listed here throws.
        /// </summary>
        private static bool IsConsistentParameterType(DataType semanticType, Type dsvType)
        {
            // Only the type code is compared. For example, an Int64 parameter with an Integer
            // literal matches, a Decimal parameter matches neither Integer nor Float, and a
            // Nullable<int> parameter gives TypeCode.Object and matches nothing.
            TypeCode type = Type.GetTypeCode(dsvType);
            switch (semanticType)
            {
                case DataType.Integer:
                    switch (type)
                    {
                        case TypeCode.Int16:
                        case TypeCode.Int32:
                        case TypeCode.Int64:
                        case TypeCode.UInt16:
                        case TypeCode.UInt32:
                        case TypeCode.UInt64:
                        case TypeCode.Byte:
                        case TypeCode.SByte:
                            return true;
                    }
                    return false;

                case DataType.Float:
                    return type == TypeCode.Single || type == TypeCode.Double;

                case DataType.Date:
                    return type == TypeCode.DateTime;

                case DataType.Text:
                    return type == TypeCode.String || type == TypeCode.Char;    // Primitive variants.

                case DataType.Boolean:
                    return type == TypeCode.Boolean;

                // These semantic types never match, so a literal of one of them always produces an
                // InconsistentParameterType error.
                case DataType.Unknown:
                case DataType.Variant:
                case DataType.Any:
                case DataType.Binary:
                    return false;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// The table is found through the owning entity's binding and the column through the first
        /// binding. A column that is not found is skipped silently, and a found one is added to the
        /// entity under its friendly name.
        /// </summary>
        private static void CreateAttribute(SemanticModel model, AttributeDescription attributeDescription)
        {
            var relationalDataSourceView = (RelationalDataSourceView) model.DataSourceView;
            Table table = relationalDataSourceView.Tables.Find(attributeDescription.Entity.Binding.Name);
            Column column = table.Columns.Find(attributeDescription.Bindings[0].Name);
            if (column != null)
            {
                Attribute attribute = AttributeGenerator.CreateAttribute(column, column.FriendlyName, false);
                attributeDescription.Entity.Fields.Add(attribute);
            }
        }

        private static void CreateRoles(SemanticModel model, RolePairDescription description)
        {
            var relationalDataSourceView = (RelationalDataSourceView) model.DataSourceView;
            Relation sourceRelation = relationalDataSourceView.Relations.Find(description.SourceBinding.Name);
            Relation destinationRelation = relationalDataSourceView.Relations.Find(description.DestinationBinding.Name);
            // Roles are created only when both bindings name the same existing relation; otherwise
            // the description is ignored.
            if (sourceRelation != null && sourceRelation == destinationRelation)
            {
                RoleGenerator.CreateRoles(sourceRelation, description.SourceEntity, description.SourceBinding,
                    description.DestinationEntity, description.DestinationBinding);
            }
        }

        private static Error CreateError(string message)
        {
            // Every validation error from Compile shares this level and the code 1001, so only the
            // message tells them apart.
            return new Error(ErrorLevel.Error, 1001, message);
        }
    }
}
