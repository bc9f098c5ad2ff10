/*
 * Migrates a dashboard document from version 6.0.1 to 6.0.2 by adding an entityName to parameter
 * dataset references. For each parameter yielded by MigratorHelpers.IterateParameters, it visits
 * the valid-values reference and each default-value logic value's reference. It looks up the
 * referenced document through the optional session and writes entityName from the dataset title
 * or, for smdsc documents, from the valueField prefix. The document is changed in place and
 * returned.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    public class V6_0_1_To_V6_0_2 : DocumentMigratorBase
    {
        private IMigreateExecuteSession _exeSession;
        public override string Version => "6.0.2";

        public override List<string> MigratesFrom
        {
            get { return new List<string>() { "6.0.1" }; }
        }

        public V6_0_1_To_V6_0_2()
        {
        }

        /// <summary>
        /// Without a session, as with the parameterless constructor, GetDocument is never called
        /// and references are left unchanged.
        /// </summary>
        public V6_0_1_To_V6_0_2(IMigreateExecuteSession exeSession)
        {
            _exeSession = exeSession;
        }

        protected override dynamic MigrateImpl(dynamic doc)
        {
            return MigrateInternal(doc);
        }

        public dynamic MigrateInternal(dynamic doc)
        {
            MigrateParametersDatasetReference(doc);
            return doc;
        }

        public dynamic MigrateParametersDatasetReference(dynamic doc)
        {
            MigratorHelpers.IterateParameters(doc, new System.Action<dynamic>(parameter =>
            {
                var migrateDatasetReference = new System.Action<dynamic>((datasetReference) =>
                {
                    if (datasetReference == null)
                        return;

                    string datasetId = datasetReference.datasetId;
                    if (string.IsNullOrEmpty(datasetId))
                        return;

                    // The lookup id is the reference's datasetId, and an unknown id or a failed
                    // lookup yields null, so the reference is skipped.
                    var document = _exeSession?.GetDocument(datasetId);
                    if (document == null)
                        return;
                    if (document.DocumentType == "dataset")
                    {
                        var title = document.Title;
                        JsonHelper.AssocPath(datasetReference, "entityName", title);
                    }
                    else if (document.DocumentType == "smdsc")
                    {
                        string valueField = datasetReference.valueField;
                        if (string.IsNullOrEmpty(valueField))
                            return;

                        var entityName = valueField.Split('\u001d')[0];
                        JsonHelper.AssocPath(datasetReference, "entityName", entityName);
                    }
                });


                //候补值绑定数据集
                migrateDatasetReference(JsonHelper.GetPropertyValue(parameter, "validValues.datasetReference"));
                //默认值绑定数据集
                JArray logicValues = JsonHelper.GetPropertyValue(parameter, "defaultValue.logicValues");
                // Parameters without defaultValue.logicValues have no default-value bindings to
                // migrate.
                if (logicValues != null)
                {
                    logicValues.ToList<dynamic>().ForEach(logicValue => { migrateDatasetReference(logicValue.datasetReference); });
                }

            }));
            return doc;
        }
    }
}
