using System;

namespace ConfigMigration.Configuration.V50
{
    /// <summary>
    /// Report viewer settings; the position is stored as a string and compared with the enum name
    /// ignoring case.
    /// </summary>
    public class Reports : IConfigNode
    {
        public string ParametersPanelPosition { get; set; } = ReportParametersPanelPositions.Top.ToString();

        public const ReportParametersPanelPositions DefaultPosition = ReportParametersPanelPositions.Top;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                var oldNode = (V40.Reports) prevNode;
                ParametersPanelPosition = oldNode.ParametersPanelPosition;
                return this;
            }
#endif

            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // A blank position is treated as unset and is not written.
            if (string.IsNullOrWhiteSpace(ParametersPanelPosition))
                return false;
            return !string.Equals(ParametersPanelPosition, DefaultPosition.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Reports
            {
                ParametersPanelPosition = NeedSerialize(root) ? ParametersPanelPosition : null
            };
        }
    }
}
