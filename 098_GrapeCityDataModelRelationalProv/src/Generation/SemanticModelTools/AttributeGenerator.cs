/*
 * Builds one semantic attribute for each usable column of the relational table an entity is bound
 * to. Run finds the table in the model's data source view and gathers the role, excluded and
 * single-column unique column sets through TableExtensions. It then calls CreateAttribute for each
 * remaining column and appends the results to the entity's fields in one batch. GetDataType is the
 * shared type mapping: CreateAttribute, GetWidth, GetFormat and Validate all go through it, so a
 * type it rejects throws. Validate reports a mismatch between an attribute's stored data type and
 * its column's current type as a compilation error.
 */
using OEntity = GrapeCity.DataModel.SemanticModeling.Definition.Entity;
using OAttribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using OError = GrapeCity.DataModel.SemanticModeling.Error;
using OErrorLevel = GrapeCity.DataModel.SemanticModeling.ErrorLevel;
using ODataType = GrapeCity.DataModel.SemanticModeling.Definition.DataType;
using ODataSourceView = GrapeCity.DataModel.RelationalProvider.Definition.RelationalDataSourceView;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools {
	using Definition = GrapeCity.DataModel.SemanticModeling.Definition;

	public sealed class AttributeGenerator : EntityTool {
		protected override void Run(OEntity entity) {
			var view = (ODataSourceView)entity.SemanticModel.DataSourceView;

			// The table must be found, because the TableExtensions calls below throw
			// ArgumentNullException on a null table, and they sit outside the per-column try.
			var table = view.Tables.Find(entity.Binding.Name);
			// Role columns are the source columns of relations whose source table is this table.
			// They still get attributes, but those attributes are hidden.
			var roleColumns = TableExtensions.GetRoleColumns(table, view.Relations);
			// Auto-increment and byte[] columns are dropped here, so CreateAttribute's Binary
			// handling is never reached from Run.
			var excludedColumns = TableExtensions.GetExcludedColumns(table);
			var uniqueColumns = TableExtensions.GetUniqueColumns(table);
			List<OAttribute> attributes = new List<OAttribute>();

			foreach (var column in table.Columns) {
				bool isUnique = uniqueColumns.Contains(column);

				if (excludedColumns.Contains(column)) {
					continue;
				}
				// Any exception while building one column, such as GetDataType rejecting its CLR
				// type, drops only that column and is not reported.
				try {
					var attribute = CreateAttribute(column, column.FriendlyName, isUnique);
					// The OR keeps an attribute hidden if CreateAttribute already hid it, and also
					// hides role columns.
					attribute.Hidden = attribute.Hidden || roleColumns.Contains(column);
					attributes.Add(attribute);
				}
				catch (Exception) {
					continue;
				}
			}
			// Adding after the loop means a failing column never leaves the entity partly filled
			// in the middle of the loop.
			entity.Fields.AddRange(attributes);
		}

		/// <summary>
		/// Throws on a null argument. Otherwise it returns a result with at most one error. An
		/// unsupported column type throws from GetDataType instead of adding an error.
		/// </summary>
		internal static CompilationResult Validate(OAttribute attribute, Column column) {
			if (attribute == null) {
				throw new ArgumentNullException(nameof(attribute));
			}
			if (column == null) {
				throw new ArgumentNullException(nameof(column));
			}

			CompilationResult result = new CompilationResult();
	
			// For example, an attribute stored as Number whose column is now double maps to
			// FloatingNumber, so a type-mismatch error is added.
			if (attribute.DataType != GetDataType(column.Type)) {
				result.Errors.Add(
					CreateError(
						String.Format(
							ValidationMessages.AttributeAndColumnTypeMismatch,
							attribute.Entity.Name,
							attribute.Name,
							column.FriendlyName)));
			}

			return result;
		}

		/// <summary>
		/// Hidden is set only for Binary, and DiscourageGrouping follows isUnique. Width and Format
		/// come from the same type mapping as DataType.
		/// </summary>
		internal static OAttribute CreateAttribute(Column column, string name, bool isUnique) {
			var view = new RelationalDataSourceViewProvider();
			var dataType = GetDataType(column.Type);
			var attribute = new OAttribute(name) {
				Binding = view.CreateBinding(column),
				Hidden = dataType == ODataType.Binary,
				DataType = dataType,
				Nullable = column.IsNullable,
				Expression = null,
				IsAggregate = false,
				IsFilter = false,
				OmitSecurityFilters = false,
				SortDirection = Definition.SortDirection.Ascending,
				Width = GetWidth(column),
				Alignment = Definition.Alignment.None,
				Format = GetFormat(column),
				DiscourageGrouping = isUnique,
				EnableDrillthrough = false,
				ContextualName = Definition.AttributeContextualName.Auto,
				DefaultAggregateAttribute = null,
				DataCulture = null,
				Description = column.Description,
				ValueSelection = Definition.ValueSelection.All,
			};

			return attribute;
		}

		/// <summary>
		/// Maps the type through its TypeCode. For example, int gives Int32, which maps to Number,
		/// and Guid gives Object, which falls to the default branch and maps to Text.
		/// Type.GetTypeCode(null) returns Empty, which maps to Unknown. Any other Object-coded type
		/// throws InvalidOperationException.
		/// </summary>
		static ODataType GetDataType(Type type) {
			switch (Type.GetTypeCode(type)) {
				case TypeCode.Empty:
					return ODataType.Unknown;

				case TypeCode.Boolean:
					return ODataType.Boolean;

				case TypeCode.Char:
					return ODataType.Text;

				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return ODataType.Number;

				case TypeCode.Single:
				case TypeCode.Double:
					return ODataType.FloatingNumber;

				case TypeCode.Decimal:
					return ODataType.Currency;

				case TypeCode.DateTime:
					return ODataType.DateAndTime;

				case TypeCode.String:
					return ODataType.Text;
				default: {
						if (type == typeof(Guid)) {
							return ODataType.Text;
						}
						if (type == typeof(byte[])) {
							return ODataType.Binary;
						}
						if (type == typeof(TimeSpan)) {
							return ODataType.DateAndTime;
						}
					}
					break;
			}

			throw new InvalidOperationException("Underlaying native type is not supported.");
		}

		static int GetWidth(Column column) {
			return GetDefaultWidth(GetDataType(column.Type));
		}

		/// <summary>
		/// Image has a width here even though GetDataType never yields it. Data types not listed
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		static int GetDefaultWidth(ODataType dataType) {
			switch (dataType) {
				case ODataType.Binary:
					return 1023;
				case ODataType.Boolean:
					return 6;
				case ODataType.DateAndTime:
					return 10;
				case ODataType.Currency:
					return 8;
				case ODataType.Image:
					return 128;
				case ODataType.FloatingNumber:
					return 8;
				case ODataType.Number:
					return 8;
				case ODataType.Unknown:
					return 4;
				case ODataType.Text:
					return 20;
				default:
					throw new ArgumentOutOfRangeException(nameof(dataType));
			}
		}

		static string GetFormat(Column column) {
			return GetDefaultFormat(GetDataType(column.Type));
		}

		/// <summary>
		/// These are standard .NET format strings: "d" is a short date, "c2" is currency with two
		/// decimals, "f2" is fixed-point with two decimals and "g" is general. An empty string
		/// means no format.
		/// </summary>
		static string GetDefaultFormat(ODataType dataType) {
			switch (dataType) {
				case ODataType.Binary:
					return String.Empty;
				case ODataType.Boolean:
					return String.Empty;
				case ODataType.DateAndTime:
					return "d";
				case ODataType.Currency:
					return "c2";
				case ODataType.Image:
					return String.Empty;
				case ODataType.FloatingNumber:
					return "f2";
				case ODataType.Number:
					return "g";
				case ODataType.Unknown:
					return String.Empty;
				case ODataType.Text:
					return String.Empty;
				default:
					throw new ArgumentOutOfRangeException(nameof(dataType));
			}
		}

		/// <summary>
		/// Every validation error uses Error level and code 1001.
		/// </summary>
		static OError CreateError(string message) {
			return new OError(OErrorLevel.Error, 1001, message);
		}
	}
}
