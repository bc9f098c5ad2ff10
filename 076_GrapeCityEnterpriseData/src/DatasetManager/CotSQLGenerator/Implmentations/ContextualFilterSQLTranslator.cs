/*
 * Translates a dataset model's filter tree into the text that follows a SQL WHERE keyword.
 * BuildFilterSQL first collects parameter values from the model's definitions and the current
 * user's claims, then walks the tree recursively. Each rule becomes a WhereItem holding either SQL
 * text for a model column or a TRUE/FALSE outcome, which is decided at translation time when the
 * rule's left side is a parameter. Groups fold their children with MergeAND or MergeOR, which
 * simplify away static outcomes so that only column conditions reach the SQL. Right-side values
 * are converted to the column's CLR type and written into the SQL as quoted literals.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations
{
	/// <summary>
	/// Used to translate dataset model's filters to SQL WHERE-clause subexpression.
	/// </summary>
	public class ContextualFilterSQLTranslator
	{
		private readonly DataSetDocument _datasetModel;
		private readonly ILogger _logger;
		/// <summary>
		/// Supplies the claims read for User Context and Organization Context parameters. It is not
		/// null-checked here, so any translation that touches a context parameter needs it set.
		/// </summary>
		private readonly ClaimsPrincipal _userClaimPrincipal;
		/// <summary>
		/// The tree that is actually translated: either the flat Filters list wrapped as an AND
		/// group, or the model's FilterConditions, which may be null.
		/// </summary>
		private readonly DataSetFilterTree _filterCondition;


		public ContextualFilterSQLTranslator(DataSetDocument datasetModel, ILoggerFactory loggerFactory,
			ClaimsPrincipal userClaimPrincipal)
		{
			// Only models with Indexed set are accepted.
			if (!datasetModel.Indexed)
				throw new ArgumentException("Dataset model is not marked INDEXED.", nameof(datasetModel));

			_datasetModel = datasetModel;
			// Must follow the assignment above, because FormatFilters reads _datasetModel.
			_filterCondition = FormatFilters();
			// A null factory falls back to a no-op logger, so later logging calls need no null
			// checks.
			_logger = loggerFactory?.CreateLogger<ContextualFilterSQLTranslator>() ?? NullLogger<ContextualFilterSQLTranslator>.Instance;
			_userClaimPrincipal = userClaimPrincipal;
		}


		/// <summary>
		/// A non-empty flat Filters list takes precedence. Each entry is copied into a Rule node
		/// and all of them sit under one AndGroup, so every filter must hold. Otherwise
		/// FilterConditions is used as is, including when it is null.
		/// </summary>
		private DataSetFilterTree FormatFilters()
		{
			if (_datasetModel.Filters.Any())
			{
				return new DataSetFilterTree()
				{
					ConditionType = ConditionType.AndGroup,
					ConditionItems = _datasetModel.Filters.Select(f => new DataSetFilterTree()
					{
						ConditionType = ConditionType.Rule,
						FilterExpression = f.FilterExpression,
						Operator = f.Operator,
						FilterValueDataType = f.FilterValueDataType,
						FilterValue = f.FilterValue,
						Table = f.Table,
						Column = f.Column,
						FilterType = f.FilterType
					}).ToList()
				};
			}
			else
				return _datasetModel.FilterConditions;
		}


		/// <summary>
		/// Build SQL WHERE clause from dataset model filters. Parameter references will be replaced with SQL parameters.
		/// </summary>
		/// <returns>The SQL WHERE clause subexpression to be added after WHERE keyword.</returns>
		public string BuildFilterSQL()
		{
			// No tree means no WHERE condition, and callers get null rather than an empty string.
			if (_filterCondition == null)
				return null;

			// The provider is built before any rule is visited. A missing claim for any context
			// parameter in the model therefore fails here, even when no filter references that
			// parameter.
			Func<string, object> parameterValueProvider = BuildParameterValueProvider();
			var topWhereItem = BuildFilterSQLImpl(_filterCondition, parameterValueProvider);
			// A fully static tree becomes the literal TRUE or FALSE (the bool text upper-cased),
			// which is still valid after WHERE.
			if (topWhereItem.IsStatic)
				return topWhereItem.StaticResult.ToString().ToUpper();
			else
				return topWhereItem.SQLItem;
		}


		/// <summary>
		/// Partial result for one subtree: either a decided outcome (IsStatic with StaticResult) or
		/// SQL text in SQLItem. Static items carry a null SQLItem and SQL items carry a false
		/// StaticResult. Merges return new instances rather than changing their operands.
		/// </summary>
		private class WhereItem
		{
			public bool IsStatic; // when true, this item represents an static outcome (evaluates to true or false at translation time); otherwise its a sql, it may be later merged with other whereitems with an AND or OR operator
			public bool StaticResult;
			public string SQLItem;

			/// <summary>
			/// Shallow copy, used by the merges so the returned item is a fresh object and not one
			/// of the operands.
			/// </summary>
			public WhereItem Clone()
			{
				return new WhereItem()
				{
					IsStatic = this.IsStatic,
					StaticResult = this.StaticResult,
					SQLItem = this.SQLItem
				};
			}

			/// <summary>
			/// Combines two items with SQL AND and folds constants. Two static items give their
			/// conjunction, and a static FALSE on either side wins. A static TRUE drops out and the
			/// other side is returned. Two SQL items are parenthesized and joined. Example: TRUE
			/// merged with "A" = 1 yields "A" = 1.
			/// </summary>
			public WhereItem MergeAND(WhereItem other)
			{
				WhereItem self = this;
				WhereItem that = other;
				if (self.IsStatic && that.IsStatic)
				{
					return new WhereItem()
					{
						IsStatic = true,
						StaticResult = self.StaticResult && that.StaticResult,
						SQLItem = null
					};
				}
				else if (self.IsStatic && !self.StaticResult || that.IsStatic && !that.StaticResult)
				{
					// if either one is static and FALSE, the whole thing is FALSE
					return new WhereItem()
					{
						IsStatic = true,
						StaticResult = false,
						SQLItem = null
					};
				}
				else if (self.IsStatic)
				{
					return that.Clone();
				}
				else if (that.IsStatic)
				{
					return self.Clone();
				}
				else
				{
					return new WhereItem()
					{
						IsStatic = false,
						StaticResult = false,
						SQLItem = $"({self.SQLItem}) AND ({that.SQLItem})"
					};
				}
			}

			/// <summary>
			/// Mirror of MergeAND. A static TRUE on either side wins, a static FALSE drops out, and
			/// two SQL items become (a) OR (b). Example: FALSE OR FALSE stays static FALSE, which
			/// BuildFilterSQL renders as FALSE.
			/// </summary>
			public WhereItem MergeOR(WhereItem other)
			{
				WhereItem self = this;
				WhereItem that = other;
				if (self.IsStatic && that.IsStatic)
				{
					return new WhereItem()
					{
						IsStatic = true,
						StaticResult = self.StaticResult || that.StaticResult,
						SQLItem = null
					};
				}
				else if (self.IsStatic && self.StaticResult || that.IsStatic && that.StaticResult)
				{
					// if either one is static and TRUE, the whole thing is TRUE
					return new WhereItem()
					{
						IsStatic = true,
						StaticResult = true,
						SQLItem = null
					};
				}
				else if (self.IsStatic)
				{
					return that.Clone();
				}
				else if (that.IsStatic)
				{
					return self.Clone();
				}
				else
				{
					return new WhereItem()
					{
						IsStatic = false,
						StaticResult = false,
						SQLItem = $"({self.SQLItem}) OR ({that.SQLItem})"
					};
				}
			}
		}

		/// <summary>
		/// Post-order walk. Rules translate directly. For a group, the first child seeds the result
		/// and each later child is merged into it from left to right with the group's operator. Any
		/// non-Rule type other than AndGroup is treated as OR. A group needs at least one child,
		/// because ConditionItems[0] is read without a count check.
		/// </summary>
		private WhereItem BuildFilterSQLImpl(DataSetFilterTree currentFilter, Func<string, object> parameterValueProvider)
		{
			if (currentFilter.ConditionType == ConditionType.Rule)
			{
				return BuildWhereItemForFilterRule(currentFilter, parameterValueProvider);
			}
			else
			{
				var currentWhereItem = BuildFilterSQLImpl(currentFilter.ConditionItems[0], parameterValueProvider);
				for (int i = 1; i < currentFilter.ConditionItems.Count; i++)
				{
					var nextWhereItem = BuildFilterSQLImpl(currentFilter.ConditionItems[i], parameterValueProvider);
					if (currentFilter.ConditionType == ConditionType.AndGroup)
					{
						currentWhereItem = currentWhereItem.MergeAND(nextWhereItem);
					}
					else
					{
						currentWhereItem = currentWhereItem.MergeOR(nextWhereItem);
					}
				}

				return currentWhereItem;
			}
		}


		/// <summary>
		/// A column name starting with '@' names a query parameter rather than a table column. All
		/// leading '@' characters are removed before the exact, case-sensitive name lookup. An
		/// undefined name throws instead of falling back to a column.
		/// </summary>
		private bool GetLeftParameter(DataSetFilterTree currentFilter, out DataSetQueryParameter leftParameterDef)
		{
			if (currentFilter.Column.StartsWith("@"))
			{
				var leftParameterName = currentFilter.Column.TrimStart('@');
				leftParameterDef = _datasetModel.Query.QueryParameters.FirstOrDefault(p => p.Name == leftParameterName);
				if (leftParameterDef == null)
					throw new InvalidOperationException("Parameter referenced by filter was not defined in dataset model.");
				return true;
			}
			leftParameterDef = null;
			return false;
		}

		/// <summary>
		/// The right side is a parameter only when FilterValueDataType is "Parameter" and
		/// FilterValue.First holds a non-empty name. An empty name returns false, and the caller
		/// then takes the constant path.
		/// </summary>
		private bool GetRightParameter1(DataSetFilterTree currentFilter, out DataSetQueryParameter rightParameterDef1)
		{
			if (currentFilter.FilterValueDataType == "Parameter")
			{
				var rightParameterName = (string)currentFilter.FilterValue.First;
				if (!string.IsNullOrEmpty(rightParameterName))
				{
					rightParameterDef1 = _datasetModel.Query.QueryParameters.FirstOrDefault(p => p.Name == rightParameterName);
					if (rightParameterDef1 == null)
						throw new InvalidOperationException("Parameter referenced by filter was not defined in dataset model.");
					return true;
				}
			}
			rightParameterDef1 = null;
			return false;
		}

		/// <summary>
		/// Same lookup for FilterValue.Second, the upper bound of a Between. It returns false
		/// without error when no second name is present and leaves the Between check to the caller.
		/// </summary>
		private bool GetRightParameter2(DataSetFilterTree currentFilter, out DataSetQueryParameter rightParameterDef2)
		{
			if (currentFilter.FilterValueDataType == "Parameter")
			{
				var rightParameterName = (string)currentFilter.FilterValue.Second;
				if (!string.IsNullOrEmpty(rightParameterName))
				{
					rightParameterDef2 = _datasetModel.Query.QueryParameters.FirstOrDefault(p => p.Name == rightParameterName);
					if (rightParameterDef2 == null)
						throw new InvalidOperationException("Parameter referenced by filter was not defined in dataset model.");
					return true;
				}
			}
			rightParameterDef2 = null;
			return false;
		}


		/// <summary>
		/// Resolves a parameter definition to a typed value. A null definition yields (null, null,
		/// false), so an absent Between upper bound passes through harmlessly. Constants are parsed
		/// from the definition's JSON text and never read the provider. Context parameters read the
		/// provider's claim strings and convert them by DataType.
		/// </summary>
		private (object value, Type type, bool isMultivalue) FillParameterValue(DataSetQueryParameter parameterDef, Func<string, object> parameterValueProvider)
		{
			if (parameterDef == null)
				return (null, null, false);

			if (parameterDef.ParameterType == "Constant")
			{
				var (convertedValue, convertedType) = ConvertConstantParameterValue(parameterDef.ParameterValue, parameterDef.DataType);
				return (convertedValue, convertedType, false);
			}
			else if (parameterDef.ParameterType == "User Context" || parameterDef.ParameterType == "Organization Context")
			{
				var rightParameterName = parameterDef.Name;
				if (parameterDef.IsMultivalue)
				{
					var strList = (string[])parameterValueProvider(rightParameterName);
					// Every string converts to the type fixed by DataType, so grouping by type
					// gives exactly one group, and Single returns its values as object[]. An empty
					// claim set would make Single throw, but BuildParameterValueProvider rejects
					// empty sets earlier.
					var typeGroups = strList.Select(str => ConvertContextParameterValue(parameterDef.Name, str, parameterDef.DataType)).GroupBy(tup => tup.Item2);
					var multiResult = typeGroups.Select(g => (g.Select(gg => gg.Item1).ToArray(), g.Key)).Single();
					return (multiResult.Item1, multiResult.Item2, true);
				}
				else
				{
					var str = (string)parameterValueProvider(rightParameterName);
					var (convertedValue, convertedType) = ConvertContextParameterValue(parameterDef.Name, str, parameterDef.DataType);
					return (convertedValue, convertedType, false);
				}
			}
			else
				throw new InvalidOperationException("Unrecognized dataset parameter type.");
		}

		/// <summary>
		/// Tuple-returning wrapper around the out-parameter conversion below.
		/// </summary>
		private static (object convertedValue, Type convertedType) ConvertContextParameterValue(string paraName, string str, string dataType)
		{
			Type type;
			object result;
			result = ConvertContextParameterValueImpl(paraName, str, dataType, out type);
			return (result, type);
		}

		/// <summary>
		/// Parses one claim string by the parameter's logical DataType using the current culture's
		/// parsing rules. A failed parse throws an error that distinguishes empty input from
		/// unparsable input. Unknown DataType names pass the string through unchanged, typed as
		/// string.
		/// </summary>
		private static object ConvertContextParameterValueImpl(string paraName, string str, string dataType, out Type outputType)
		{
			Exception FireError()
			{
				if (!string.IsNullOrEmpty(str))
				{
					return Exceptions.ContextParameterValueConvertFailed(paraName, dataType);
				}
				else
				{
					return Exceptions.ContextParameterValueIsEmpty(paraName, dataType);
				}
			}

			switch (dataType)
			{
				case "Integer":
					outputType = typeof(int);
					int intv;
					if (!int.TryParse(str, out intv))
						throw FireError();
					return intv;

				case "Float":
				case "Number":
					outputType = typeof(double);
					double dblv;
					if (!double.TryParse(str, out dblv))
						throw FireError();
					return dblv;

				case "String":
					outputType = typeof(string);
					return str ?? string.Empty; // sql expects String, not NULL

				case "DateTime":
				case "Date":
					outputType = typeof(DateTime);
					DateTime dtv;
					if (!DateTime.TryParse(str, out dtv))
						throw FireError();
					return dtv;

				case "Boolean":
					outputType = typeof(bool);
					bool boolv;
					if (!bool.TryParse(str, out boolv))
						throw FireError();
					return boolv;

				case "Guid":
					outputType = typeof(Guid);
					Guid guidv;
					if (!Guid.TryParse(str, out guidv))
						throw FireError();
					return guidv;

				default:
					outputType = typeof(string);
					return str;
			}
		}


		/// <summary>
		/// Constant parameter values are stored as JSON text and deserialized first, so a String
		/// constant must be a quoted JSON string. Numbers arrive as long or double before
		/// Convert.ChangeType narrows them; for example, 42 with DataType Integer gives long 42,
		/// then int 42. Guid is parsed from the string form because ChangeType does not produce a
		/// Guid.
		/// </summary>
		private static (object convertedValue, Type convertedType) ConvertConstantParameterValue(string str, string dataType)
		{
			var oValue = JsonConvert.DeserializeObject(str);
			var convertedType = LogicalTypeToCLRType(dataType);
			if (convertedType == typeof(Guid))
			{
				// handles conversion from STRING
				return (Guid.Parse(oValue.ToString()), convertedType);
			}
			else
				return (Convert.ChangeType(oValue, convertedType), convertedType);
		}

		/// <summary>
		/// Maps model type names to CLR types with the same table as the context conversion above.
		/// Unknown names map to string.
		/// </summary>
		private static Type LogicalTypeToCLRType(string fieldLogicalType)
		{
			switch (fieldLogicalType)
			{
				case "Integer":
					return typeof(int);

				case "Float":
				case "Number":
					return typeof(double);

				case "String":
					return typeof(string);

				case "DateTime":
				case "Date":
					return typeof(DateTime);

				case "Boolean":
					return typeof(bool);

				case "Guid":
					return typeof(Guid);

				default:
					return typeof(string);
			}
		}


		/// <summary>
		/// Picks the type both sides are converted to. That is the left type alone when the right
		/// has no type (for example a null constant), otherwise whatever DataTypeHelper reports as
		/// compatible. Both converters map null and DBNull to DBNull.Value, so the predicate can
		/// treat them as SQL NULL.
		/// </summary>
		private static (Func<object, object>, Func<object, object>, Type) MakeValueConverters(Type leftType, Type rightType)
		{
			var compatibleType = rightType == null ? leftType : DataTypeHelper.GetCompatibleType(leftType, rightType);
			Func<object, object> convertLeft = (object o) => (o is null || (o is DBNull)) ? DBNull.Value : Convert.ChangeType(o, compatibleType);
			Func<object, object> convertRight = (object o) => (o is null || (o is DBNull)) ? DBNull.Value : Convert.ChangeType(o, compatibleType);
			return (convertLeft, convertRight, compatibleType);
		}


		private static bool IsNull(object value)
		{
			return value == null || value == DBNull.Value;
		}

		/// <summary>
		/// Builds an in-memory check for rules whose left side is a parameter, mirroring SQL
		/// three-valued logic: true, false, or null for unknown. The operator is matched
		/// case-insensitively. A null left value gives unknown for most operators. A null right
		/// value gives unknown for ordering, range and pattern operators.
		/// </summary>
		private Func<object, bool?> MakeInnerValuePredicate(string oprtor,
															object rightValue1, // when oprtor is 'in' or 'notin', right side of statement is an array
															object rightValue2, // when oprtor is 'between', rightValue2 will contain the upper endpoint
															Type compatibleElementType)
		{
			var resultType = compatibleElementType;
			switch (oprtor.ToLowerInvariant())
			{
				// '=' against NULL behaves like IS NULL rather than giving unknown, so a null left
				// side can still match.
				case "=":
					if (IsNull(rightValue1))
					{
						return obj => IsNull(obj);
					}
					else
					{
						return obj => !IsNull(obj) && FunctionHelper.Equal(obj, rightValue1, resultType);
					}
				case "<":
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.LessThan(obj, rightValue1);
					}
				case ">":
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.GreaterThan(obj, rightValue1);
					}
				case "<=":
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.LessThanOrEqual(obj, rightValue1);
					}
				case ">=":
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.GreaterThanOrEqual(obj, rightValue1);
					}
				// '!=' against NULL behaves like IS NOT NULL. Otherwise a null left side counts as
				// not equal and returns true rather than unknown.
				case "!=":
					if (IsNull(rightValue1))
					{
						return obj => !IsNull(obj);
					}
					else
					{
						return obj => IsNull(obj) || FunctionHelper.NotEqual(obj, rightValue1, resultType);
					}
				case "is":
					return obj => IsNull(obj);
				case "notis":
					return obj => !IsNull(obj);
				case "between":
					if (IsNull(rightValue1) || IsNull(rightValue2))
					{ 
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : (FunctionHelper.GreaterThanOrEqual(obj, rightValue1) && FunctionHelper.LessThanOrEqual(obj, rightValue2));
					}
				case "startswith":
					// The pattern is built before the null check. With a null right value it is
					// never used.
					var pattern_startswith = $"{rightValue1}%";
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.Like(obj, pattern_startswith);
					}
				case "notstartswith":
					var pattern_notstartswith = $"{rightValue1}%";
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.NotLike(obj, pattern_notstartswith);
					}
				case "endswith":
					var pattern_endswith = $"%{rightValue1}";
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.Like(obj, pattern_endswith);
					}
				case "notendswith":
					var pattern_notendswith = $"%{rightValue1}";
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.NotLike(obj, pattern_notendswith);
					}
				case "contains":
					var pattern_contains = $"%{rightValue1}%";
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.Like(obj, pattern_contains);
					}
				case "notcontains":
					var pattern_notcontains = $"%{rightValue1}%";
					if (IsNull(rightValue1))
					{
						return obj => null;
					}
					else
					{
						return obj => IsNull(obj) ? null : FunctionHelper.NotLike(obj, pattern_notcontains);
					}
				// rightValue1 is the converted array from the caller, and each element is compared
				// with the left value using the compatible type. Example: left 3 with [1, 3] gives
				// true for in, and false for notin, because NotEqual fails on the element 3.
				case "in":
					var inValues = rightValue1 as IEnumerable<object>;
					return obj => IsNull(obj) ? null : inValues.Any(v => FunctionHelper.Equal(v, obj, resultType));
				case "notin":
					var notInValues = rightValue1 as IEnumerable<object>;
					return obj => IsNull(obj) ? null : notInValues.All(v => FunctionHelper.NotEqual(v, obj, resultType));
				default:
					throw new NotSupportedException($"Operator {oprtor} is not supported.");
			}
		}


		/// <summary>
		/// Reads the first constant from FilterValue.First, and Is and NotIs carry no value. A
		/// List&lt;object&gt; or object[] comes back as an object[] marked multi-value with element
		/// type object. A scalar returns its runtime type, and null returns a null type, so
		/// MakeValueConverters uses the left type. A "Parameter" rule with an empty name that
		/// reaches here throws the internal error.
		/// </summary>
		private (object value, Type type, bool isMultivalue) ParseConstantFromFilterValue1(DataSetFilterTree filter)
		{
			if (filter.FilterValueDataType != "Constant")
				throw new InvalidOperationException("Internal error: Constant value expected on right side of dataset filter.");

			if (filter.Operator == "Is" || filter.Operator == "NotIs")
				return (null, null, false);

			var oVal = filter.FilterValue.First;
			if (oVal is List<object> listOfTStar)
			{
				var inputType = listOfTStar.GetType().GenericTypeArguments[0];
				return (listOfTStar.ToArray(), inputType, true);
			}

			if (oVal is object[] arrayOfTStar)
			{
				var inputType = arrayOfTStar.GetType().GetElementType();
				return (arrayOfTStar, inputType, true);
			}

			return (oVal, oVal?.GetType(), false);
		}

		/// <summary>
		/// Only Between uses a second constant. Every other operator gets an empty triple, and a
		/// Between with no upper bound throws.
		/// </summary>
		private (object value, Type type, bool isMultivalue) ParseConstantFromFilterValue2(DataSetFilterTree filter)
		{
			if (filter.FilterValueDataType != "Constant")
				throw new InvalidOperationException("Internal error: Constant value expected on right side of dataset filter.");

			if (filter.Operator != "Between")
				return (null, null, false);

			var secondConstValue = filter.FilterValue.Second;
			if (secondConstValue == null)
				throw new InvalidOperationException("Secondary constant missing in dataset filter when operator is BETWEEN.");

			var inputType = secondConstValue.GetType();
			return (secondConstValue, inputType, false);
		}


		/// <summary>
		/// Handles one rule in four cases, depending on whether the left side is a '@' parameter
		/// and whether the right side is a parameter or a constant. With a parameter on the left,
		/// both sides are known now, so the rule is evaluated in memory and returned as static TRUE
		/// or FALSE. With a model column on the left, the right side is converted to the column's
		/// type and rendered as SQL text.
		/// </summary>
		private WhereItem BuildWhereItemForFilterRule(DataSetFilterTree currentFilter, Func<string, object> parameterValueProvider)
		{
			if (GetLeftParameter(currentFilter, out var leftParameterDef))
			{
				// Validated before filling, so a missing claim reports the specific user or
				// organization property.
				ContextValueValidator(leftParameterDef);

				var (leftValue, leftType, leftIsMultivalue) = FillParameterValue(leftParameterDef, parameterValueProvider);
				// Only a single value can be compared in memory, so multi-value parameters are
				// rejected on the left.
				if (leftIsMultivalue)
					throw new InvalidOperationException("Multi-value parameters can not be used on left-side of dataset filters.");

				if (GetRightParameter1(currentFilter, out var rightParameterDef1))
				{
					ContextValueValidator(rightParameterDef1);

					var (r1value, r1type, r1IsMultivalue) = FillParameterValue(rightParameterDef1, parameterValueProvider);
					GetRightParameter2(currentFilter, out var rightParameterDef2);
					// When GetRightParameter2 found nothing, rightParameterDef2 is null and
					// FillParameterValue returns an empty triple.
					var (r2value, r2type, r2IsMultivalue) = FillParameterValue(rightParameterDef2, parameterValueProvider);

					// find out how to convert all parameter values given their dataset-model types
					var (convL, convR, compT) = MakeValueConverters(leftType, r1type);

					var resultValue = convL(leftValue);

					object aRightValue, bRightValue;
					if (currentFilter.Operator == "In" || currentFilter.Operator == "NotIn")
					{
						if (!r1IsMultivalue)
						{
							throw new InvalidOperationException("Multi-value parameter is required on right-side of dataset filter when operator is IN or NOTIN.");
						}

						aRightValue = ((object[])r1value).Select(convR).ToArray();
						bRightValue = null;
					}
					else if (currentFilter.Operator == "Between")
					{
						if (rightParameterDef2 == null)
						{
							throw new InvalidOperationException("Secondary parameter is missing when operator is BETWEEN.");
						}

						if (r1IsMultivalue || r2IsMultivalue)
						{
							throw new InvalidOperationException("Multi-value parameter is not allowed on right-side of dataset filter when operator is Between.");
						}

						aRightValue = convR(r1value);
						bRightValue = convR(r2value);
					}
					else if (currentFilter.Operator == "Is" || currentFilter.Operator == "NotIs")
					{
						throw new InvalidOperationException("Parameter is not allowed on right-side of dataset filter when operator is IS or NOTIS.");
					}
					else
					{
						if (r1IsMultivalue)
						{
							throw new InvalidOperationException("Multi-value parameter is not allowed on right-side of dataset filter when operator is not IN or NOTIN.");
						}
						aRightValue = convR(r1value);
						bRightValue = null;
					}

					var filterPredicate = MakeInnerValuePredicate(currentFilter.Operator, aRightValue, bRightValue, compT);

					// A null left value was turned into DBNull by convL and gives unknown. Unknown
					// and false both become static FALSE, matching SQL, which drops rows whose
					// condition is unknown. Example: left "Sales", operator "=", right "Sales"
					// gives true, so the rule contributes TRUE and disappears from an AND group.
					var finalResult = resultValue != DBNull.Value ? filterPredicate(resultValue) : null;
					var topWhereItem = new WhereItem()
					{
						IsStatic = true,
						StaticResult = finalResult == true,
						SQLItem = null
					};
					return topWhereItem;
				}
				else
				{
					// Literal value or JSON on right side of filter
					var (r1Value, r1Type, _) = ParseConstantFromFilterValue1(currentFilter);
					// r2Value stays null unless the operator is Between.
					var (r2Value, _, _) = ParseConstantFromFilterValue2(currentFilter);

					// find out how to convert right-side value given the left-side's type-info
					var (convL, convR, compT) = MakeValueConverters(leftType, r1Type);

					var resultValue = convL(leftValue);

					object aRightValue, bRightValue;
					if (currentFilter.Operator == "Is" || currentFilter.Operator == "NotIs")
					{
						aRightValue = null;
						bRightValue = null;
					}
					else if (currentFilter.Operator == "Between")
					{
						aRightValue = convR(r1Value);
						bRightValue = convR(r2Value);
					}
					else if (currentFilter.Operator == "In" || currentFilter.Operator == "NotIn")
					{
						// In and NotIn expect the constant to be a list or array, which
						// ParseConstantFromFilterValue1 returns as object[]. A scalar would fail
						// this cast.
						aRightValue = ((object[])r1Value).Select(convR).ToArray();
						bRightValue = null;
					}
					else
					{
						aRightValue = convR(r1Value);
						bRightValue = null;
					}
					var filterPredicate = MakeInnerValuePredicate(currentFilter.Operator, aRightValue, bRightValue, compT);

					var finalResult = resultValue != DBNull.Value ? filterPredicate(resultValue) : null;
					var topWhereItem = new WhereItem()
					{
						IsStatic = true,
						StaticResult = finalResult == true,
						SQLItem = null
					};
					return topWhereItem;
				}
			}
			else
			{
				if (GetRightParameter1(currentFilter, out var rightParameterDef1))
				{
					ContextValueValidator(rightParameterDef1);

					var (r1value, r1type, r1IsMultivalue) = FillParameterValue(rightParameterDef1, parameterValueProvider);
					GetRightParameter2(currentFilter, out var rightParameterDef2);
					var (r2value, r2type, r2IsMultivalue) = FillParameterValue(rightParameterDef2, parameterValueProvider);

					// Find the column in dataset model and retrieve it's type.
					var foundModelField = _datasetModel.Fields.FirstOrDefault(f => f.Name == currentFilter.Column);
					if (foundModelField == null)
						throw new InvalidOperationException("Field referenced by filter is not defined on dataset model.");

					// Right values are converted to the column's own type, not to a compatible
					// type. For example, a context string "5" for an Integer column becomes int 5
					// and is written as 5.
					var leftFieldType = LogicalTypeToCLRType(foundModelField.TypeName);

					Func<object, object> convL = (object o) => (o is null || (o is DBNull)) ? DBNull.Value : Convert.ChangeType(o, leftFieldType);
					object aRightValue, bRightValue;
					if (currentFilter.Operator == "In" || currentFilter.Operator == "NotIn")
					{
						if (!r1IsMultivalue)
						{
							throw new InvalidOperationException("Multi-value parameter is required on right-side of dataset filter when operator is IN or NOTIN.");
						}

						// Each element of the multi-value parameter is converted separately, and
						// an element that ChangeType cannot convert throws.
						aRightValue = ((object[])r1value).Select(convL).ToArray();
						bRightValue = null;
					}
					else if (currentFilter.Operator == "Between")
					{
						if (rightParameterDef2 == null)
						{
							throw new InvalidOperationException("Secondary parameter is missing when operator is BETWEEN.");
						}

						if (r1IsMultivalue || r2IsMultivalue)
						{
							throw new InvalidOperationException("Multi-value parameter is not allowed on right-side of dataset filter when operator is Between.");
						}

						aRightValue = convL(r1value);
						bRightValue = convL(r2value);
					}
					else if (currentFilter.Operator == "Is" || currentFilter.Operator == "NotIs")
					{
						throw new InvalidOperationException("Parameter is not allowed on right-side of dataset filter when operator is IS or NOTIS.");
					}
					else
					{
						if (r1IsMultivalue)
						{
							throw new InvalidOperationException("Multi-value parameter is not allowed on right-side of dataset filter when operator is not IN or NOTIN.");
						}
						aRightValue = convL(r1value);
						bRightValue = null;
					}

					// Column rules become SQL text, and their values are written inline as
					// literals by GenerateSqlItem.
					var sqlItem = GenerateSqlItem(currentFilter.Column, foundModelField.TypeName, leftFieldType, currentFilter.Operator, aRightValue, bRightValue);
					return new WhereItem()
					{
						IsStatic = false,
						StaticResult = false,
						SQLItem = sqlItem
					};
				}
				else
				{
					// Literal value or JSON on right side of filter
					var (r1Value, _, _) = ParseConstantFromFilterValue1(currentFilter);
					var (r2Value, _, _) = ParseConstantFromFilterValue2(currentFilter);

					// Find the column in dataset model and retrieve it's type.
					var foundModelField = _datasetModel.Fields.FirstOrDefault(f => f.Name == currentFilter.Column);
					if (foundModelField == null)
						throw new InvalidOperationException("Field referenced by filter is not defined on dataset model.");

					var leftFieldType = LogicalTypeToCLRType(foundModelField.TypeName);

					Func<object, object> convL = (object o) => (o is null || (o is DBNull)) ? DBNull.Value : Convert.ChangeType(o, leftFieldType);

					object aRightValue, bRightValue;
					// Is and NotIs ignore any stored value, so GenerateSqlItem writes NULL.
					if (currentFilter.Operator == "Is" || currentFilter.Operator == "NotIs")
					{
						aRightValue = null;
						bRightValue = null;
					}
					else if (currentFilter.Operator == "Between")
					{
						aRightValue = convL(r1Value);
						bRightValue = convL(r2Value);
					}
					else if (currentFilter.Operator == "In" || currentFilter.Operator == "NotIn")
					{
						aRightValue = ((object[])r1Value).Select(convL).ToArray();
						bRightValue = null;
					}
					else
					{
						aRightValue = convL(r1Value);
						bRightValue = null;
					}

					var sqlItem = GenerateSqlItem(currentFilter.Column, foundModelField.TypeName, leftFieldType, currentFilter.Operator, aRightValue, bRightValue);
					return new WhereItem()
					{
						IsStatic = false,
						StaticResult = false,
						SQLItem = sqlItem
					};
				}
			}
		}

		/// <summary>
		/// Checks that the current user carries the claim a context parameter reads. For User
		/// Context that is the claim type named by ParameterValue; for Organization Context it is
		/// "tenant$" plus the key. Both are compared case-insensitively. Constant parameters pass
		/// without checks. The error is logged before the exception is thrown.
		/// </summary>
		private void ContextValueValidator(DataSetQueryParameter parameterDef)
		{
			if (parameterDef.ParameterType.Equals("User Context", StringComparison.InvariantCultureIgnoreCase))
			{
				string contextProperty = parameterDef.ParameterValue;
				if (!_userClaimPrincipal.Claims.Any(c => c.Type.Equals(contextProperty, StringComparison.InvariantCultureIgnoreCase)))
				{
					_logger.LogError($"Specified property not found on current user-context in this dataset model.");
					throw Exceptions.UserContextPropertyMissingProperty(contextProperty);
				}
			}
			else if (parameterDef.ParameterType.Equals("Organization Context", StringComparison.InvariantCultureIgnoreCase))
			{
				string organizationKey = parameterDef.ParameterValue;
				string claimType = "tenant$" + organizationKey;
				if (!_userClaimPrincipal.Claims.Any(c => c.Type.Equals(claimType, StringComparison.InvariantCultureIgnoreCase)))
				{
					_logger.LogError($"Specified property not found on current organization-context in this dataset model.");
					throw Exceptions.OrganizationContextMissingProperty(organizationKey);
				}
			}
		}

		/// <summary>
		/// Returns the values of all claims whose type is "role", compared case-insensitively. When
		/// the tenant$id claim is present and not "global", roles prefixed with that id and '$'
		/// lose the prefix. Example: tenant id "t1" and role "t1$editor" give "editor", while
		/// "shared" stays "shared".
		/// </summary>
		private string[] GetUserRoles(ClaimsPrincipal user)
		{
			var userRoles = user.Claims.Where(c => c.Type.Equals("role", StringComparison.OrdinalIgnoreCase)).Select(p => p.Value);
			var tenantId = user.Claims.FirstOrDefault(c => c.Type == "tenant$id")?.Value;
			if (string.IsNullOrEmpty(tenantId) || tenantId.Equals("global", StringComparison.OrdinalIgnoreCase))
			{
				return userRoles.ToArray();
			}
			else
			{
				return userRoles.Select(p => p.StartsWith(tenantId + "$")
					? p.Substring(tenantId.Length + 1)
					: p)
					.ToArray()!;
			}
		}

		private Func<string, object> BuildParameterValueProvider()
		{
			// When the model defines no parameters, the provider throws only if a parameter is
			// requested. Every translation with a non-null filter tree goes through here.
			if (_datasetModel.Query.QueryParameters == null || !_datasetModel.Query.QueryParameters.Any())
				return (string pName) => throw new InvalidOperationException("No parameters defined in dataset model.");

			// Keys are the parameter names as defined, so a duplicate name makes Add throw.
			var paraDict = new Dictionary<string, object>();

			foreach (var DSModelPara in _datasetModel.Query.QueryParameters)
			{
				if (DSModelPara.ParameterType.Equals("User Context", StringComparison.InvariantCultureIgnoreCase))
				{
					string contextProperty = DSModelPara.ParameterValue;
					string[] propertyValues;
					// The role property goes through GetUserRoles so tenant prefixes are stripped.
					// Other properties read raw claim values.
					if (contextProperty.Equals("role", StringComparison.OrdinalIgnoreCase))
					{
						propertyValues = GetUserRoles(_userClaimPrincipal);
					}
					else
					{
						// fill parameter with property from user-context
						propertyValues = _userClaimPrincipal.Claims
							.Where(c => c.Type.Equals(contextProperty, StringComparison.InvariantCultureIgnoreCase))
							.Select(c => c.Value)
							.ToArray();
					}
					if (!propertyValues.Any())
					{
						throw Exceptions.UserContextPropertyMissingProperty(contextProperty);
					}

					// A single-value parameter takes the first matching claim. A multi-value one
					// keeps the whole string[], which FillParameterValue later casts.
					paraDict.Add(DSModelPara.Name, DSModelPara.IsMultivalue ? propertyValues : propertyValues[0]);
				}
				else if (DSModelPara.ParameterType.Equals("Organization Context", StringComparison.InvariantCultureIgnoreCase))
				{
					string organizationKey = DSModelPara.ParameterValue;

					string claimType = "tenant$" + organizationKey;

					var propertyValues = _userClaimPrincipal.Claims.Where(c => c.Type.Equals(claimType, StringComparison.InvariantCultureIgnoreCase))
						.Select(c => c.Value).ToArray();

					if (!propertyValues.Any())
					{
						throw Exceptions.OrganizationContextMissingProperty(organizationKey);
					}

					paraDict.Add(DSModelPara.Name, DSModelPara.IsMultivalue ? propertyValues : propertyValues[0]);
				}
				else if (DSModelPara.ParameterType.Equals("Constant", StringComparison.InvariantCultureIgnoreCase))
				{
					// Constants are stored as raw text. FillParameterValue parses constants itself
					// and does not read this entry.
					paraDict.Add(DSModelPara.Name, DSModelPara.ParameterValue);
				}
				else
				{
					throw new InvalidOperationException("Unrecognized dataset parameter type.");
				}
			}

			// Lookup uses the dictionary's default exact-case comparison, matching the Name keys
			// stored above.
			Func<string, object> parameterValueProvider = (string pName) =>
			{
				if (!paraDict.TryGetValue(pName, out var pValue))
					throw new InvalidOperationException($"Requested parameter not defined in dataset model.");
				return pValue;
			};
			return parameterValueProvider;
		}


		/// <summary>
		/// Renders one column condition. The column is wrapped in double quotes and each value goes
		/// through ConvertValue, so quoting follows the field's logical type. Example: column Age
		/// of type Integer, operator "&gt;=", value 18 gives "Age" &gt;= 18.
		/// </summary>
		private string GenerateSqlItem(string dbColumnName, string leftFieldTypeName, Type leftFieldCLRType, string filterOperator, object rightValue1, object rightValue2)
		{
			string result = string.Empty;
			switch (filterOperator.ToLowerInvariant())
			{
				case "=":
				case "<":
				case ">":
				case "<=":
				case ">=":
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)} {filterOperator} {ConvertValue(leftFieldTypeName, rightValue1)}";
					break;
				case "!=":
					// '!=' is written as the standard SQL '<>'.
					result = ConvertColumn(dbColumnName, leftFieldTypeName) + " <> " + ConvertValue(leftFieldTypeName, rightValue1);
					break;
				case "is":
					// With the null right value the caller sets for Is, this yields for example
					// "Name" IS NULL.
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)} {filterOperator.ToUpperInvariant()} {ConvertValue(leftFieldTypeName, rightValue1)}";
					break;
				case "notis":
					result = ConvertColumn(dbColumnName, leftFieldTypeName) + "  IS NOT " + ConvertValue(leftFieldTypeName, rightValue1);
					break;
				case "between":
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)}  BETWEEN {ConvertValue(leftFieldTypeName, rightValue1)} AND {ConvertValue(leftFieldTypeName, rightValue2)}";
					break;
				case "startswith":
					// Pattern operators always quote the pattern as a string, whatever the column
					// type. Apostrophes in the value are doubled by SingleQuote.
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)} LIKE {SingleQuote(rightValue1 + "%")}";
					break;
				case "notstartswith":
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)} NOT LIKE {SingleQuote(rightValue1 + "%")}";
					break;
				case "endswith":
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)} LIKE {SingleQuote("%" + rightValue1)}";
					break;
				case "notendswith":
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)} NOT LIKE {SingleQuote("%" + rightValue1)}";
					break;
				case "contains":
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)} LIKE {SingleQuote("%" + rightValue1 + "%")}";
					break;
				case "notcontains":
					result = $"{ConvertColumn(dbColumnName, leftFieldTypeName)} NOT LIKE {SingleQuote("%" + rightValue1 + "%")}";
					break;
				case "in":
					var inList = ((object[])rightValue1).ToList();
					// An empty list cannot be written as IN (), so it becomes a condition that is
					// always false. The NOT IN case below uses an always-true one instead.
					if (inList?.Any() ?? false)
					{
						string selectedList = string.Join(" , ", inList.Select(x => ConvertValue(leftFieldTypeName, x)));
						result = ConvertColumn(dbColumnName, leftFieldTypeName) + " IN (" + selectedList + ")";
					}
					else
						result = "1 = 0";

					break;
				case "notin":
					var notInList = ((object[])rightValue1).ToList();
					if (notInList?.Any() ?? false)
					{
						string selectedList = string.Join(" , ", notInList.Select(x => ConvertValue(leftFieldTypeName, x)));
						result = ConvertColumn(dbColumnName, leftFieldTypeName) + " NOT IN (" + selectedList + ")";
					}
					else
						result = "1 = 1";

					break;
				default:
					throw new NotSupportedException($"Operator {filterOperator} is not supported.");
			}

			return result;
		}

		private string DoubleQuote(string value)
		{
			return "\"" + value + "\"";
		}

		private string SingleQuote(string value)
		{
			// Apostrophes are doubled, the standard SQL escape, so it's becomes 'it''s'.
			return "'" + value.Replace("'", "''") + "'";
		}

		private string ConvertColumn(string dbColumnName, string leftFieldTypeName)
		{
			return DoubleQuote(dbColumnName);
		}

		/// <summary>
		/// Writes a right value as a SQL literal according to the column's logical type. A CLR null
		/// gives NULL.
		/// </summary>
		private string ConvertValue(string leftFieldTypeName, object value)
		{
			if (value == null) return "NULL";

			switch (leftFieldTypeName)
			{
				case "Integer":
				case "Float":
				case "Number":
				case "Boolean":
					// Numeric and boolean values are written without quotes, using the value's
					// invariant-culture string form.
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				case "String":
				case "Guid":
					return SingleQuote(value.ToString());
				case "DateTime":
					// DateTime values are written as a timestamp literal with seconds precision,
					// after a round trip through the value's string form. Date writes only the
					// date part, still with the timestamp keyword.
					if (DateTime.TryParse(value.ToString(), out var dtv))
					{
						return "timestamp " + SingleQuote(dtv.ToString("yyyy-MM-dd HH:mm:ss"));
					}
					throw new FormatException($"The literal value {value} can not be converted to data type DateTime.");
				case "Date":
					if (DateTime.TryParse(value.ToString(), out var dv))
					{
						return "timestamp " + SingleQuote(dv.ToString("yyyy-MM-dd"));
					}
					throw new FormatException($"The literal value {value} can not be converted to data type Date.");
				default:
					// Unknown type names are quoted as strings.
					return SingleQuote(value.ToString());
			}
		}
	}
}
