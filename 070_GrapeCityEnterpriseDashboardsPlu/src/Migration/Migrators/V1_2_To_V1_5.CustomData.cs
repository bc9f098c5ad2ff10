/*
 * Rebuilds the custom data of a pivot chart scenario already migrated to v1.5, using the v1.2
 * scenario's content.customData.overwriteData. Each overwrite key is parsed into an aggregation
 * method, a column and, for calculation keys, a calculation type. Each entry under a key becomes
 * one element of dataBinding.customData, holding a fieldIdentifier, dimensions built from its
 * params, and its value copied as is. Other scenario types, and pivot charts without overwrite
 * data, come back unchanged.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
	public partial class V1_2_To_V1_5: DocumentMigratorBase
	{
		// migrate from v1.2, some of properties lelated with custom data are not same in 1.5, so I need to migrate again
		public object MigrateCustomData(dynamic scenarioV12, dynamic scenarioV15)
		{
			// Only pivot charts are converted; any other scenario type gets the v1.5 object back
			// untouched.
			if (GetScenarioType(scenarioV12) != "pivotChart")
			{
				return scenarioV15;
			}

			var customData = scenarioV12.content;
			if (customData.customData?.overwriteData != null)
			{
				// Custom data already in the v1.5 binding is replaced, not merged.
				scenarioV15.content.dataBinding["customData"] = new JArray();

				JArray customDataContents = scenarioV15.content.dataBinding.customData;

				foreach (JProperty prop in customData.customData.overwriteData.Properties())
				{
					string aggregationMethod;
					string fieldIdentifier;
					string type = "";
					string method;

					string pivotFieldRegex = ".*_.*_.*";
					string calculationFieldRegex = ".*_.*:.*";
					var pivotRegex = new Regex(pivotFieldRegex);
                    var caculationRegex = new Regex(calculationFieldRegex);
					// A key with two or more underscores is treated as pivot even if it also has a
					// colon, because that test runs first. A key matching neither keeps empty
					// strings and value type 1.
					var isPivot = pivotRegex.IsMatch(prop.Name);
					var isCalculation = caculationRegex.IsMatch(prop.Name);
					aggregationMethod = "";
                    fieldIdentifier = "";
					type = "";
					method = "";
					var _VALUETYPE = new { PIVOT = 1, CACULATION = 2 };
					var valueType = _VALUETYPE.PIVOT;
					if (isPivot)
					{
                        // For "sum_x_Sales" this gives aggregation "sum" and column "Sales"; the
                        // middle part is not used.
                        string[] words = prop.Name.Split("_");
						aggregationMethod = words[0];
                        int characterEndIndex = words[2].IndexOf("\u001D");
                        if (characterEndIndex >= 0)
                        {
                            fieldIdentifier = words[2].Substring(0, characterEndIndex);
						}
                        else
						{
                            fieldIdentifier = words[2];
						}


					}
                    else if (isCalculation)
                    {
						valueType = _VALUETYPE.CACULATION;
						// For "percent_sum:of Sales" this gives type "percent", aggregation "sum"
						// and column "Sales", which is the last space-separated word after the
						// colon.
						string[] words = prop.Name.Split('_');
						type = words[0];
						string[] words2 = words[1].Split(':');
						aggregationMethod = words2[0];
						string[] breakdonwn = words2[1].Split(' ');
						fieldIdentifier = breakdonwn[^1];
                    }

					foreach (JProperty item1 in customData.customData.overwriteData[prop.Name].Properties())
					{
						dynamic scenarioParams = item1.Value["params"];
						dynamic customDataParams = new JObject();
						// An entry with no params gets only a value.
						if (scenarioParams?.Count > 0)
						{
							for (int i = 0, paramCount = scenarioParams.Count; i < paramCount; i++)
							{

								if(i == 0)
								{
									customDataParams["fieldIdentifier"] = new JObject();
									customDataParams.fieldIdentifier["columnName"] = fieldIdentifier;
									customDataParams.fieldIdentifier["aggregationMethod"] = aggregationMethod;
									customDataParams.fieldIdentifier["valueType"] = valueType;
								}else if(i == 1 && valueType == _VALUETYPE.CACULATION)
								{
									customDataParams.fieldIdentifier["calculation"] = new JObject();

									// The method is the first word of the second param's display
									// name, lowercased; empty method or type is left out.
									method = scenarioParams[i]["displayName"].Value.Split(' ')[0];

									if (!string.IsNullOrEmpty(method))
									{
										customDataParams.fieldIdentifier.calculation["method"] = method.ToLower();
									}
									if (!string.IsNullOrEmpty(type))
									{
										customDataParams.fieldIdentifier.calculation["type"] = type;
									}
								}

								// Any param with both columnName and entry adds a dimension,
								// including the first two.
								if (scenarioParams[i]["columnName"] != null && scenarioParams[i]["entry"] != null)
								{
									if (customDataParams["dimensions"] == null)
									{
										customDataParams["dimensions"] = new JArray();
									}

									dynamic paramObject = new JObject();

									paramObject["columnName"] = scenarioParams[i].columnName;
									paramObject["entry"] = scenarioParams[i].entry;

									customDataParams["dimensions"].Add(paramObject);
								}
							}
						}
						customDataParams["value"] = item1.Value["value"];
						customDataContents.Add(customDataParams);
					}
				}
			}

			return scenarioV15;
		}
	}
}
