/*
 * Upgrades a dashboard document from version 6.0 to 6.0.1 by rewriting the custom attributes of
 * each dataset profile that MigratorHelpers.IterateDatasetProfiles passes in. A profile with no
 * custom attributes gets an empty array. For a profile whose datasetType is "smdsc", the analytic
 * model is fetched by dataset id, and each attribute's entityID is replaced by the matching
 * entity's name. Attributes without an entityID are kept, attributes whose entity is not found are
 * dropped, and a failed or null model lookup leaves an empty list.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;

using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public class V6_0_To_V6_0_1 : DocumentMigratorBase
    {
        private IModelXAnalyzer analyticModelAnalyzer;
        private ILogger logger;
        public override string Version
        {
            get
            {
                return "6.0.1";
            }
        }

        
        public override List<string> MigratesFrom
        {
            get
            {
                return new List<string> { "6.0" };
            }
        }

        /// <summary>
        /// Leaves the analyzer and logger unset; only the two-argument constructor supplies them.
        /// </summary>
        public V6_0_To_V6_0_1()
        {

        }
        public V6_0_To_V6_0_1(IModelXAnalyzer analyticModelAnalyzer,ILogger logger)
        {
            this.analyticModelAnalyzer = analyticModelAnalyzer;
            this.logger = logger;   
        }

        protected override object MigrateImpl(dynamic doc)
        {
            return MigrateInternal(doc);
        }
        public object MigrateInternal(dynamic doc)
        {
            MigrateCustomAttributes(doc);
            return doc;
        }

        private void MigrateAnalyticModel(string datasetId,dynamic profile)
        {
            var analyticModelAnalyzer = this.analyticModelAnalyzer;
            IModelView modelView =null;
            var attributes = new JArray();
            try
            {
                // Result blocks until the lookup finishes, and any exception from it is handled by
                // the catch below.
                modelView = analyticModelAnalyzer.GetModelContent(datasetId).Result;
            }
            catch(Exception e)
            {
                // A failed lookup replaces every existing attribute with an empty array rather
                // than keeping the old list.
                JsonHelper.AssocPath(profile, "customAttributes", attributes);
                this.logger.LogError(e, "Migrate CustomAttributes Failed.");                              
                return;
            }
            if (modelView == null)
            {
                JsonHelper.AssocPath(profile, "customAttributes", attributes);
                return;
            }
            var customAttributes = JsonHelper.GetPropertyValue(profile, "customAttributes");
            foreach (dynamic customAttribute in customAttributes)
            {
                string entityID = JsonHelper.GetPropertyValue(customAttribute, "entityID");
                if (entityID == null)
                {
                  attributes.Add(customAttribute);
                  continue;
                }
                // For example, entityID "e1" with a model entity named "Orders" yields entity
                // "Orders" with entityID removed. With no match, the attribute is not added, so it
                // is lost.
                var entity = modelView.Entities.FirstOrDefault(en => en.Id == entityID);

                if (entity != null)
                {
                    JsonHelper.AssocPath(customAttribute, "entity",entity.Name);
                    JsonHelper.Dissoc(customAttribute, "entityID");
                    attributes.Add(customAttribute);
                }
            }
            JsonHelper.AssocPath(profile, "customAttributes", attributes);

        }
        public void MigrateCustomAttributes(dynamic doc)
        {
            MigratorHelpers.IterateDatasetProfiles(doc, new Action<dynamic, string>((profile, datasetId) =>
            {
                var customAttributes = JsonHelper.GetPropertyValue(profile, "customAttributes");
                // A missing list becomes an empty array. Other dataset types keep their existing
                // list unchanged.
                if (customAttributes == null)
                {
                    JsonHelper.AssocPath(profile, "customAttributes", new JArray());
                }
                else if (profile.datasetType == "smdsc")
                {
                    MigrateAnalyticModel(datasetId, profile);
                }
            }));
        }
    }

}
