/*
 * Enumerations used across the data layer: command and query kinds, filter-tree node kinds, filter
 * scopes, table and union kinds, and display hints for column values. Every member has an explicit
 * number, so reordering members leaves their values unchanged.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    public enum CommandType
    {
        Sql    = 0,
        Model  = 1,
    }

    /// <summary>
    /// AndGroup is the kind CotParameterModel gives the root of a new filter tree.
    /// </summary>
    public enum ConditionType
    {
        AndGroup  = 0,
        OrGroup   = 1,
        Rule      = 2,
    }

    public enum DataVizAIHint
    {
        None        = 0,	
        Currency    = 1,
        ImageURL    = 2, // Url to image file remotely
        ImageBinary = 3, // Embeded binary image data
        GeoRegion   = 4, // For thematic map
        GeoLatitude = 5, // For location map
        GeoLongitude= 6, // For location map
    }

    #region Filter

    public enum FilterType
    {
        Table  = 0,
        Dataset= 1,
        Datasource= 2
    }

    #endregion Filter

    public enum QueryType
    {
        Text  = 0,
        StoredProcedure = 1,
    }

    public enum TableType
    {
        NativeTable = 0,
        UnionTable = 1,
        CustomSqlTable = 2,
    }

    public enum UnionType
    {
        None = 0,
        Union = 1,
        UnionAll = 2,
    }
}
