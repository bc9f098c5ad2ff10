/*
 * Converts a dashboard document from version 1.5-CN to 1.6 by running a fixed sequence of
 * conversion steps on the document and returning that same object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
    /// <summary>
    /// V1.5-CN -> V1.6
    /// </summary>
    public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
    {
        /// <summary>
        /// 迁移到的目标版本
        /// </summary>
        public override string Version => "1.6";

        /// <summary>
        /// 迁移的源的版本
        /// </summary>
        public override List<string> MigratesFrom => new List<string> { "1.5-CN" };

        protected override object MigrateImpl(object doc)
        {
            // Passing the object into a dynamic parameter makes every step call below bind at
            // runtime.
            return MigrateInternal(doc);
        }

        public object MigrateInternal(dynamic doc)
        {
            // Steps run in this order and their return values are discarded, so each one acts on
            // doc itself.
            ConvertContainer(doc);
            ConvertMobileContainer(doc);
            ConvertMargin(doc);
            AdjustPadding(doc);
            MoveKpiMartixTableResizeInfoOut(doc);
            RemoveProfileContent(doc);
            ChangeConditionAndRank(doc);
            UpdateKpiMatrixSparkline(doc);

            // The same instance received is returned, not a copy.
            return doc;
        }
    }
}
