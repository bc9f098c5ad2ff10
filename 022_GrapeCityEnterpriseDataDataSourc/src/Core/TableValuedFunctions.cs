/*
 * Registry of built-in table-valued functions, looked up by name without regard to case. Each
 * definition gives its parameters, whether a WITH schema is allowed, and a function deciding the
 * output columns. It also gives an Implement factory that takes the compiled parameter delegates
 * and returns a per-row delegate yielding rows as object arrays. The static constructor registers
 * UnwindArray and UnwindJson after the static initializers have built _funcs and both definitions,
 * and a name may carry only one definition.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal static class TableValuedFunctions
    {



        /// <summary>
        /// Holds a list per name, though AddFunction lets each list keep only one definition.
        /// </summary>
        static readonly Dictionary<string, List<TableValuedFunctionDef>> _funcs =
            new Dictionary<string, List<TableValuedFunctionDef>>(StringComparer.InvariantCultureIgnoreCase);



        /// <summary>
        /// Expands an array value into one row per element, with a single Value column.
        /// </summary>
        private static TableValuedFunctionDef UnwindArray { get; } = new TableValuedFunctionDef
        {
            Signature = "Table UnwindArray(object[] arrayObj)",
            ExplicitSchemaRequirement = ExplicitSchemaRequirement.None,
            Parameters = new List<ParameterDef>
            {
                 new ParameterDef(name:"arrayObj",expectingValueType:typeof(object[]),defaultValue: Array.Empty<object[]>(), parameterType: ParameterType.Required)
                 .ConfigNullValueStrategy(allowNullValue:true,defaultNullValueIsDBNull:true)
            },
            FuncDeterminReturnedColumns = context =>
            {
                // Declared as string because each element is converted with ToString below.
                return new ColumnInfo[] { new ColumnInfo { ColumnName = "Value",DataType =typeof(string) } };
            },
            Implement = (context) =>
            {
                // Item1 is the compiled delegate for arrayObj, evaluated once per input row.
                Func<object, object> rowFunc = context.CompiledParameterFuncs[0].Item1;
                return (row) =>
                {
                    var arrObj = rowFunc(row) as object[];
                    // Anything that is not an object array, including DBNull or a scalar, yields
                    // no rows because of the as cast.
                    if (null == arrObj) return Enumerable.Empty<object[]>();

                    object[][] objs = new object[arrObj.Length][];
                    for (var i = 0; i < arrObj.Length; i++)
                    {
                        // For example, [1, null, "a"] gives the rows ["1"], [DBNull] and ["a"].
                        objs[i] = new object[] { arrObj[i]?.ToString() ?? (object)DBNull.Value };
                    }

                    return objs;
                };
            }
        };


        private static TableValuedFunctionDef UnwindJson { get; } = new TableValuedFunctionDef
        {
            Signature = "Table UnwindJson(object jsonExpression, string path = null) [<with-clause>]",
            ExplicitSchemaRequirement = ExplicitSchemaRequirement.NoneOrOne,
            Parameters = new List<ParameterDef>
            {
                 new ParameterDef(name:"jsonExpression",expectingValueType:typeof(object), defaultValue: null, parameterType: ParameterType.Required){}
                 .ConfigNullValueStrategy(allowNullValue:true,defaultNullValueIsDBNull:true),

                 new ParameterDef(name:"path",expectingValueType:typeof(string),defaultValue: null, parameterType: ParameterType.Optional)
                 .ConfigNullValueStrategy(allowNullValue:true,defaultNullValueIsDBNull:true)
            },
            FuncDeterminReturnedColumns = context =>
            {
                // A non-empty WITH clause dictates the columns and their types; otherwise the rows
                // have Key, Value and Type columns.
                var explicitSchema = context.ExplicitSchema;
                if (null != explicitSchema && explicitSchema.Any())
                {
                    return context.ExplicitSchema.Select(cs => new ColumnInfo() { ColumnName = cs.Column, DataType = cs.DataType }).ToArray();
                }
                return new ColumnInfo[] 
                {
                    new ColumnInfo { ColumnName = "Key",DataType =typeof(string) },
                    new ColumnInfo { ColumnName = "Value",DataType =typeof(string) },
                    new ColumnInfo { ColumnName = "Type",DataType = typeof(int) }
                };
            },
            Implement = (context) =>
            {
                Func<object, object> rowFunc = context.CompiledParameterFuncs[0].Item1;
                
                // The optional path must be a constant: it is evaluated once here, with a null
                // row, when the delegate is built, and a non-constant argument throws.
                static JPathDescriptor getRootPath(TableValuedFunctionCompiledParameterContext context)
                {
                    if (context.CompiledParameterFuncs.Count == 2)
                    {
                        if (context.CompiledArgumentFuncs.Count>1 &&
                            context.CompiledArgumentFuncs[1].FunctionInputType != CompiledFunctionInputType.Constant)
                        {
                            throw new GcException(GcErrorCode.SQL_EXEC_BAD_TVF_FUNC_PARA);
                        }
                        var pathObj = context.CompiledParameterFuncs[1].Item1(null);
                        // A null or DBNull path leaves the descriptor built from null.
                        if (null != pathObj && DBNull.Value != pathObj)
                            return new JPathDescriptor(pathObj as string);
                    }
                    return new JPathDescriptor(null);
                }

                var jPath = getRootPath(context);

                var hasExplicitSchema = context.ExplicitSchema?.Any() ?? false;

                // True whenever a path argument was written, even one that evaluates to null; the
                // path branches below then check jPath.JsonPath and return EmptyResult when it is
                // null.
                var returnSchemaColumnsAsArray = context.UncompiledParameterExpressions.Count > 1;
                

                if (hasExplicitSchema)
                {
                    // One extractor per WITH column, in schema order, each reading from the
                    // current JSON element.
                    var columnExtractors = new Func<JToken, object>[context.ExplicitSchema!.Count];

                    for(var i = 0; i < context.ExplicitSchema.Count; i++)
                    {
                        var cs = context.ExplicitSchema[i];

                        var targetType = cs.DataType;

                        JPathDescriptor columnPath = new JPathDescriptor(cs.Definition);

                        Func<JToken, object> innerExtractor = null!;

                        // With no definition, the column's own name becomes the property path,
                        // e.g. column Name reads $.['Name'].
                        if (string.IsNullOrEmpty(columnPath.JsonPath))
                        {
                            columnPath = new JPathDescriptor($"$.['{cs.Column}']");
                            innerExtractor = currentRoot =>
                            {
                                if (!JsonHelper.TryGetSingleJToken(
                                    currentRoot, columnPath, out var jToken))
                                {
                                    // A missing property becomes DBNull rather than an error.
                                    return DBNull.Value;
                                }

                                return JsonHelper.JTokenToValidValue(jToken);
                            };

                        }
                        else if (columnPath.JsonPath.ToUpper() == "AS JSON")
                        {
                            // "AS JSON", in any case, reads the same named property but returns
                            // its JSON text instead of a scalar value.
                            columnPath = new JPathDescriptor($"$.['{cs.Column}']");
                            innerExtractor = currentRoot =>
                            {
                                if (!JsonHelper.TryGetSingleJToken(
                                    currentRoot, columnPath, out var jToken))
                                {
                                    return DBNull.Value;
                                }

                                return JsonHelper.JTokenAsJsonText(jToken);
                            };
                        }
                        else
                        {
                            // Otherwise the definition itself is the path, relative to each
                            // element.
                            innerExtractor = currentRoot =>
                            {
                                if (!JsonHelper.TryGetSingleJToken(
                                    currentRoot, columnPath, out var jToken))
                                {
                                    return DBNull.Value;
                                }

                                return JsonHelper.JTokenToValidValue(jToken);
                            };
                        }
                        // Null and DBNull stay DBNull; other values go through Convert.ChangeType
                        // to the declared type, which throws at row time if the value cannot be
                        // converted.
                        var conveter = new Func<object, object>(obj =>
                        {
                            if (obj == null || DBNull.Value == obj)
                                return DBNull.Value;
                            return Convert.ChangeType(obj, targetType);
                        });
                        // Locals declared inside the loop give each closure its own path and
                        // converter.
                        columnExtractors[i] = j => conveter(innerExtractor(j));
                    }
                   
                    // Combines the column extractors into one delegate that builds a row array
                    // from a token.
                    var tupledExtractor = TupleArrayUtility.MakeFuncsToArraySelector(columnExtractors.ToList());

                    if (returnSchemaColumnsAsArray)
                    {
                        return o =>
                        {
                            if (null != jPath.JsonPath)
                            {
                                var jobj = rowFunc(o);
                                if (null != jobj && DBNull.Value != jobj && JsonHelper.TryGetJToken(jobj, jPath, out var jToken))
                                {
                                    // Each child of the token found at the path becomes one row.
                                    return jToken.Select(j=>tupledExtractor(j)).ToArray();
                                }
                            }
                            return JsonHelper.EmptyResult;
                        };
                    }
                    else
                    {
                        return o =>
                        {
                            var jobj = rowFunc(o);

                            if (null != jobj && DBNull.Value != jobj && JsonHelper.TryGetJToken(jobj, out var jToken))
                            {
                                // Without a path, a root object gives one row and a root array
                                // gives one row per element; any other token gives EmptyResult.
                                switch (jToken.Type)
                                {
                                    case JTokenType.Object:
                                        return new object[][] { tupledExtractor(jToken) };
                                    case JTokenType.Array:
                                        return jToken.Children().Select(tupledExtractor).ToArray();
                                }
                            }
                            
                            return JsonHelper.EmptyResult;
                        };
                    }
                }
                else
                {
                    if (returnSchemaColumnsAsArray)
                    {
                        return o =>
                        {
                            if (null != jPath.JsonPath)
                            {
                                var jobj = rowFunc(o);
                                if (null != jobj && DBNull.Value != jobj && JsonHelper.TryGetJToken(jobj, jPath, out var jToken))
                                {
                                    // Without a schema, JsonHelper builds the rows from the token
                                    // found at the path.
                                    return JsonHelper.ProcessJTokens(jToken);
                                }
                            }
                            return JsonHelper.EmptyResult;
                        };
                    }
                    else
                    {
                        return o =>
                        {
                            var jobj = rowFunc(o);

                            if (null != jobj && DBNull.Value != jobj && JsonHelper.TryGetJToken(jobj, out var jToken) && null!=jToken)
                            {
                                // Same object-or-array rule as the schema branch; scalars yield
                                // EmptyResult.
                                switch (jToken.Type)
                                {
                                    case JTokenType.Object:
                                        return JsonHelper.ProcessJObject((JObject)jToken);
                                    case JTokenType.Array:
                                        return JsonHelper.ProcessJArray((JArray)jToken);
                                }
                            }

                            return JsonHelper.EmptyResult;
                        };
                    }
                }
            }
        };

        /// <summary>
        /// Throws a not-found error for unknown names; returns a copy of the list so callers cannot
        /// alter the registry.
        /// </summary>
        public static TableValuedFunctionDef[] GetFunctionDefs(string functionName)
        {
            if (!_funcs.TryGetValue(functionName, out var funcDefs))
            {
                throw new GcException(GcErrorCode.SQL_EXEC_TABLE_FUNC_NOT_FOUND).AddInfo("FuntionName", functionName);
            }

            return funcDefs.ToArray();
        }

        /// <summary>
        /// Throws when the name already had a definition, so each name resolves to a single
        /// function.
        /// </summary>
        internal static void AddFunction(string funcName, TableValuedFunctionDef funcDef)
        {
            if (!_funcs.TryGetValue(funcName, out var funcs))
            {
                funcs = new List<TableValuedFunctionDef>();
                _funcs[funcName] = funcs;
            }

            funcs.Add(funcDef);

            if (funcs.Count > 1)
            {
                throw new GcException(GcErrorCode.SQL_EXEC_OVERLOAD_TABLE_VALUED_FUNC_NOT_ALLOWED)
                    .AddInfo("FunctionName", funcName);
            }
        }


        /// <summary>
        /// Runs after the static initializers, so _funcs exists; names then resolve in any case,
        /// e.g. "unwindjson".
        /// </summary>
        static TableValuedFunctions()
        {

            AddFunction("UnwindArray", UnwindArray);
            AddFunction("UnwindJson", UnwindJson);

        }

       
    }
}
