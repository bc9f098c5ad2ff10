namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// The logical data type of an attribute. The second names are the spellings the designer and
    /// the schema resolvers use for the same types.
    /// </summary>
    public enum AttributeLogicalDataType
    {
        Unknown,
        Text,
        Numeric,
        Date,
        DateTime,
        Boolean,
        Guid,
        Blob,
        TypeNotSupported,
        CommandParameterOrNotSupported,
        Bool,
        Datetimeoffset,
        Uid,
        Binary,

        Unidentified = Unknown,
        Undefined = Unknown,
        String = Text,
        SingleLineText = Text,
        MultipleLinesText = Text,
        Number = Numeric,
        Date_Time = DateTime,
        Yes_No = Boolean,
        Unique_Identifier = Guid,
        BinaryLargeObject = Blob
    }

    /// <summary>
    /// What an attribute's Binding names: a column of the entity (Native, Column, StorageColumn;
    /// Embedded, a column of the entity's cached copy), a member of an embedded data packet
    /// (DataMember), or a SQL expression.
    /// </summary>
    public enum AttributeBindingType
    {
        Native,
        DataMember,
        Expression,

        Column = Native,
        StorageColumn = Native,
        NativeAttribute = Native,
        Database = Native,
        Embedded = Native
    }

    /// <summary>
    /// What an entity's Binding names: a database table (Native, Table), a SQL query, a member of
    /// an embedded data packet (a local, uploaded, table), a calculated table or an incremental one.
    /// </summary>
    public enum EntityBindingType
    {
        Native,
        Query,
        DataMember,
        Calculated,
        Incremental,

        Table = Native,
        DatabaseTable = Native,
        Database = Native,
        Sql = Query,
        Embedded = DataMember,
        LocalCache = DataMember
    }

    /// <summary>
    /// How the rows of the source attributes match the rows of the target attributes, read from
    /// source to target: MultiToOne is a foreign key to a unique key.
    /// </summary>
    public enum RelationType
    {
        OneToOne,
        OneToMulti,
        OptionalToMulti,
        MultiToOne,
        MultiToOptional,
        ManyToMany,
        Internal,

        OneToMany = OneToMulti,
        OnlyOneToMany = OneToMulti,
        OneToOneOrMany = OneToMulti,
        ManyToOne = MultiToOne,
        ZeroOrOneToMany = MultiToOptional
    }

    public enum SecurityFilterOperator
    {
        Equals,
        NotEquals,
        In,
        NotIn,

        Equal = Equals,
        NotEqual = NotEquals
    }

    /// <summary>
    /// Where the value a security filter compares with comes from.
    /// </summary>
    public enum SecurityFilterContextType
    {
        User,
        Organization,

        UserContext = User,
        OrganizationContext = Organization,
        OrgContext = Organization
    }

    /// <summary>
    /// Whether the model queries its database directly or a cache of it.
    /// </summary>
    public enum ModelType
    {
        Live,
        CacheMode,
        Summarized,
        RawTool,
        Universe,
        ModelItem,
        Workbook,

        EmbeddedMode = Live,
        Resident = CacheMode
    }

    /// <summary>
    /// Whether a data source is embedded in the model or refers to a data-source document.
    /// </summary>
    public enum DataSourceType
    {
        Embedded,
        Referenced,

        Reference = Referenced,
        ReferenceDataSource = Referenced,
        DataSourceDocument = Referenced,
        DataEntity = Referenced,
        Shared = Referenced,
        SqlDataSource = Referenced,

        Database = Embedded,
        RealDataSource = Embedded,
        LocalDataBase = Embedded,
        BuiltinDataSource = Embedded
    }

    /// <summary>
    /// A calculated expression is a measure or a calculated column (the same order as the view's
    /// CalculatedExpressionViewType).
    /// </summary>
    public enum CalculatedExpressionType
    {
        Measure,
        CalculatedColumn
    }

    /// <summary>
    /// How a visualisation should present an attribute's values (the same order as the view's
    /// AttributeViewDataVizAIHint).
    /// </summary>
    public enum DataVizAIHint
    {
        None,
        Currency,
        ImageURL,
        ImageBinary,
        GeoRegion,
        GeoLatitude,
        GeoLongitude,
        Location,
        Ratio,
        YearSeries,
        QuarterSeries,
        MonthSeries,
        DaySeries
    }
}
