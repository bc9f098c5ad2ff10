namespace GrapeCity.Enterprise.Storage.Configuration
{
    /// <summary>
    /// ExactMatch checks that the database has at least the model's columns. The two fuzzy policies
    /// skip that column check.
    /// </summary>
    public enum DataModelValidationPolicy
    {
        /// <summary>
        /// This policy ensures that the DataModel of Storage is a subset of the database. This means that the database tables must at least have the same columns as the types in DataModel. The database table can have more columns than the type in DataModel. In this case, these additional columns will be ignored in Storage.
        /// </summary>
        ExactMatch,

        /// <summary>
        /// This policy does not validate columns in the database. This gives Storage the freedom to add columns as long as the required columns do not conflict with existing ones. Storage may throw an exception if a column to be added already exists in the database.
        /// </summary>
        FuzzyMatch,

        /// <summary>
        /// This policy automatically updates database tables whose DataModel has changed, and perform the same action as the FuzzyMatch policy for other database tables. With this policy, Storage can add columns on-demand. If a table is conflicted upon column addition, Storage will throw an exception.
        /// </summary>
        FuzzyMatchWithUpdate
    }
}
