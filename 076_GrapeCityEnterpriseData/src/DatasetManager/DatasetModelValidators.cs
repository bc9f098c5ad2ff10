/*
 * Validates a dataset definition through independent validator classes. Each takes a validator
 * context and returns either null when nothing is wrong or a list with one result; the parameter
 * check can join several names into that one result. Calculated and category fields are analyzed
 * by wrapping their expression text in a select statement, parsing it, and collecting column or
 * parameter names from the leaves of the parsed tree. The shared static helpers do this for every
 * validator that needs references. Other validators check field naming and grouping rules, empty
 * filter groups, parameter use, incremental update limits, and whether the query actually runs
 * with default parameter values.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static GrapeCity.Enterprise.Data.DatasetManager.GenerationHelper;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// The static helpers here are shared by the nested validators, and the outer class holds no
    /// instance state.
    /// </summary>
    public sealed class DatasetModelValidators
    {
        private static readonly Regex _regexGrabParameter = new Regex(@"@[a-zA-Z0-9_-]+", RegexOptions.Compiled);

        /// <summary>
        /// Carries the defined query parameter names with any leading @ removed, so lookups compare
        /// bare names against references stripped the same way.
        /// </summary>
        internal struct ParameterContext
        {
            public List<string> paramDefs;
        }

        /// <summary>
        /// Collects the column names used by the field's expression, so a field "a + b" gives ["a",
        /// "b"]. The second tuple item holds a parse error result when the expression cannot be
        /// parsed, and the first item is then null.
        /// </summary>
        private static (List<string>, List<DatasetModelValidationResult>) GetFieldReferences(DataSetField fieldWithExpression)
        {
            return GetFieldReferences(fieldWithExpression, exp => exp is ColumnExpression, exp => (exp as ColumnExpression).ColumnName);
        }

        private static (List<string>, List<DatasetModelValidationResult>) GetParameterReferences(DataSetField fieldWithExpression)
        {
            return GetFieldReferences(fieldWithExpression, exp => exp is ParamExpression, exp => (exp as ParamExpression).ParamName.TrimStart('@'));
        }

        /// <summary>
        /// Treats the field's DataField text as a single select column: it is embedded in a dummy
        /// query, parsed, and the first column's expression tree is searched. On success the tuple
        /// is (names, empty list); on any exception it is (null, list with E_10009). Callers must
        /// therefore check the second item before using the first.
        /// </summary>
        private static (List<string>, List<DatasetModelValidationResult>) GetFieldReferences(DataSetField fieldWithExpression, Predicate<IExpression> condition, Func<IExpression, string> propertyGetter)
        {
            var validationResults = new List<DatasetModelValidationResult>();
            var fieldName = fieldWithExpression.DataField;
            // Example: DataField "a + b" becomes "select a + b from TMP", letting the general SQL
            // parser handle a bare expression; the table name only makes the statement complete.
            var sql = "select " + fieldName + " from TMP";

            SelectStatement statement;
            try
            {
                var rp = new GcSqlParser(null);
                // Any exception in this block, including one from the cast to SelectStatement, is
                // reported as E_10009 with the field name and the exception message.
                statement = (SelectStatement)rp.Parse(sql);
            }
            catch (Exception ex)
            {
                validationResults.Add(
                    PredefinedValidationResults.E_10009
                        .AddInfo("calculatedField", fieldWithExpression.Name)
                        .AddInfo("message", ex.Message));
                return (null, validationResults);
            }

            var refs = new List<string>();
            // Only the first column is read, since the wrapped text forms one column. The refs
            // list keeps duplicates and the order in which leaves are found.
            var exp = statement.Columns.First();
            FindProperty(exp, condition, exp1 => refs.Add(propertyGetter(exp1)));
            return (refs, validationResults);
        }

        /// <summary>
        /// Depth-first search that tests only leaf nodes: a node with sub-expressions is never
        /// passed to the condition, only its children are. For "a + b" the node for the whole sum
        /// is skipped and the action runs for the leaves a and b, in the order of SubExpressions.
        /// </summary>
        private static void FindProperty(IExpression exp, Predicate<IExpression> condition, Action<IExpression> action)
        {
            // A null or empty SubExpressions list marks a leaf.
            if (exp.SubExpressions != null && exp.SubExpressions.Any())
            {
                foreach (var sub in exp.SubExpressions)
                {
                    FindProperty(sub, condition, action);
                }
                return;
            }

            if (condition(exp))
            {
                action(exp);
            }
        }

        /// <summary>
        /// Turns a parameter's stored default text into a typed value for running the query,
        /// falling back to a type-specific value when parsing fails. Multi-value parameters get a
        /// one-element array holding that value. The type name is matched without regard to case
        /// through ToLower.
        /// </summary>
        private static object CreateParameterDefaultJsonValue(string clientDataType, string parameterDefaultValue, bool isMultiValue = false)
        {
            object result = null;
            switch (clientDataType.ToLower())
            {
                case "integer":
                    // Unparsable or null integer text gives 0, and "float" or "number" likewise
                    // fall back to 0f.
                    var intValue = int.TryParse(parameterDefaultValue, out var parsedInt) ? parsedInt : 0;
                    result = isMultiValue ? new object[] { intValue } : intValue;
                    break;
                case "float":
                case "number":
                    var floatValue = float.TryParse(parameterDefaultValue, out var parsedFloat) ? parsedFloat : 0f;
                    result = isMultiValue ? new object[] { floatValue } : floatValue;
                    break;
                case "date":
                    // "date" keeps only the date part of the parsed value and falls back to
                    // today's date. "datetime" keeps the time and falls back to the current local
                    // time.
                    var dateValue = DateTime.TryParse(parameterDefaultValue, out var parsedDate) ? parsedDate.Date : DateTime.Now.Date;
                    result = isMultiValue ? new object[] { dateValue } : dateValue;
                    break;
                case "datetime":
                    var dateTimeValue = DateTime.TryParse(parameterDefaultValue, out var parsedDateTime) ? parsedDateTime : DateTime.Now;
                    result = isMultiValue ? new object[] { dateTimeValue } : dateTimeValue;
                    break;
                case "boolean":
                    // An unparsable boolean defaults to true rather than false, and an unparsable
                    // GUID falls back to default(Guid).
                    var boolValue = bool.TryParse(parameterDefaultValue, out var parsedBool) ? parsedBool : true;
                    result = isMultiValue ? new object[] { boolValue } : boolValue;
                    break;
                case "guid":
                    var guidValue = Guid.TryParse(parameterDefaultValue, out var parsedGuid) ? parsedGuid : default(Guid);
                    result = isMultiValue ? new object[] { guidValue } : guidValue;
                    break;
                case "string":
                    var stringValue = parameterDefaultValue ?? string.Empty;
                    // For multi-value strings the default text is read as a list and only the
                    // first item is kept. ["north","south"] loses its brackets, splits on commas
                    // to "north" with quotes, and the quotes are trimmed to north. A single value
                    // such as abc passes through unchanged.
                    result = isMultiValue
                        ? new object[] { stringValue.TrimStart('[').TrimEnd(']').Split(',').FirstOrDefault().TrimStart('"').TrimEnd('"') }
                        : stringValue;
                    break;
                default:
                    // Unknown type names keep the raw text, with null turned into an empty string.
                    var otherValue = parameterDefaultValue ?? string.Empty;
                    result = isMultiValue ? new object[] { otherValue } : otherValue;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Enforces naming and grouping rules over the whole field list, testing them in a fixed
        /// order and returning only the first failure, or null when all pass.
        /// </summary>
        public sealed class CheckGeneralValidator : IDatasetModelValidatorItem
        {

            public List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context, ILogger logger)
            {
                var allFields = context.DatasetDoc.Fields;
                // Names are compared ignoring case, so fields "Sales" and "sales" count as
                // duplicates and give E_10030.
                var fieldNameGrouping = allFields.GroupBy(s => s.Name, StringComparer.InvariantCultureIgnoreCase);
                if (fieldNameGrouping.Any(s => s.Count() > 1))
                {
                    return new List<DatasetModelValidationResult>() { PredefinedValidationResults.E_10030 };
                }

                // A missing group field list is treated as no grouping, so the grouping checks
                // below are skipped.
                var groupFields = context.DatasetDoc.GroupFields ?? Enumerable.Empty<DataSetField>();
                // Only "Normal" and "GroupBySqlExpression" fields may be group fields; any other
                // field type in that list gives E_10031.
                if (groupFields.Any(s => s.FieldType != "GroupBySqlExpression" && s.FieldType != "Normal"))
                {
                    return new List<DatasetModelValidationResult>() { PredefinedValidationResults.E_10031 };
                }

                if (groupFields.Any())
                {
                    // When grouping is on, plain "SqlExpression" fields are not allowed at all and
                    // give E_10032.
                    if (allFields.Any(s => s.FieldType == "SqlExpression"))
                    {
                        return new List<DatasetModelValidationResult>() { PredefinedValidationResults.E_10032 };
                    }

                    // Every Normal or GroupBySqlExpression field must also appear among the group
                    // fields. Except with this comparer finds the first such field that has no
                    // matching group field, and that field gives E_10033. Group fields missing
                    // from the field list are not reported by this check.
                    var comparer = new DataSetFieldComparer();
                    var miss = allFields.Where(s => s.FieldType == "GroupBySqlExpression" || s.FieldType == "Normal").Except(groupFields, comparer).FirstOrDefault();
                    if (miss != null)
                    {
                        return new List<DatasetModelValidationResult>() { PredefinedValidationResults.E_10033 };
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Treats two fields as equal when all eight descriptive properties match exactly. Two
        /// separate objects describing the same field therefore match.
        /// </summary>
        private class DataSetFieldComparer : IEqualityComparer<DataSetField>
        {
            public bool Equals(DataSetField x, DataSetField y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                return x.Name == y.Name
                    && x.DataField == y.DataField
                    && x.TypeName == y.TypeName
                    && x.TableName == y.TableName
                    && x.Description == y.Description
                    && x.FieldType == y.FieldType
                    && x.Format == y.Format
                    && x.Aggregation == y.Aggregation;
            }

            /// <summary>
            /// Hashes the concatenation of the same eight properties, so fields equal under Equals
            /// produce the same hash; null properties add nothing to the string.
            /// </summary>
            public int GetHashCode(DataSetField obj)
            {
                if (obj == null)
                {
                    return 0;
                }

                var hashCode = (string.Empty 
                    + obj.Name + obj.DataField + obj.TypeName
                    + obj.TableName + obj.Description + obj.FieldType
                    + obj.Format + obj.Aggregation)
                    .GetHashCode();

                return hashCode;
            }
        }

        /// <summary>
        /// Checks references across the whole dataset. Each calculated field must parse, must not
        /// be in a reference cycle or reference itself, and may use only known non-category fields.
        /// Each category field may use only normal, calculated or SQL expression fields. The first
        /// problem found is returned.
        /// </summary>
        public sealed class CheckFieldReferencesValidator : IDatasetModelValidatorItem
        {
            public List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context, ILogger logger)
            {
                // Grouping by FieldType once lets each list below be taken by exact,
                // case-sensitive type name, with an empty list when a type is absent.
                var lookupByType = context.DatasetDoc.Fields.ToLookup(f => f.FieldType);
                var normalFields = lookupByType.Contains("Normal") ? lookupByType["Normal"].ToList() : new List<DataSetField>();
                var calcFields = lookupByType.Contains("Calculated") ? lookupByType["Calculated"].ToList() : new List<DataSetField>();
                var aggFields = lookupByType.Contains("Aggregation") ? lookupByType["Aggregation"].ToList() : new List<DataSetField>();
                var catFields = lookupByType.Contains("Category") ? lookupByType["Category"].ToList() : new List<DataSetField>();
                var sqlExprFields = lookupByType.Contains("SqlExpression") ? lookupByType["SqlExpression"].ToList() : new List<DataSetField>();
                var groupBySqlExprFields = lookupByType.Contains("GroupBySqlExpression") ? lookupByType["GroupBySqlExpression"].ToList() : new List<DataSetField>();
                var aggSqlExprFields = lookupByType.Contains("AggregationSqlExpression") ? lookupByType["AggregationSqlExpression"].ToList() : new List<DataSetField>();

                // More than 1024 normal fields is rejected with E_10021, which reports the actual
                // count.
                if (normalFields.Count > 1024)
                {
                    return new List<DatasetModelValidationResult>()
                    {
                        PredefinedValidationResults.E_10021.AddInfo("currentCount", normalFields.Count)
                    };
                }

                // Maps each calculated field name, ignoring case, to the names its expression
                // references; this map feeds the cycle check.
                var calcDefNameToRefs = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var calcField in calcFields)
                {
                    var fieldReferences = GetFieldReferences(calcField);
                    var refsFromCalcDef = fieldReferences.Item1;
                    var fromValidation = fieldReferences.Item2;
                    // A parse failure that is not marked as a warning becomes the result of the
                    // whole validator.
                    if (fromValidation.Any(r => !r.IsWarning))
                    {
                        return fromValidation;
                    }

                    calcDefNameToRefs.Add(calcField.Name, refsFromCalcDef);
                }

                // The checker receives the name-to-references map. A non-empty result is the name
                // of a calculated field it found in a cycle, reported as E_10023.
                var checker = new CircleReferenceChecker(calcDefNameToRefs);
                var firstCircleReference = checker.GetFirstCircleReference();
                if (!string.IsNullOrEmpty(firstCircleReference))
                {
                    return new List<DatasetModelValidationResult>()
                    {
                        PredefinedValidationResults.E_10023.AddInfo("calculatedField", firstCircleReference)
                    };
                }

                // These are the names a calculated field may reference: calculated, normal, SQL
                // expression, aggregation and the two grouped SQL expression kinds. Category
                // fields are absent, so a calculated field that names a category field fails with
                // E_10008.
                var fieldGroupings = new List<List<DataSetField>>()
                {
                    calcFields,
                    normalFields,
                    sqlExprFields,
                    aggFields,
                    groupBySqlExprFields,
                    aggSqlExprFields
                };

                foreach (var calcDef in calcFields)
                {
                    // Each expression is parsed again here; the first pass already returned on any
                    // non-warning parse error.
                    var referredNameList = GetFieldReferences(calcDef).Item1;
                    // Self-reference is matched ignoring case, so a field Total whose expression
                    // uses total is rejected with E_10022.
                    if (referredNameList.Any(referred => referred.Equals(calcDef.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // can't reference itself
                        return new List<DatasetModelValidationResult>()
                        {
                            PredefinedValidationResults.E_10022.AddInfo("calculatedField", calcDef.Name)
                        };
                    }

                    foreach (var referredName in referredNameList)
                    {
                        // A referenced name passes if any field in those groups has that name,
                        // ignoring case. The first unknown name ends validation with E_10008
                        // naming both fields.
                        if (fieldGroupings.Any(c => c.FirstOrDefault(s => s.Name.Equals(referredName, StringComparison.InvariantCultureIgnoreCase)) != null))
                        {
                            continue;
                        }

                        return new List<DatasetModelValidationResult>()
                        {
                            PredefinedValidationResults.E_10008.AddInfo("calculatedField", calcDef.Name).AddInfo("referredField", referredName)
                        };
                    }
                }

                // Category fields are parsed the same way, but their references may only resolve
                // to normal, calculated or SQL expression fields. Names of aggregation-type fields
                // or other categories give E_10012.
                foreach (var catField in catFields)
                {
                    var fieldReferences = GetFieldReferences(catField);
                    var refs = fieldReferences.Item1;
                    var fromValidation = fieldReferences.Item2;
                    if (fromValidation.Any(r => !r.IsWarning))
                    {
                        return fromValidation;
                    }

                    foreach (var refName in refs)
                    {
                        var normalFieldDef = new List<DataSetField>();
                        normalFieldDef.AddRange(normalFields);
                        normalFieldDef.AddRange(calcFields);
                        normalFieldDef.AddRange(sqlExprFields);

                        var fieldIdentified = normalFieldDef.FirstOrDefault(c => c.Name.Equals(refName, StringComparison.InvariantCultureIgnoreCase));
                        if (fieldIdentified == null)
                        {
                            return new List<DatasetModelValidationResult>()
                            {
                                PredefinedValidationResults.E_10012.AddInfo("categoryField", catField.Name).AddInfo("referredField", refName)
                            };
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Rejects a filter condition tree that contains an empty group anywhere below its root,
        /// returning E_10029 for the first one found.
        /// </summary>
        public sealed class CheckFilterConditionsValidator : IDatasetModelValidatorItem
        {
            public List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context, ILogger logger)
            {
                var filterTree = context.DatasetDoc.FilterConditions;
                // A missing tree, or one its IsEmpty method reports as empty, has nothing to check
                // and passes.
                if (filterTree == null || filterTree.IsEmpty())
                {
                    return null;
                }

                foreach (var filter in filterTree.ConditionItems)
                {
                    if (CheckEmptyGroupInFilterConditions(filter))
                    {
                        return new List<DatasetModelValidationResult>()
                        {
                            PredefinedValidationResults.E_10029
                        };
                    }
                }

                return null;

            }

            /// <summary>
            /// Recursively walks a filter node. Rule nodes are leaves and never count as empty. Any
            /// other node is empty when it has no child items, or contains an empty group at any
            /// depth. Example: a group whose only child is a group with no items returns true.
            /// </summary>
            private static bool CheckEmptyGroupInFilterConditions(DataSetFilterTree filter)
            {
                if (filter.ConditionType != ConditionType.Rule)
                {
                    if (filter.ConditionItems == null || filter.ConditionItems.Count == 0)
                    {
                        //It is empty filter group
                        return true;
                    }

                    foreach (var f in filter.ConditionItems)
                    {
                        if (CheckEmptyGroupInFilterConditions(f))
                        {
                            return true;
                        }
                    }
                }

                return false;

            }
        }

        /// <summary>
        /// Checks that every parameter used by calculated fields, SQL expression fields, filters,
        /// custom SQL tables and stored procedure arguments is defined among the query parameters.
        /// It also checks that context parameters are not used where they are not allowed. Checks
        /// run in a fixed order and return the first failure. The custom SQL and procedure check is
        /// the exception: it gathers every missing name into one result.
        /// </summary>
        public sealed class CheckParametersValidator : IDatasetModelValidatorItem
        {
            public List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context, ILogger logger)
            {
                // The context parameter lists are filled only for indexed datasets. Otherwise they
                // stay empty, and the context checks below never fire.
                var indexed = context.DatasetDoc.Indexed;
                var ctx = new ParameterContext
                {
                    paramDefs = context.DatasetDoc.Query.QueryParameters.Select(p => p.Name.TrimStart('@')).ToList()
                };

                var lookupByFieldType = context.DatasetDoc.Fields.ToLookup(f => f.FieldType);
                // Only text-type custom SQL tables contribute SQL text; stored procedure tables
                // are handled through their parameter lists.
                var customSqlTableList = context.DatasetDoc.CustomSqlTables.Where(t => t.QueryType == QueryType.Text).Select(t => t.SqlCommand).ToList();
                var parameterListInProcedure = new List<string>();
                // When any stored procedure table exists, every custom table's procedure
                // parameters are scanned. For parameters whose value type is "Parameter", the
                // default value is kept as the name of a query parameter and checked near the end.
                if (context.DatasetDoc.CustomSqlTables.Any(t => t.QueryType == QueryType.StoredProcedure))
                {
                    foreach (var customTable in context.DatasetDoc.CustomSqlTables)
                    {
                        foreach (var parameter in customTable.ProcedureParameters.Parameters)
                        {
                            if (parameter.ParameterValueType == "Parameter")
                            {
                                parameterListInProcedure.Add(parameter.ParameterDefaultValue);
                            }
                        }
                    }
                }

                var usercontextParamDefs = new List<string>();
                var orgcontextParamDefs = new List<string>();
                if (indexed)
                {
                    // Parameters are split by their ParameterType text, "User Context" or
                    // "Organization Context", with @ removed as in the full list.
                    usercontextParamDefs = context.DatasetDoc.Query.QueryParameters.Where(p => p.ParameterType == "User Context").Select(p => p.Name.TrimStart('@')).ToList();
                    orgcontextParamDefs = context.DatasetDoc.Query.QueryParameters.Where(p => p.ParameterType == "Organization Context").Select(p => p.Name.TrimStart('@')).ToList();
                }

                var calcFields = lookupByFieldType.Contains("Calculated") ? lookupByFieldType["Calculated"].ToList() : new List<DataSetField>();
                var groupBySqlExprFields = lookupByFieldType.Contains("GroupBySqlExpression") ? lookupByFieldType["GroupBySqlExpression"].ToList() : new List<DataSetField>();
                var aggSqlExprFields = lookupByFieldType.Contains("AggregationSqlExpression") ? lookupByFieldType["AggregationSqlExpression"].ToList() : new List<DataSetField>();
                var memberSqlExprFields = lookupByFieldType.Contains("SqlExpression") ? lookupByFieldType["SqlExpression"].ToList() : new List<DataSetField>();
                // Filters from the flat list and rule nodes from the condition tree are checked
                // together; a null flat list counts as empty.
                var filterList = context.DatasetDoc.Filters?.ToList() ?? new List<DataSetFilter>();
                if (context.DatasetDoc.FilterConditions != null)
                {
                    filterList = filterList.Concat(context.DatasetDoc.FilterConditions.ToRuleList()).ToList();
                }

                foreach (var calcDef in calcFields)
                {
                    // Calculated fields are parsed, so only real parameter nodes count, unlike the
                    // SQL expression fields below, which are scanned with the regex.
                    var fieldReferences = GetParameterReferences(calcDef);
                    var refsFromCalcDef = fieldReferences.Item1;
                    var fromValidation = fieldReferences.Item2;
                    if (fromValidation.Any(r => !r.IsWarning))
                    {
                        return fromValidation;
                    }

                    foreach (var paramRefName in refsFromCalcDef)
                    {
                        // The lookup ignores case and returns the defined spelling; a missing
                        // definition gives E_10013.
                        var found = ctx.paramDefs.FirstOrDefault(pDef => pDef.Equals(paramRefName, StringComparison.InvariantCultureIgnoreCase));
                        if (found == null)
                        {
                            return new List<DatasetModelValidationResult>()
                            {
                                PredefinedValidationResults.E_10013
                                    .AddInfo("calculatedField", calcDef.Name)
                                    .AddInfo("referredParameter", paramRefName)
                            };
                        }

                        // A calculated field may not use a context parameter. User context is
                        // tested before organization context, and either gives E_10019 with the
                        // context named.
                        if (usercontextParamDefs.Any(p => p.Contains(found)))
                        {
                            return new List<DatasetModelValidationResult>()
                                {
                                    PredefinedValidationResults.E_10019
                                        .AddInfo("calculatedField", calcDef.Name)
                                        .AddInfo("referredParameter", paramRefName)
                                        .AddInfo("context", "UserContext")
                                };
                        }
                        else if (orgcontextParamDefs.Any(p => p.Contains(found)))
                        {
                            return new List<DatasetModelValidationResult>()
                                {
                                    PredefinedValidationResults.E_10019
                                        .AddInfo("calculatedField", calcDef.Name)
                                        .AddInfo("referredParameter", paramRefName)
                                        .AddInfo("context", "OrganizationContext")
                                };
                        }
                    }
                }

                // SQL expression, group-by SQL expression and aggregation SQL expression fields
                // are checked in that order, and the first non-null result is returned.
                var memberSqlExprFieldResults = CheckDataSetFields(memberSqlExprFields, ctx.paramDefs, usercontextParamDefs, orgcontextParamDefs);
                if (memberSqlExprFieldResults != null) return memberSqlExprFieldResults;
                var groupBySqlExprFieldResults = CheckDataSetFields(groupBySqlExprFields, ctx.paramDefs, usercontextParamDefs, orgcontextParamDefs);
                if (groupBySqlExprFieldResults != null) return groupBySqlExprFieldResults;
                var aggSqlExprFieldResults = CheckDataSetFields(aggSqlExprFields, ctx.paramDefs, usercontextParamDefs, orgcontextParamDefs);
                if (aggSqlExprFieldResults != null) return aggSqlExprFieldResults;

                foreach (var filterDefinition in filterList)
                {
                    // Only filters whose value type is "Parameter" hold parameter names in their
                    // values.
                    if (filterDefinition.FilterValueDataType != "Parameter")
                    {
                        continue;
                    }

                    var paramReference = string.Empty;
                    var paramReference2 = string.Empty;
                    // A multi-value filter stores its value as a collection, and its first element
                    // is taken as the parameter name. For BETWEEN, the second bound is read from
                    // an array or a scalar; it is read only when First is a collection.
                    if (CheckEnumerable(filterDefinition.FilterValue.First, out var valueArray))
                    {
                        paramReference = valueArray.First().ToString();

                        if (filterDefinition.Operator.Equals("BETWEEN", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (CheckEnumerable(filterDefinition.FilterValue.Second, out var valueArray2))
                            {
                                paramReference2 = valueArray2.First().ToString();
                            }
                            else
                            {
                                paramReference2 = filterDefinition.FilterValue.Second.ToString();
                            }
                        }
                    }
                    else
                    {
                        paramReference = filterDefinition.FilterValue.First.ToString();
                    }

                    // Names are compared without the @, so a filter value "@Region" matches a
                    // definition "Region"; an empty second reference is skipped.
                    var results = CheckParameterReference(paramReference.TrimStart('@'), filterDefinition, ref ctx);
                    if (results != null)
                    {
                        return results;
                    }

                    if (!string.IsNullOrEmpty(paramReference2))
                    {
                        var results2 = CheckParameterReference(paramReference2.TrimStart('@'), filterDefinition, ref ctx);
                        if (results2 != null)
                        {
                            return results2;
                        }
                    }
                }

                // Context parameters may not appear in text custom SQL. The test lowercases both
                // sides and looks for the name anywhere in the SQL text. The first user context
                // match, then the first organization context match, gives E_10018.
                foreach (var paramName in usercontextParamDefs)
                {
                    if (customSqlTableList.Any(sql => sql.ToLowerInvariant().Contains(paramName.ToLowerInvariant())))
                    {
                        return new List<DatasetModelValidationResult>()
                            {
                                PredefinedValidationResults.E_10018
                                    .AddInfo("referredParameter", paramName)
                                    .AddInfo("context", "UserContext")
                            };
                    }
                }

                foreach (var paramName in orgcontextParamDefs)
                {
                    if (customSqlTableList.Any(sql => sql.ToLowerInvariant().Contains(paramName.ToLowerInvariant())))
                    {
                        return new List<DatasetModelValidationResult>()
                        {
                            PredefinedValidationResults.E_10018
                                .AddInfo("referredParameter", paramName)
                                .AddInfo("context", "OrganizationContext")
                        };
                    }
                }

                // Collects undefined names from both custom SQL text and procedure arguments so
                // they can be reported together.
                var validationResultsfromCustomSqlTables = new List<string>();
                foreach (var paramNameAndSql in customSqlTableList)
                {
                    // Names read from each SQL text are compared after removing @ using
                    // List.Contains, which is case-sensitive. Because of the break, only the first
                    // undefined name per SQL text is recorded.
                    var paramListInCustomSqlTable = ReadParametersInCustomSqlTable(paramNameAndSql);
                    foreach (var paramName in paramListInCustomSqlTable.Select(p => p.TrimStart('@')))
                    {
                        if (!ctx.paramDefs.Contains(paramName))
                        {
                            validationResultsfromCustomSqlTables.Add(paramName);
                            break;
                        }
                    }
                }

                foreach (var procedureParamName in parameterListInProcedure)
                {
                    // Procedure argument names are compared ignoring case. Every undefined one is
                    // recorded, so the same name can appear more than once in the joined list.
                    if (!ctx.paramDefs.Any(p => p.ToLowerInvariant() == procedureParamName.ToLowerInvariant()))
                    {
                        validationResultsfromCustomSqlTables.Add(procedureParamName);
                    }
                }

                // All collected names are joined with commas, so missing "a" and "b" give "a,b" in
                // a single E_10036 result.
                if (validationResultsfromCustomSqlTables.Count > 0)
                {
                    return new List<DatasetModelValidationResult>()
                    {
                        PredefinedValidationResults.E_10036.AddInfo("referredParameters", string.Join(",", validationResultsfromCustomSqlTables))
                    };
                }

                return null;
            }

            private List<DatasetModelValidationResult> CheckDataSetFields(List<DataSetField> dataSetFields, List<string> paramDefs, List<string> userContextParamDefs, List<string> organizationContextParamDefs)
            {
                foreach (var sqlExpField in dataSetFields)
                {
                    var sqlExpResult = _regexGrabParameter.Match(sqlExpField.DataField);
                    while (sqlExpResult.Success)
                    {
                        // Example: in "@Rate * x" the match "@Rate" becomes "Rate" and is looked
                        // up ignoring case; an undefined name ends the scan with an error.
                        var paramRefName = sqlExpResult.Value.TrimStart('@');
                        var found = paramDefs.FirstOrDefault(pDef => pDef.Equals(paramRefName, StringComparison.InvariantCultureIgnoreCase));
                        if (found == null)
                        {
                            if (sqlExpField.FieldType == "SqlExpression")
                            {
                                return new List<DatasetModelValidationResult>()
                                {
                                    PredefinedValidationResults.E_10014
                                        .AddInfo("sqlExpression", sqlExpField.Name)
                                        .AddInfo("table", sqlExpField.TableName)
                                        .AddInfo("referredParameter", paramRefName)
                                };
                            }
                            else
                            {
                                return new List<DatasetModelValidationResult>()
                                {
                                    PredefinedValidationResults.E_10034.AddInfo("referredParameter", paramRefName)
                                };
                            }
                        }

                        // User context is tested before organization context, so a name in both
                        // lists is reported as user context.
                        if (userContextParamDefs.Any(p => p.Contains(found)))
                        {
                            if (sqlExpField.FieldType == "SqlExpression")
                            {
                                return new List<DatasetModelValidationResult>()
                                    {
                                        PredefinedValidationResults.E_10020
                                            .AddInfo("sqlExpression", sqlExpField.Name)
                                            .AddInfo("table", sqlExpField.TableName)
                                            .AddInfo("referredParameter", paramRefName)
                                            .AddInfo("context", "UserContext")
                                    };
                            }
                            else
                            {
                                return new List<DatasetModelValidationResult>()
                                {
                                    PredefinedValidationResults.E_10035
                                        .AddInfo("referredParameter", paramRefName)
                                        .AddInfo("context", "UserContext")
                                };
                            }
                        }

                        if (organizationContextParamDefs.Any(p => p.Contains(found)))
                        {
                            if (sqlExpField.FieldType == "SqlExpression")
                            {
                                return new List<DatasetModelValidationResult>()
                                    {
                                        PredefinedValidationResults.E_10020
                                            .AddInfo("sqlExpression", sqlExpField.Name)
                                            .AddInfo("table", sqlExpField.TableName)
                                            .AddInfo("referredParameter", paramRefName)
                                            .AddInfo("context", "OrganizationContext")
                                    };
                            }
                            else
                            {
                                return new List<DatasetModelValidationResult>()
                                {
                                    PredefinedValidationResults.E_10035
                                        .AddInfo("referredParameter", paramRefName)
                                        .AddInfo("context", "OrganizationContext")
                                };
                            }
                        }

                        sqlExpResult = sqlExpResult.NextMatch();
                    }
                }
                return null;
            }

            /// <summary>
            /// Reports whether a filter value is a collection of reference-type items. Through
            /// IEnumerable&lt;object&gt; covariance an object[] or a List&lt;string&gt; qualifies,
            /// while a string or an int[] does not. Null returns false.
            /// </summary>
            internal static bool CheckEnumerable(object modelValue, out IEnumerable<object> valueArray)
            {
                valueArray = null;
                if (modelValue != null && !(modelValue is string) && modelValue is IEnumerable<object> enumerable)
                {
                    valueArray = enumerable;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Returns E_10015 naming the filter expression when the bare name is not among the
            /// defined parameters, matched ignoring case, and null when it is. The context is
            /// passed by reference but only read.
            /// </summary>
            internal static List<DatasetModelValidationResult> CheckParameterReference(string paramReference, DataSetFilter filterDefinition, ref ParameterContext parameterContext)
            {
                var found = parameterContext.paramDefs.FirstOrDefault(pDef => pDef.Equals(paramReference, StringComparison.InvariantCultureIgnoreCase));
                if (found == null)
                {
                    return new List<DatasetModelValidationResult>()
                    {
                        PredefinedValidationResults.E_10015
                            .AddInfo("filter", filterDefinition.FilterExpression)
                            .AddInfo("referredParamater", paramReference)
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Checks only the context's SpecificField and the fields it reaches, walking references
        /// depth-first with explicit stacks instead of scanning all fields. Each expanded field's
        /// reference list is recorded in the context's FieldReferenceMap. A specific field that is
        /// neither calculated nor category passes without checks.
        /// </summary>
        public sealed class CheckSpecificFieldReferencesValidator : IDatasetModelValidatorItem
        {
            public List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context, ILogger logger)
            {
                var lookupByType = context.DatasetDoc.Fields.ToLookup(f => f.FieldType);
                var normalFields = lookupByType.Contains("Normal") ? lookupByType["Normal"].ToList() : new List<DataSetField>();
                var calcFields = lookupByType.Contains("Calculated") ? lookupByType["Calculated"].ToList() : new List<DataSetField>();
                var aggFields = lookupByType.Contains("Aggregation") ? lookupByType["Aggregation"].ToList() : new List<DataSetField>();
                var catFields = lookupByType.Contains("Category") ? lookupByType["Category"].ToList() : new List<DataSetField>();
                var sqlExprFields = lookupByType.Contains("SqlExpression") ? lookupByType["SqlExpression"].ToList() : new List<DataSetField>();
                var groupBySqlExprFields = lookupByType.Contains("GroupBySqlExpression") ? lookupByType["GroupBySqlExpression"].ToList() : new List<DataSetField>();
                var aggSqlExprFields = lookupByType.Contains("AggregationSqlExpression") ? lookupByType["AggregationSqlExpression"].ToList() : new List<DataSetField>();
                var specificField = context.SpecificField;
                var fieldType = specificField.FieldType;

                if (new string[] { "Calculated", "Category" }.Contains(fieldType))
                {
                    // Calculated entries carry the set of calculated names on the path that
                    // reached them, which is used for cycle detection. allCalcNameHash holds every
                    // calculated field already queued, so each is expanded once.
                    var ctx = new FieldReferenceStacks
                    {
                        calcStacks = new Stack<(DataSetField, HashSet<string>)>(),
                        catStacks = new Stack<DataSetField>(),
                        allCalcNameHash = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase),
                    };

                    // The starting field begins its own path. Its return value is ignored because
                    // an empty path cannot contain a repeat.
                    PushToStackAndCheckEarly(specificField, null, ref ctx);

                    // These are the non-calculated names a calculated field may use. Calculated
                    // names are resolved separately so they can be followed, and category names
                    // are not allowed.
                    var fieldGroupings = new List<List<DataSetField>>()
                    {
                        normalFields,
                        sqlExprFields,
                        aggFields,
                        groupBySqlExprFields,
                        aggSqlExprFields
                    };
                    // Each pass pops at most one calculated entry and one category entry; the loop
                    // ends when both stacks are empty.
                    while (ctx.calcStacks.Count > 0 || ctx.catStacks.Count > 0)
                    {
                        if (ctx.calcStacks.Count > 0)
                        {
                            var topCalc = ctx.calcStacks.Pop();
                            var calcField = topCalc.Item1;
                            // Path example: A references B and B references A. A is pushed with
                            // {A}, then B with {A, B}. When B's reference to A is followed, A is
                            // already in the copied path, so E_10023 names A.
                            var parentCalcNameHash = topCalc.Item2;

                            var fieldReferences = GetFieldReferences(calcField);
                            var refList = fieldReferences.Item1;
                            var fromValidation = fieldReferences.Item2;
                            if (fromValidation.Any(r => !r.IsWarning))
                            {
                                return fromValidation;
                            }

                            if (refList.Any(referred => referred.Equals(calcField.Name, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                // can't reference itself
                                return new List<DatasetModelValidationResult>()
                                {
                                    PredefinedValidationResults.E_10022.AddInfo("calculatedField", calcField.Name)
                                };
                            }
                            // Records this field's references for the caller; each calculated
                            // field reaches this line once, since it is queued only once.
                            context.FieldReferenceMap.Add(calcField.Name, refList);

                            foreach (var referredName in refList)
                            {
                                var referredCalcField = calcFields.FirstOrDefault(c => c.Name.Equals(referredName, StringComparison.InvariantCultureIgnoreCase));
                                if (referredCalcField != null)
                                {
                                    // Each child gets its own copy of the parent path, so sibling
                                    // branches do not see each other's names and only ancestors
                                    // count as a repeat.
                                    var newPath = new HashSet<string>(parentCalcNameHash, StringComparer.InvariantCultureIgnoreCase);
                                    var result = PushToStackAndCheckEarly(referredCalcField, newPath, ref ctx);
                                    if (result != null)
                                    {
                                        return result;
                                    }
                                }
                                else if (fieldGroupings.Any(c => c.FirstOrDefault(s => s.Name.Equals(referredName, StringComparison.InvariantCultureIgnoreCase)) != null))
                                {
                                    continue;
                                }
                                else
                                {
                                    return new List<DatasetModelValidationResult>()
                                    {
                                        PredefinedValidationResults.E_10008.AddInfo("calculatedField", calcField.Name).AddInfo("referredField", referredName)
                                    };
                                }
                            }
                        }

                        if (ctx.catStacks.Count > 0)
                        {
                            // Only the starting field can be a category, since both calculated and
                            // category references push calculated fields only.
                            var catField = ctx.catStacks.Pop();
                            var fieldReferences = GetFieldReferences(catField);
                            var refs = fieldReferences.Item1;
                            var fromValidation = fieldReferences.Item2;
                            if (fromValidation.Any(r => !r.IsWarning))
                            {
                                return fromValidation;
                            }

                            context.FieldReferenceMap.Add(catField.Name, refs);

                            foreach (var refName in refs)
                            {
                                // Category references may resolve to normal, calculated or SQL
                                // expression fields. A calculated one is then followed as a new
                                // walk with a fresh path.
                                var normalFieldDef = new List<DataSetField>();
                                normalFieldDef.AddRange(normalFields);
                                normalFieldDef.AddRange(calcFields);
                                normalFieldDef.AddRange(sqlExprFields);

                                var fieldIdentified = normalFieldDef.FirstOrDefault(c => c.Name.Equals(refName, StringComparison.InvariantCultureIgnoreCase));
                                if (fieldIdentified == null)
                                {
                                    return new List<DatasetModelValidationResult>()
                                    {
                                        PredefinedValidationResults.E_10012.AddInfo("categoryField", catField.Name).AddInfo("referredField", refName)
                                    };
                                }
                                else if (fieldIdentified.FieldType == "Calculated")
                                {
                                    var result = PushToStackAndCheckEarly(fieldIdentified, null, ref ctx);
                                    if (result != null)
                                    {
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }

            internal struct FieldReferenceStacks
            {
                public Stack<(DataSetField, HashSet<string>)> calcStacks;
                public Stack<DataSetField> catStacks;
                public HashSet<string> allCalcNameHash;
            }

            /// <summary>
            /// Queues a field for expansion. A calculated field first has its name added to the
            /// given path; if the name is already there, E_10023 is returned. Otherwise it is
            /// pushed only the first time it is seen overall. Category fields are always pushed,
            /// and other types are ignored. Returns null unless a cycle is found.
            /// </summary>
            internal static List<DatasetModelValidationResult> PushToStackAndCheckEarly(DataSetField field, HashSet<string> refPathHash, ref FieldReferenceStacks stacks)
            {
                if (field.FieldType == "Calculated")
                {
                    if (refPathHash == null)
                    {
                        refPathHash = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                    }
                    if (!refPathHash.Add(field.Name))
                    // if a calc field reference all ready exist in ref path, it should be circle reference
                    {
                        return new List<DatasetModelValidationResult>()
                        {
                            PredefinedValidationResults.E_10023.AddInfo("calculatedField", field.Name)
                        };
                    }

                    if (stacks.allCalcNameHash.Add(field.Name))
                        // if it is new field, push it into stack.
                    {
                        stacks.calcStacks.Push((field, refPathHash));
                    }
                }

                else if (field.FieldType == "Category")
                {
                    stacks.catStacks.Push(field);
                }

                return null;
            }
        }

        /// <summary>
        /// Applies only when incremental update settings exist. It then rejects setups it cannot
        /// support, in priority order, returning the first matching error.
        /// </summary>
        public sealed class CheckIncrementalUpdateDatasetValidator : IDatasetModelValidatorItem
        {
            public List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context, ILogger logger)
            {
                var doc = context.DatasetDoc;
                if (doc.IncrementalUpdateSettings == null)//没有开启场内更新模式，跳过检查
                {
                    return null;
                }

                // Without a query, the first table is an empty TableQuery, and a null join list is
                // treated as empty.
                var allNativeTables = FlattenTables(doc.Query?.CommandModel.FirstTable ?? new TableQuery(), doc.Query?.CommandModel.JoinRelations);
                // Only native tables are compared for data source; with none, Any returns false
                // before First is ever called.
                var nativeTables = allNativeTables.Where(s => s.TableType == TableType.NativeTable);
                //实体列
                var colNameList = doc.Fields?.Select(x => x.Name).ToList();
                //分类类型的字段列表
                var categoryColNameList = doc.Fields?.Where(x => x.FieldType.Equals("Category", StringComparison.OrdinalIgnoreCase)).ToList();
                //场内增量更新筛选条件
                var IncrementalUpdateSettings = doc.IncrementalUpdateSettings ?? new IncrementalUpdateSettings();
                var filters = IncrementalUpdateSettings.Filters;
                var orderList = IncrementalUpdateSettings.OrderList;

                //是否存在不同于首表的数据源
                var diffDatasourceId = nativeTables.Any(s=>s.DataSourceId != nativeTables.First().DataSourceId);
                //是否包含自定义Sql表
                var containCustomSqlTable = allNativeTables.Any(s => s.TableType == TableType.CustomSqlTable);
                //有无分组字段
                var hasGroupFields = doc.GroupFields != null && doc.GroupFields.Any();
                //场内增量更新筛选条件中是否包含分类字段
                var filterHasCategory = IncrementalUpdateSettings.Filters.Any(x => categoryColNameList.Any(y=>y.Name.Equals(string.IsNullOrEmpty(x.Name) ? x.Field :x.Name, StringComparison.OrdinalIgnoreCase)));
                //是否配置排序方式
                var configOrder = orderList.Count == 0;
                //是否配置筛选方式
                var configFilter = doc.IncrementalUpdateSettings.Filters.Count == 0;
                //筛选条件中是否包含未知数据列
                var filterHasUnknowField = IncrementalUpdateSettings.Filters.Any(x => !colNameList.Any(y => y.Equals(string.IsNullOrEmpty(x.Name) ? x.Field : x.Name, StringComparison.OrdinalIgnoreCase)));

                // Priority order: mixed data sources (E_40001), any custom SQL table (E_40002),
                // group fields (E_40003), a filter on a category field (E_40004), a filter on a
                // name not in the field list (E_40005), then an empty order list or empty filter
                // list (E_40006). A filter is matched by its Name, or by Field when Name is empty,
                // ignoring case.
                if (diffDatasourceId)
                {
                    return new List<DatasetModelValidationResult> { PredefinedValidationResults.E_40001 };
                }
                else if (containCustomSqlTable)
                {
                    return new List<DatasetModelValidationResult> { PredefinedValidationResults.E_40002 };
                }
                else if (hasGroupFields)
                {
                    return new List<DatasetModelValidationResult> { PredefinedValidationResults.E_40003 };
                }
                else if (filterHasCategory)
                {
                    return new List<DatasetModelValidationResult> { PredefinedValidationResults.E_40004 };
                }
                else if (filterHasUnknowField)
                {
                    return new List<DatasetModelValidationResult> { PredefinedValidationResults.E_40005 };
                }
                else if (configOrder || configFilter)
                {
                    return new List<DatasetModelValidationResult> { PredefinedValidationResults.E_40006 };
                }

                return null;
            }
            /// <summary>
            /// Lists the first table and each join's right table, each followed by its member
            /// tables when UnionType is not zero; nesting is expanded one level only.
            /// </summary>
            private IEnumerable<TableQuery> FlattenTables(TableQuery firstTable, List<JoinQuery> JoinQuerys)
            {
                return Enumerable.Repeat(firstTable, 1)
                    .Concat((JoinQuerys ?? Enumerable.Empty<JoinQuery>()).Select(s => s.RightTable))
                    .Select(s =>
                        Enumerable.Repeat(s, 1)
                        .Concat(s.UnionType != 0 ? s.Tables : Enumerable.Empty<TableQuery>())
                    ).SelectMany(s => s);
            }
        }
        /// <summary>
        /// Runs the dataset query with default parameter values to see whether it executes, unless
        /// a context-type parameter feeds a table filter.
        /// </summary>
        public sealed class CheckRuntimeResultValidator : IDatasetModelValidatorItem
        {

            public List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context, ILogger logger)
            {
                // These are the parameters whose type contains "Context" ignoring case, such as
                // "User Context".
                var indexed = context.DatasetDoc.Query.QueryParameters.Where(p => p.ParameterType.ToUpper().Contains("Context".ToUpper()));

                var tableList = new List<TableQuery>();
                tableList.Add(context.DatasetDoc.Query.CommandModel.FirstTable);
                tableList.AddRange(context.DatasetDoc.Query.CommandModel.JoinRelations?.Select(jr => jr.RightTable) ?? Enumerable.Empty<TableQuery>());

                var allParamTypeFilters = tableList.SelectMany(t => t.Filters.Where(f => f.FilterValueDataType.ToUpper() == "Parameter".ToUpper()));

                // If a parameter filter on the first table or a joined table uses one of those
                // parameters as either bound, the runtime check is skipped and the validator
                // passes. The bound is compared with the parameter name ignoring case.
                if (indexed.Any(p => allParamTypeFilters.Any(pf => pf.FilterValue.First?.ToString().ToUpper() == p.Name.ToUpper()) ||
                    allParamTypeFilters.Any(pf => pf.FilterValue.Second?.ToString().ToUpper() == p.Name.ToUpper())))
                {
                    return null;
                }
                var paramList = new Dictionary<string, object>();
                // Every query parameter gets a typed default from its stored text, keyed by its
                // name as defined.
                foreach (var qparam in context.DatasetDoc.Query.QueryParameters)
                {
                    var defaultValue = CreateParameterDefaultJsonValue(qparam.DataType, qparam.ParameterDefaultValue, qparam.IsMultivalue);
                    paramList.Add(qparam.Name, defaultValue);
                }
                // The query runs with SQL optimization off, against the data sources given in the
                // context.
                var queryParams = new FennetixQueryParameter
                {
                    DataSetDocument = context.DatasetDoc,
                    DataSourceInfos = context.DatasourceInfoList,
                    OptimizeSql = false,
                    Parameters = paramList
                };
                var dsManager = new DatasetManager(context.ProviderManager);
                try
                {
                    var (resultProvider, cleanUp) = dsManager.QueryDataForValidation(queryParams);
                    try
                    {
                        // Materializing the rows forces the query to execute, so errors raised
                        // while reading surface inside this try.
                        var raw = resultProvider.GetRows().ToList();
                    }
                    finally
                    {
                        // Release runs whether reading succeeds or throws, and an exception still
                        // reaches the handlers below.
                        cleanUp.Release();
                    }

                }
                catch (FormatException)
                {
                    // A FormatException gives E_10024 without a message; any other exception gives
                    // E_10016 carrying the exception message.
                    return new List<DatasetModelValidationResult>() { PredefinedValidationResults.E_10024 };
                }
                catch (Exception ex)
                {
                    return new List<DatasetModelValidationResult>()
                    {
                        PredefinedValidationResults.E_10016.AddInfo("message", ex.Message)
                    };
                }
                return null;
            }

        }
    }
}
