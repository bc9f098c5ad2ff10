/*
 * Renames attributes to spaced, readable names that are unique within their entity, and rewrites
 * the names of their variations. The AttributeTool base calls Run for each matching attribute. Run
 * splits the name into words with the linguistics provider, joins the words with spaces and then
 * adds a number if the name is already taken. Each variation gets the same spacing, after which
 * aggregate and date-part prefixes are reworded according to its data type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using OSortDirection = GrapeCity.DataModel.SemanticModeling.Definition.SortDirection;
using OAttribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools {
	using Definition = GrapeCity.DataModel.SemanticModeling.Definition;

	public class AttributeNameProvider : AttributeTool {
		#region Construction

		public AttributeNameProvider() : base() {
			_linguisticsProvider = new DefaultLinguisticsProvider();
		}

		#endregion

		#region Properties

		private ILinguisticsProvider _linguisticsProvider;

		public ILinguisticsProvider LinguisticsProvider {
			get => _linguisticsProvider;
			// Assigning null restores a default provider, reusing the current one if it is already
			// the default.
			set {
				if (value == null) {
					value = _linguisticsProvider is DefaultLinguisticsProvider ? _linguisticsProvider : new DefaultLinguisticsProvider();
				}

				if (_linguisticsProvider != value) {
					_linguisticsProvider = value;
				}
			}
		}

		#endregion

		#region Protected Members

		protected override void Run(Definition.Attribute attribute) {
			// The copy leaves out this attribute, so its own current name is not counted as a
			// clash, and Remove does not touch the entity's collection.
			var attributes = new List<Definition.Attribute>(attribute.Entity.Attributes);
			attributes.Remove(attribute);
			attribute.Name = Unify(attributes, ToFriendly(attribute.Name));

			foreach (OAttribute variation in attribute.Variations) {
				variation.Name = ToFriendlyVariationName(variation);
			}
		}
		#endregion
		/// <summary>
		/// The counter is appended to the suggested name, not to the last attempt. For example, if
		/// "Order Date" and "Order Date 1" exist, the result is "Order Date 2". The comparison is
		/// case-sensitive.
		/// </summary>
		private static string Unify(IEnumerable<Definition.Attribute> attributes, string suggestedName) {
			string actualName = suggestedName;
			int i = 1;

			while (Contains(attributes, actualName)) {
				actualName = suggestedName + " " + i;
				i++;
			}

			return actualName;
		}

		private static bool Contains(IEnumerable<Definition.Attribute> attributes, string name) {
			return attributes.Any(
				(attribute) => {
					return name == attribute.Name;
				});
		}

		private string ToFriendly(string suggestedName) {
			return String.Join(" ", _linguisticsProvider.Split(suggestedName));
		}

		private string ToFriendlyVariationName(Definition.Attribute attribute) {
			string retValue = ToFriendly(attribute.Name);

			// Applies the first formatter whose prefix plus " Of" and whose suffix both match.
			// When the suffix is empty, the leading space remains: "Min Of Order Date" becomes "
			// Order Date" and then "First Order Date". When there is a suffix, one more character
			// is removed. For example, "Year Of Order Date" becomes "Order Date", then "Order ",
			// then "Order Year".
			Func<string, Dictionary<KeyValuePair<string, string>, string>, String> replaceNameCheck =
				(string name, Dictionary<KeyValuePair<string, string>, string> formatters) => {
					foreach (var formatter in formatters) {
						string prefix = formatter.Key.Key + " Of";
						string suffix = formatter.Key.Value;
						if (name.StartsWith(prefix) && name.EndsWith(suffix)) {
							name = name.Remove(0, prefix.Length + (suffix != "" ? 1 : 0));
							name = name.Remove(name.Length - suffix.Length, suffix.Length);
							name = String.Format(formatter.Value, name);
							break;
						}
					}
					return name;
				};

			switch (attribute.DataType) {
				case Definition.DataType.DateAndTime: {
						Dictionary<KeyValuePair<string, string>, string> formatters = new Dictionary<KeyValuePair<string, string>, string>() {
							{new KeyValuePair<string, string>("Min", ""), "First{0}"},
							{new KeyValuePair<string, string>("Max", ""), "Last{0}"},
							{new KeyValuePair<string, string>("Day", "Date"), "{0}Day"},
							{new KeyValuePair<string, string>("Month", "Date"), "{0}Month"},
							{new KeyValuePair<string, string>("Month Name", "Date"), "{0}Month Name"},
							{new KeyValuePair<string, string>("Quarter", "Date"), "{0}Quarter"},
							{new KeyValuePair<string, string>("Year", "Date"), "{0}Year"},
						};
						retValue = replaceNameCheck(retValue, formatters);
					}
					break;
				case Definition.DataType.FloatingNumber:
				case Definition.DataType.Currency:
				// For example, "Sum Of Amount" becomes "Total Amount", and "Quarter Number Of
				// Order Date" becomes "Order Quarter Number".
				case Definition.DataType.Number: {
						Dictionary<KeyValuePair<string, string>, string> formatters = new Dictionary<KeyValuePair<string, string>, string>() {
							{new KeyValuePair<string, string>("Sum", ""), "Total{0}"},
							{new KeyValuePair<string, string>("Avg", ""), "Avg{0}"},
							{new KeyValuePair<string, string>("Min", ""), "Min{0}"},
							{new KeyValuePair<string, string>("Max", ""), "Max{0}"},
							{new KeyValuePair<string, string>("Quarter Number", "Date"), "{0}Quarter Number"},
						};
						retValue = replaceNameCheck(retValue, formatters);
					}
					break;
				// Text, Boolean and other types keep the plain spaced name.
				case Definition.DataType.Text:
				case Definition.DataType.Boolean:
				default:
					// Nothing to do
					break;
			}

			return retValue;
		}
	}
}
