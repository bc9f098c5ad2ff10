/*
 * Upgrades a dashboard JSON document from version 5.0 to 5.1 by rewriting it in place.
 * MigrateInternal runs five steps in a fixed sequence, and each step edits the same document
 * object and returns it. Each step visits scenarios, dataset profiles or parameters through the
 * MigratorHelpers iterators. It reads values by dotted path with JsonHelper.GetPropertyValue and
 * writes them with JsonHelper.AssocPath. Version and MigratesFrom declare the target version "5.1"
 * and the single accepted source "5.0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
	public class V5_0_To_V5_1 : DocumentMigratorBase
	{
		public override string Version
		{
			get { return "5.1"; }
		}

		public override List<string> MigratesFrom
		{
			get { return new List<string> {"5.0"}; }
		}

		protected override dynamic MigrateImpl(dynamic doc)
		{
			return MigrateInternal(doc);
		}

		/// <summary>
		/// Every step mutates and returns the same doc, so a step sees the edits made by the steps
		/// before it.
		/// </summary>
		public dynamic MigrateInternal(dynamic doc)
		{
			MigrateEmbeddedReport(doc);
			MigrateCombinedChartDataLabel(doc);
			MigrateLabelSlicer(doc);
			MigrateModelParameters(doc);
			MigrateParameters(doc);

			return doc;
		}

		/// <summary>
		/// Turns the boolean showToolbar of embedded report scenarios into a string setting.
		/// </summary>
		public dynamic MigrateEmbeddedReport(dynamic doc)
		{
			MigratorHelpers.IterateScenarios(
				doc,
				new Action<dynamic>(scenario =>
				{
					string scenarioType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
					if (scenarioType != "embeddedReport")
					{
						return;
					}

					// A missing, null or false value becomes "hide", and only true becomes "show".
					// For example, showToolbar: true becomes "show", and an absent key is created
					// as "hide".
					dynamic value = JsonHelper.GetPropertyValue(scenario, "options.properties.contentSetting.showToolbar");
					if (value != null && (bool)value)
					{
						JsonHelper.AssocPath(scenario, "options.properties.contentSetting.showToolbar", "show");
					}
					else
					{
						JsonHelper.AssocPath(scenario, "options.properties.contentSetting.showToolbar", "hide");
					}
				}));

			return doc;
		}

		/// <summary>
		/// For combined charts, each data label setting that is present is copied to a key with a
		/// "2" suffix, so both series groups start from the same settings.
		/// </summary>
		public dynamic MigrateCombinedChartDataLabel(dynamic doc)
		{
			MigratorHelpers.IterateScenarios(
				doc,
				new Action<dynamic>(scenario =>
				{
					string scenarioType = JsonHelper.GetPropertyValue(scenario, "content.chartType");
					string[] propList = new string[]
						{
							"dataLabel", "dataLabelPosition", "dataLabelDisplayUnit", "dataLabelSeries",
							"dataLabelCategory", "dataLabelPosition", "dataLabelYPlacement", "dataLabelXPlacement",
							"dataLabelAngle", "dataLabelXOffset",
							"dataLabelYOffset", "dataLabelConnectingLineMode",
							"dataLabelConnectingLineWidth", "connectingLineColor",
							"dataLabelDisplayMode", "dataLabelTextStyle",
							"dataLabelShape", "dataLabelShapeImageId", "dataLabelShapeXCenter", "dataLabelShapeYCenter",
							"dataLabelShapeXScale", "dataLabelShapeYScale"
						};
					if (scenarioType != "combined") return;

					for (var i = 0; i < propList.Length; i++)
					{
						// For example, options.properties.dataLabelAngle = 45 is also written as
						// options.properties.dataLabelAngle2 = 45. The original key is kept, and
						// absent settings are skipped.
						var kmObject = $"options.properties.{propList[i]}";
						dynamic tempV = JsonHelper.GetPropertyValue(scenario, kmObject);
						if (tempV != null)
						{
							var kmObject2 = $"options.properties.{propList[i]}2";
							JsonHelper.AssocPath(scenario, kmObject2, tempV);
						}
					}
				}));

			return doc;
		}

		public dynamic MigrateLabelSlicer(dynamic doc)
		{
			MigratorHelpers.IterateScenarios(
				doc,
				new Action<dynamic>(scenario =>
				{
					string scenarioType = JsonHelper.GetPropertyValue(scenario, "content.scenarioType");
					string slicerType = JsonHelper.GetPropertyValue(scenario, "content.slicerType");
					// Only label slicers are changed.
					if (scenarioType != "slicer" || slicerType != "labelSlicer") return;
					string slicerStyle = JsonHelper.GetPropertyValue(scenario, "options.properties.slicerStyle");
					// "List" gets optionMargin 4 and "Button Group" gets collapseBorder. Both
					// styles also get regular.showBorder set to true, and any other style is left
					// untouched.
					if (slicerStyle == "List")
					{
						JsonHelper.AssocPath(scenario, "options.properties.optionMargin", 4);
						JsonHelper.AssocPath(scenario, "options.properties.regular.showBorder", true);
					}

					if (slicerStyle == "Button Group")
					{
						JsonHelper.AssocPath(scenario, "options.properties.collapseBorder", true);
						JsonHelper.AssocPath(scenario, "options.properties.regular.showBorder", true);
					}
				}));

			return doc;
		}

		public dynamic MigrateModelParameters(dynamic doc)
		{
			MigratorHelpers.IterateScenarios(
				doc,
				new Action<dynamic>(scenario =>
				{
					dynamic dataBinding = JsonHelper.GetPropertyValue(scenario, "content.dataBinding");
					// Any scenario that has a data binding gets pivotModelParameters reset to an
					// empty array, and any earlier value is discarded.
					if (dataBinding != null)
					{
						object pivotModelParameters = JsonHelper.GetPropertyValue(scenario,
							"content.dataBinding.pivotModelParameters");
						JsonHelper.AssocPath(scenario, "content.dataBinding.pivotModelParameters",
							new JArray());
					}
				}));
			MigratorHelpers.IterateDatasetProfiles(doc,
				new Action<dynamic, string>((profile, datasetId) =>
				{
					object modelParameters = JsonHelper.GetPropertyValue(profile, "modelParameters");
					// Every dataset profile gets modelParameters set to an empty array, whether or
					// not the key existed.
					JsonHelper.AssocPath(profile, "modelParameters", new JArray());
				}));

			return doc;
		}

		public dynamic MigrateParameters(dynamic doc)
		{
			var DEFAULT_LOGIC_VALUE_PATH = "defaultValue.logicValues";

			Action<dynamic> MigrateDefaultValues = (dynamic parameter) =>
			{
				JObject defaultValue = JsonHelper.GetPropertyValue(parameter, "defaultValue");
				if (defaultValue == null)
				{
					return;
				}

				var values = defaultValue.SelectToken("values");
				var logicValues = defaultValue.SelectToken("logicValues");

				// The rewrite is skipped when values is not an array, or when logicValues is
				// already an array of the same length. Otherwise any existing logicValues is
				// replaced.
				if (!JsonHelper.IsArray(values))
				{
					return;
				}

				if (JsonHelper.IsArray(logicValues) && logicValues.Count() == values.Count())
				{
					return;
				}

				// Each plain value becomes a static logic value. For example, values [1, 2] become
				// [{value: 1, valueType: "staticValue"}, {value: 2, valueType: "staticValue"}].
				var newValues =
					from value in values
					select new
					{
						value = value,
						valueType = "staticValue"
					};

				JsonHelper.AssocPath(parameter, DEFAULT_LOGIC_VALUE_PATH, JToken.FromObject(newValues));
			};

			string[] subDateFieldList = {"(Year)", "(Quarter)", "(Month)", "(Week)", "(Day)", "(Hour)", "(Minute)",
				"(Second)"
			};

			Action<dynamic> MigrateDefaultTimeRanges = (dynamic parameter) =>
			{
				if (parameter.defaultValue == null) return;
				JArray logicValues = (JArray)parameter.defaultValue.logicValues;
				// Only logic values whose valueType is "dataSet" and that carry a datasetReference
				// are changed. A null defaultValue or logicValues ends the step for that
				// parameter.
				if (logicValues == null) return;
				((IEnumerable<dynamic>)logicValues).Where(logicValue => logicValue.valueType.ToString() == "dataSet")
					.ToList().ForEach(logicValue =>
					{
						if (logicValue.datasetReference == null) return;
						string field = logicValue.datasetReference.valueField.ToString();
						dynamic entityName = null;
						string[] token = field.Split('\u001D');
						if (token.Length > 2)
						{
							entityName = token[0];
						}
						else if (token.Length == 2)
						{
							if (subDateFieldList.Contains(token[1]))
							{
								// 子日期字段未定义默认值
							}
							else
							{
								entityName = token[0];
							}
						}

						if (entityName != null)
						{
							JsonHelper.AssocPath(logicValue, "datasetReference.entityName", entityName);
						}
					});
			};

			// The order is required: MigrateDefaultValues first builds logicValues from plain
			// values, so MigrateDefaultTimeRanges can then add entity names to them.
			MigratorHelpers.IterateParameters(doc, MigrateDefaultValues);
			MigratorHelpers.IterateParameters(doc, MigrateDefaultTimeRanges);

			return doc;
		}
	}
}
