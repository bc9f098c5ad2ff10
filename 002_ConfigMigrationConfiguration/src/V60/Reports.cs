/*
 * Holds report display settings for V60: the parameters panel position, stored as an enum name and
 * defaulting to "Top", and a session manager. It migrates the position from V51 and writes the
 * node only when something differs from its defaults.
 */
namespace ConfigMigration.Configuration.V60
{
    public class Reports : IConfigNode
    {
        public const ReportParametersPanelPositions DefaultPosition = ReportParametersPanelPositions.Top;
        public string ParametersPanelPosition { get; set; } = ReportParametersPanelPositions.Top.ToString();

        public SessionManager SessionManager { get; set; } = new SessionManager();

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.Reports prev)
            {
                // Only the position is read from V51; SessionManager keeps its freshly created
                // default.
                this.ParametersPanelPosition = prev.ParametersPanelPosition;
                return this;
            }

            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // && binds tighter than ||, so the position counts only when it is non-blank and not
            // "Top" in any letter case; "top" alone gives false.
            return !string.IsNullOrWhiteSpace(ParametersPanelPosition)
                   && !string.Equals(ParametersPanelPosition, ReportParametersPanelPositions.Top.ToString(), global::System.StringComparison.OrdinalIgnoreCase)
                   || SessionManager?.NeedSerialize(root) == true;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new Reports
            {
                ParametersPanelPosition = NeedSerialize(root) ? this.ParametersPanelPosition : null,
                SessionManager = (this.SessionManager != null && this.SessionManager.NeedSerialize(root)) ? (SessionManager)this.SessionManager.Simplize(root) : null
            };
        }
    }
}
