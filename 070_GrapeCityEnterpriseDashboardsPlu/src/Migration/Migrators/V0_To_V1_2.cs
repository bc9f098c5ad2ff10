/*
 * Upgrades a dashboard document whose version is the empty string to version 1.2. The document is
 * first rebuilt through JSON with camel-cased property names, then run through a fixed sequence of
 * adjustment steps that edit it in place.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;


namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators {
	public partial class V0_To_V1_2 : DocumentMigratorBase {
		public override string Version {
			get {
				return "1.2";
			}
		}
		public override List<string> MigratesFrom {
			get {
				return new List<string> { string.Empty };
			}
		}
		protected override object MigrateImpl(dynamic doc) {
			dynamic parsedFromOld = JsonConvert.SerializeObject(doc);
			doc = JsonConvert.DeserializeObject<ExpandoObject>(parsedFromOld);
			// Round-tripping through ExpandoObject lets the camel-case resolver rename every key.
			// Deserializing without a type then yields a JObject tree for the steps to mutate.
			parsedFromOld = JsonConvert.SerializeObject(doc, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
			doc = JsonConvert.DeserializeObject(parsedFromOld);
			AddZIndex(doc);
			AddJumpToDocuments(doc);
			AdjustWildcardFilterModel(doc);
			AdjustHierarchy(doc);
			AdjustMapRegion(doc);
			return doc;	
		}

		public void AddZIndex(dynamic doc) {
			var zIndex = 1;
			IterateScenarios(doc, new Action<dynamic>((scenario) => {
				// Scenario options are kept as a JSON string, so each is parsed, given the next
				// zIndex (1, 2, 3… in iteration order), and re-serialized.
				dynamic options = JsonConvert.DeserializeObject(scenario.options.Value);
				options.zIndex = zIndex++;
				scenario.options = JsonConvert.SerializeObject(options);
			}));
		}

		/// <summary>
		/// A null title becomes "None".
		/// </summary>
		static dynamic MigrateInnerLink(dynamic pageId, dynamic pageTitle) {
			dynamic innerUrl = new JObject();
			innerUrl.name = pageTitle == null ? "None" : pageTitle;
			innerUrl.type = "innerURL";
			innerUrl.openMode = "newWindow";
			innerUrl.targetPageId = pageId;
			return innerUrl;
		}
	}
}
