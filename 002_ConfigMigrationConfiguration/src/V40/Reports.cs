/*
 * Stores where the report parameters panel sits, as the name of a ReportParametersPanelPositions
 * value. Top is the default, and only other values survive simplification.
 */
using System;
using ConfigMigration.Configuration;
using YamlDotNet.Serialization;

namespace ConfigMigration.Configuration.V40
{
    public class Reports : IConfigNode
    {
        public const ReportParametersPanelPositions DefaultPosition = ReportParametersPanelPositions.Top;

        public string ParametersPanelPosition { get; set; } = ReportParametersPanelPositions.Top.ToString();

        /// <summary>
        /// prevNode is ignored; migration always resets the position to Top.
        /// </summary>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            ParametersPanelPosition = ReportParametersPanelPositions.Top.ToString();
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Compared case-insensitively, so "top" counts as default; blank or null returns
            // false.
            if (!string.IsNullOrWhiteSpace(ParametersPanelPosition))
                return !string.Equals(ParametersPanelPosition, ReportParametersPanelPositions.Top.ToString(), StringComparison.OrdinalIgnoreCase);

            return false;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Reports()
            {
                ParametersPanelPosition = NeedSerialize(root) ? ParametersPanelPosition : null
            };
        }
    }
}
