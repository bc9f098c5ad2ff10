namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>Result set scroll types, numbered as in JDBC.</summary>
    public enum MonetResultSetType
    {
        RESULT_SET_TYPE_FORWARD_ONLY = 1003,
        RESULT_SET_TYPE_SCROLL_INSENSITIVE = 1004,
        RESULT_SET_TYPE_SCROLL_SENSITIVE = 1005
    }

    /// <summary>Result set concurrency modes, numbered as in JDBC.</summary>
    public enum MonetResultSetConcurrency
    {
        RESULT_SET_CONCUR_READ_ONLY = 1007,
        RESULT_SET_CONCUR_UPDATABLE = 1008
    }

    /// <summary>Cursor holdability over commit, numbered as in JDBC.</summary>
    public static class MonetHoldability
    {
        public const int HOLD_CURSORS_OVER_COMMIT = 1;
        public const int CLOSE_CURSORS_AT_COMMIT = 2;
    }
}
