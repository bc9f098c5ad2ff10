/*
 * Defines the error codes that the data providers, source loaders, network authentication, SQL
 * optimizer, parser, executor and JDBC proxy report. Each member carries an ErrorCodeExt attribute
 * that pairs a GcErrorCategory with a default message. The numbered E_ members come first and take
 * implicit values in declaration order. After them come descriptive names, each set equal to a
 * numbered member so that several names share one integer. A last block continues counting from
 * E_110005 + 1 to give new descriptive codes values of their own.
 */
namespace GrapeCity.Data.DataSource.Common.Abstraction.Exceptions
{
    /// <summary>
    /// Members without an initializer are numbered by position from zero, so the digits in an E_
    /// name are not its integer value. E_60000 is 0, E_60062 is 62, E_60100 is 63, E_50000 is 90,
    /// E_70000 is 95, E_40001 is 104, E_90001 is 109, E_80001 is 124 and E_110005 is 208.
    /// Inserting, removing or reordering a numbered member shifts every later value. Such a shift
    /// changes any integer that was stored or sent elsewhere. A numbered member appended after
    /// E_110005 would take 209 and share that value with AdapterNotSupportDatabase.
    /// </summary>
    public enum GcErrorCode
    {
        /// <summary>
        /// Method is not supported.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Method is not supported.")]
        E_60000,

        /// <summary>
        /// Specified collection name is not supported in GetSchema series methods.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        E_60001,

        /// <summary>
        /// Can not create command on closed connection.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not create command on closed connection.")]
        E_60002,

        /// <summary>
        /// Can not get schema information on closed connection.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get schema information on closed connection.")]
        E_60003,

        /// <summary>
        /// Table(s) specified in restriction values can not be found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Table(s) specified in restriction values can not be found.")]
        E_60004,

        /// <summary>
        /// Invalid sql statement type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid sql statement type.")]
        E_60005,

        /// <summary>
        /// No valid data rows found in the current datasource.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "No valid data rows found in the current datasource.")]
        E_60006,

        /// <summary>
        /// Failed to set SpreadServices license.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to set SpreadServices license.")]
        E_60007,

        /// <summary>
        /// Failed to open Excel file.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to open Excel file.")]
        E_60008,

        /// <summary>
        /// No available sheets found in Excel file.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "No available sheets found in Excel file.")]
        E_60009,

        /// <summary>
        /// CommandText is null or empty.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "CommandText is null or empty.")]
        E_60010,

        /// <summary>
        /// Invalid config value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid config value.")]
        E_60011,

        /// <summary>
        /// Can not get MongoDB table info.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get MongoDB table info.")]
        E_60012,

        /// <summary>
        /// Can not get MongoDB table column info.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get MongoDB table column info.")]
        E_60013,

        /// <summary>
        /// Unsupported aggregation function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported aggregation function.")]
        E_60014,

        /// <summary>
        /// Unsupported function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported function.")]
        E_60015,

        /// <summary>
        /// Unsupported operator.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported operator.")]
        E_60016,

        /// <summary>
        /// Unexcepted keyword.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unexpected keyword.")]
        E_60017,

        /// <summary>
        /// Can not convert string to number.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not convert string to number.")]
        E_60018,

        /// <summary>
        /// Invalid restriction values.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid restriction values.")]
        E_60019,

        /// <summary>
        /// Can not find sub-table.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find sub-table.")]
        E_60020,

        /// <summary>
        /// Unsupported operation type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported operation type.")]
        E_60021,

        /// <summary>
        /// Connection string is required.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Connection string config section is required.")]
        E_60022,

        /// <summary>
        /// Missing parameter(s).
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Missing parameter(s).")]
        E_60023,

        /// <summary>
        /// Network error found when fetching remote data.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Network error found when fetching remote data.")]
        E_60024,

        /// <summary>
        /// Can not load schema from xml string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not load schema from xml string.")]
        E_60025,

        /// <summary>
        /// Unsupported value type of SqlParameter.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported parameter value type.")]
        E_60026,

        /// <summary>
        /// Can not translate sql to Salesforce command.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not translate sql to Salesforce command.")]
        E_60027,

        /// <summary>
        /// An error occurred when executing primitive query.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "An error occured when executing primitive query.")]
        E_60028,

        /// <summary>
        /// In salesforce provider GROUPBY is not supported when there's sub-query.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "In Salesforce provider GROUPBY is not supported when there's sub-query.")]
        E_60029,

        /// <summary>
        /// In salesforce provider only operator '=' is supported in JOIN clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "In salesforce provider only operator '=' is supported in JOIN clause.")]
        E_60030,

        /// <summary>
        /// In salesforce provider an Id column is required on left-side and/or right-side in JOIN constraint.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "In salesforce provider an Id column is required on left-side and/or right-side in JOIN constraint.")]
        E_60031,

        /// <summary>
        /// Unsupported parameter value type in Salesforce provider.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported parameter value type in Salesforce provider.")]
        E_60032,

        /// <summary>
        /// Can not find specified table in Salesforce provider.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find specified table in Salesforce provider.")]
        E_60033,

        /// <summary>
        /// Should not use table schema name in command whose owner connection has config 'TablePrefix' set.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "Should not use table schema name in command whose owner connection has config 'TablePrefix' set.")]
        E_60034,

        /// <summary>
        /// Can not find specified table in adapter connection's schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find specified table in adapter connection's schema.")]
        E_60035,

        /// <summary>
        /// Can not modify connection string when connection is open.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not modify connection string when connection is open.")]
        E_60036,

        /// <summary>
        /// Schema of result data is different from the one GetSchema method provided.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "Schema of query result data is different from the one GetSchema method provided.")]
        E_60037,

        /// <summary>
        /// There is an open data reader already.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "There is an open data reader already.")]
        E_60038,

        /// <summary>
        /// Can not get schema information.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get schema information.")]
        E_60039,

        /// <summary>
        /// Section 'SchemaDefinition' is misssing in connection string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Section 'SchemaDefinition' is missing in connection string.")]
        E_60040,

        /// <summary>
        /// Invalid value of section 'SchemaTree' in connection string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid value of section 'SchemaTree' in connection string.")]
        E_60041,

        /// <summary>
        /// Can not read json from remote stream.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not read JSON from remote stream.")]
        E_60042,

        /// <summary>
        /// Can not parse json from remote stream.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not parse JSON from remote stream.")]
        E_60043,

        /// <summary>
        /// Can not extract json to specific schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not extract JSON to specific schema.")]
        E_60044,

        /// <summary>
        /// Network json provider requires either SCHEMATREE or JSONPATH configured.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Network JSON provider requires either SCHEMATREE or JSONPATH configured.")]
        E_60045,

        /// <summary>
        /// Can not find matched excel sheet specified by defined schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find matched Excel sheet specified by defined schema.")]
        E_60046,

        /// <summary>
        /// Excel sheet columns count does not match the count of columns defined in schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Excel sheet columns count does not match the count of columns defined in schema.")]
        E_60047,

        /// <summary>
        /// Excel sheet columns do not match the ones defined in schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Excel sheet columns do not match the ones defined in schema.")]
        E_60048,

        /// <summary>
        /// Can not read JSON from file stream.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not read JSON from file stream.")]
        E_60049,

        /// <summary>
        /// Current data source config doesnt support input parameter specified.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Undefined data source parameter name.")]
        E_60050,

        /// <summary>
        /// Duplicated parameter names found in data source command text.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Duplicate data source parameter name.")]
        E_60051,

        /// <summary>
        /// Unrecognizable content found in data source command text.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid data source parameter text.")]
        E_60052,

        /// <summary>
        /// PreQuery must use @source.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "PreQuery must be used @source")]
        E_60053,

        /// <summary>
        /// ReaderCachedRows is not supported by the data provider.
        /// The custom provider does not released data according to PageSize.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "ReaderCachedRows configuration section is not supported by the data provider.")]
        E_60054,

        /// <summary>
        /// Driver required by current connection string not found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "JDBC Driver not found.")]
        E_60055,

        /// <summary>
        /// Invalid format found in user-defined connection string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid connection string pattern.")]
        E_60056,

        /// <summary>
        /// SchemaTree config section not allowed in MultiBaseURINetworkJsonConnection internal connection.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "Connection containing SchemaTree configuration is invalid as an internal connection of MultiBaseURINetworkJsonConnection.")]
        E_60057,

        /// <summary>
        /// the schema the user defined is invalid.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "User-defined schema is invalid.")]
        E_60058,

        /// <summary>
        /// the MultiValued paramter cannot be used in URL path but URL query string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "The MultiValued paramter cannot be used in URL path but URL query string.")]
        E_60059,

        /// <summary>
        /// the MultiValued paramter cannot be used in http request headers.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "The MultiValued paramter cannot be used in http request headers.")]
        E_60060,

        /// <summary>
        /// The parameter value does not match the parameter type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "The parameter value does not match the parameter type")]
        E_60061,

        /// <summary>
        /// Failed to replace parameter in url
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "Failed to replace parameter in URL")]
        E_60062,

        /// <summary>
        /// Incorrect Json Path.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Incorrect json path.")]
        E_60100,

        /// <summary>
        /// Exceeded max columns count.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Exceeded max column's count.")]
        E_60101,

        /// <summary>
        /// Invalid json schema-tree specified in connection string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Validation on user-defined json schema-tree failed.")]
        E_60102,

        ///<summary>
        ///Invalid pre-query statement.
        ///</summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid pre-query statement.")]
        E_60103,

        /// <summary>
        /// Collection required by column data type inference is empty.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "A non-empty row collection is required for column data type inference.")]
        E_60200,

        /// <summary>
        /// Sheet has no content.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Excel sheet should not be empty.")]
        E_60201,

        /// <summary>
        /// Can not convert a value to indicated type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to convert a value to specified type.")]
        E_60300,

        /// <summary>
        /// Json path expression can not reference columns.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider,
            "As UnwindJson function parameter, JsonPath expression can not reference table columns.")]
        E_60310,

        /// <summary>
        /// No elements are selected with given json path.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "No elements were selected with given JsonPath.")]
        E_60320,

        /// <summary>
        /// Input string is not a valid json string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid JSON content found.")]
        E_60330,

        /// <summary>
        /// Json path is empty or null.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Json path is empty or null.")]
        E_60331,

        /// <summary>
        /// Query result is not a scalar value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The query result is not a scalar value.")]
        E_60332,

        /// <summary>
        /// Query result is neither an object value nor an array value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The query result is not an object value or array value.")]
        E_60333,

        /// <summary>
        /// Not supported networkservice version.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Only V4 version service is supported for Odata.")]
        E_60334,


        /// <summary>
        /// Can not convert value to string value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not convert {{type}} to string.")]
        E_60335,

        /// <summary>
        /// The format of the JSON connection string is incorrect.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The format of the JSON connection string is incorrect.")]
        E_60336,

        /// <summary>
        /// Array subscript input error.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Array subscript input error.")]
        E_60337,

        /// <summary>
        /// Failed to Open connection.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, " Failed to Open connection.")]
        E_60500,

        /// <summary>
        /// The specified database does not exist, please fill in a new database.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The specified database does not exist, please fill in a new database.")]
        E_60501,

        /// <summary>
        /// The query returns no sources or buckets data.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The query returns no sources or buckets data.")]
        E_60502,

        /// <summary>
        /// The ElasticSearch responsed an error message.
        ///</summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The ElasticSearch responsed an error message.")]
        E_60503,

        /// <summary>
        /// Unrecognizable response from the ElasticSearch service.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unrecognizable response from the ElasticSearch service.")]
        E_60504,

        /// <summary>
        /// Aggregate response resolver not found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Aggregate response resolver not found.")]
        E_60505,

        /// <summary>
        /// Failed to connect to target ElasticSearch service or the service health is incorrect.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to connect to target ElasticSearch service or the service health is incorrect.")]
        E_60601,

        /// <summary>
        /// Failed to parse command text to ElasticSearch query.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to parse command text to ElasticSearch query.")] 
        E_60602,

        /// <summary>
        /// Failed to send request to ElasticSearch service.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to send request to ElasticSearch service.")]
        E_60603,

        /// <summary>
        /// Some fields in includes node don't exist in mapping.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Some fields in includes node don't exsit in mapping.")]
        E_60604,

        /// <summary>
        /// Try to register a null SourceLoader.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Try to register a null SourceLoader.")]
        E_50000,

        /// <summary>
        /// Try to register a duplicated SourceLoader.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Try to register a duplicated SourceLoader.")]
        E_50001,

        /// <summary>
        /// Try to unregister a null SourceLoader.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Try to unregister a null SourceLoader.")]
        E_50002,

        /// <summary>
        /// Try to unregister a inexsitent SourceLoader.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Try to unregister a inexistent SourceLoader.")]
        E_50003,

        /// <summary>
        /// Can't find proper SourceLoader.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Can't find proper SourceLoader.")]
        E_50004,

        /// <summary>
        /// Failed to acquire access token.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "Failed to acquire access token.")]
        E_70000,

        /// <summary>
        /// network error
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "Network error.")]
        E_70001,

        /// <summary>
        /// 401 Unauthorized Error. The request has not been applied because it lacks valid authentication credentials for the target resource
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "401 Unauthorized Error. The request has not been applied because it lacks valid authentication credentials for the target resource.")]
        E_70002,

        /// <summary>
        /// 404 Not Found Error. The server can't find the requested resource.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "404 Not Found Error. The server can't find the requested resource.")]
        E_70003,

        /// <summary>
        /// No data returned from the remote server.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "No data returned from the remote server. Please make sure that the remote server has data returned.")]
        E_70004,

        /// <summary>
        /// 400 Bad Request Error. The server cannot or will not process the request due to something that is perceived to be a client error (e.g., malformed request syntax, invalid request message framing, or deceptive request routing).
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "400 Bad Request Error. The server cannot or will not process the request due to something that is perceived to be a client error (e.g., malformed request syntax, invalid request message framing, or deceptive request routing).")]
        E_70005,

        /// <summary>
        /// 403 Forbidden Error. The server understood the request but refuses to authorize it.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "403 Forbidden Error. The server understood the request but refuses to authorize it.")]
        E_70006,

        /// <summary>
        /// 405 Method Not Allowed. The request method is known by the server but is not supported by the target resource.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "405 Method Not Allowed. The request method is known by the server but is not supported by the target resource.")]
        E_70007,

        /// <summary>
        /// 500 Internal Server Error. The server encountered an unexpected condition that prevented it from fulfilling the request.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "500 Internal Server Error. The server encountered an unexpected condition that prevented it from fulfilling the request.")]
        E_70008,

        /// <summary>
        /// Query plan optimized failed.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "SqlOptimizer failed on executing primitive sql on data source.")]
        E_40001,

        /// <summary>
        /// Can not find specified table in context.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Can not find specified table in context.")]
        E_40002,

        /// <summary>
        /// Can not find specified column in context.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Can not find specified column in context.")]
        E_40003,

        /// <summary>
        /// Found more than on matched columns in context.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Found more than on matched columns in context.")]
        E_40004,

        /// <summary>
        /// Found more than one matched tables in context.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Found more than one matched tables in context.")]
        E_40005,

        /// <summary>
        /// Limit-keyword not supported.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Top keyword not supported.")]
        E_90001,

        /// <summary>
        /// Incorrect syntax found near a token by parser.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Incorrect syntax near token.")]
        E_90002,

        /// <summary>
        /// Incorrect syntax found by rule visitor.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Incorrect syntax in the sql statement.")]
        E_90003,

        /// <summary>
        /// Invalid literal value found in parameterExpression.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Invalid literal value.")]
        E_90004,

        /// <summary>
        /// Expecting literal expression.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Expecting literal expression.")]
        E_90005,

        /// <summary>
        /// Only column expressions are allowed in ORDERBY clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Only column expressions are allowed in ORDERBY clause.")]
        E_90006,

        /// <summary>
        /// Quotation mark required with a keyword-name.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Quotation mark required on object with a keyword-name.")]
        E_90007,

        /// <summary>
        /// Function not supported.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Function not supported.")]
        E_90008,

        /// <summary>
        /// Function parameters definition not matched.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Function parameters definition not matched.")]
        E_90009,

        /// <summary>
        /// Parameter text is not a recognizable enumeration value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Parameter text is not a recognizable enumeration value.")]
        E_90010,

        /// <summary>
        /// Only column expressions are allowd in GROUPBY clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Only column expressions are allowd in GROUPBY clause.")]
        E_90011,

        /// <summary>
        /// Identified an unsupported rule case when visiting parser tree.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "SqlParser visitor error.")]
        E_90012,

        /// <summary>
        /// Only single expression is allowed.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Only single expression is allowed.")]
        E_90013,

        /// <summary>
        /// Each GROUP BY expression needs a column that is not an outer reference.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser,
            "Each GROUP BY expression must contain at least one column that is not an outer reference.")]
        E_90014,

        /// <summary>
        /// Aggregates and subqueries are not allowed in GROUP BY.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser,
            "Cannot use an aggregate or a subquery in an expression used for the group by list of a GROUP BY clause.")]
        E_90015,

        /// <summary>
        /// Can not find specified column in an executor.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        E_80001,

        /// <summary>
        /// Duplicated column names found in data source.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Duplicated column names found.")]
        E_80002,

        /// <summary>
        /// Aggregation functions can not be used in GROUPBY clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be used in GROUPBY clause.")]
        E_80003,

        /// <summary>
        /// Can not used Set-expressions in GROUPBY clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions returning multiple values can not be used as GroupBy keys.")]
        E_80004,

        /// <summary>
        /// Value tuple item index out of range.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Value tuple item index out of range.")]
        E_80005,

        /// <summary>
        /// Exceeded max tuple item count.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Exceeded max tuple item count.")]
        E_80006,

        /// <summary>
        /// JOIN constraint expression must be BinaryOperationExpression and return a boolean value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor,
             "JOIN constraint expression must be a BinaryOperationExpression which returns a boolean value.")]
        E_80007,

        /// <summary>
        /// Specified clause is not supported by current context.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "TableContext can not support clause.")]
        E_80008,

        /// <summary>
        /// Column expression in SELECT clause must return single value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Column expression being selected in SELECT clause must return single value.")]
        E_80009,

        /// <summary>
        /// Aggregation expression and non-aggregation expression can not be used together in SELECT clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not used column-expressions and aggregation-expressions together in SELECT clause.")]
        E_80010,

        /// <summary>
        /// Unexpected CompiledFunc input type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unexpected CompiledFunc input type.")]
        E_80011,

        /// <summary>
        /// Can not used set-expression in HAVING caluse.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions returning multiple values can not be used in HAVING clause.")]
        E_80012,

        /// <summary>
        /// HAVING cluase require a boolean value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions in HAVING clause must return a boolean value.")]
        E_80013,

        /// <summary>
        /// JoinType not supported.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Specified JOIN type not supported.")]
        E_80014,

        /// <summary>
        /// Aggregation functions can not be used as the constraint expression of a JOIN caluse.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be used in constraint of JOIN clause.")]
        E_80015,

        /// <summary>
        /// Value of offset is less than euqlas zero.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Offset can not be leass thant zero in LIMIT clause.")]
        E_80016,

        /// <summary>
        /// Value of limit is less than or equals zero.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Limit can not be leass thant zero in LIMIT clause.")]
        E_80017,

        /// <summary>
        /// Aggregation functions can not be used in oderby clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be used in ORDERBY clause..")]
        E_80018,

        /// <summary>
        /// Sort direction other than 'asc' and 'desc' not supported.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unsupported ORDERBY direction.")]
        E_80019,

        /// <summary>
        /// Unmatched table columns in UNION statement.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor,
            "Tables participating UNION must have same count of each one's column.")]
        E_80020,

        /// <summary>
        /// WHERE clause require a boolean value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions in WHERE clause must return a boolean value.")]
        E_80021,

        /// <summary>
        /// Aggregation functions can not be used in a WHERE clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be used in WHERE cluase.")]
        E_80022,

        /// <summary>
        /// Duplicated parameter names found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Duplicated parameter names found.")]
        E_80023,

        /// <summary>
        /// ParameterExpression definition not found in ParameterContext.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified parameter.")]
        E_80024,

        /// <summary>
        /// Can not find table owning a column definition in a GroupColumnContext target.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Internal executor error. A column-group contains column(s) belonged to another group.")]
        E_80025,

        /// <summary>
        /// Exceeded max allowed functions count.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Exceeded max functions count.")]
        E_80026,

        /// <summary>
        /// Selected columns must be key columns.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Selected column expression is referencing columns which are not the group-by key columns in GROUPBY clause.")]
        E_80027,

        /// <summary>
        /// No table with indicated id exists in context.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified table.")]
        E_80028,

        /// <summary>
        /// Method or code should not be reached.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Internal executor error. Method or code should not be reached.")]
        E_80029,

        /// <summary>
        /// Unable to identify the table in the select list by column name.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not identify owner table of specified column.")]
        E_80030,

        /// <summary>
        /// Expression inside function should return single value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions inside function should return single value.")]
        E_80031,

        /// <summary>
        /// Specified function not supported in MemoryExecutor.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Specified function not supported in MemoryExecutor.")]
        E_80032,

        /// <summary>
        /// Unable to match a FunctionSignatureDef with ParameterTypes.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Failed on matching function signature.")]
        E_80033,

        /// <summary>
        /// Function can not accept array values as parameter.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Function can not accept array values as parameter.")]
        E_80034,

        /// <summary>
        /// Inner aggreagtion functions can not be nested.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be nested.")]
        E_80035,

        /// <summary>
        /// Invalid operand data types in a aggregation function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid operand data types in aggregation function.")]
        E_80036,

        /// <summary>
        /// Keyword not supported in aggregation function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Keyword not supported in aggregation function.")]
        E_80037,

        /// <summary>
        /// Function can not accept inner aggreagtion functions.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Function can not accept inner aggregation functions as parameter.")]
        E_80038,

        /// <summary>
        /// List expression contains invalid content.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "List expression can only take a set of single-value expressions or an array-value expressions as content.")]
        E_80039,

        /// <summary>
        /// Invalid operand data type in an operation expression.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid operand data type in operation expression.")]
        E_80040,

        /// <summary>
        /// Invalid operator in an operation expression.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid operator in operation expresssion.")]
        E_80041,

        /// <summary>
        /// Unsupported operator in an operation expression.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unsupported operator in operation expression.")]
        E_80042,

        /// <summary>
        /// Boolean-value expression required.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Boolean-value expression required.")]
        E_80043,

        /// <summary>
        /// LeftSide expression must return single value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not use a multi-value expression as left-side expression in a BinaryOperation.")]
        E_80044,

        /// <summary>
        /// LeftSide expression must not return a collection of values.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "In IN/NOTIN expression left-side expression must return single value.")]
        E_80045,

        /// <summary>
        /// RightSide of an IN expression must return a collection of values.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "In IN/NOTIN expression right-side expression must return a value collection.")]
        E_80046,

        /// <summary>
        /// Invalid expression input types in BinaryOperation expression.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Incompatible expression input types found in BinaryOperation.")]
        E_80047,

        /// <summary>
        /// Current sql calculation context has no ParameterContext registered.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "ParameterContext not registered.")]
        E_80048,

        /// <summary>
        /// Parameter name is null or empty.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Parameter name is null or empty.")]
        E_80049,

        /// <summary>
        /// Name of a input parameter must start with '@' sign in space sql.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Wrong parameter name prefix or bad format.")]
        E_80050,

        /// <summary>
        /// Function parameters count incorrect.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Function parameters count incorrect.")]
        E_80051,

        /// <summary>
        /// Memory sql executor only supports select statement.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Memory sql executor accepts only SELECT statement.")]
        E_80052,

        /// <summary>
        /// Sub-query expression must have unique aliase.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Sub-query expression requires an Alias.")]
        E_80053,

        /// <summary>
        /// Specified table context does not support table renaming operation.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Renaming is not supported on specified table context.")]
        E_80054,
        /// <summary>
        /// No inputTable definition found in MemoryExecutor's input table list.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified table in MemoryExecutor input tables.")]
        E_80055,

        /// <summary>
        /// Value of this type is not supported in aggregation
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Type of value is not supported in aggregation.")]
        E_80056,

        /// <summary>
        /// Target and source value type not matched.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid value type conversion.")]
        E_80057,

        /// <summary>
        /// Inline If Then Else expressions require true-part and false-part have similar data types.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "In IIF function the True part expression and the False part expression must return values of same or similar types.")]
        E_80058,

        /// <summary>
        /// No data type convert found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, 
            "No proper data type converters found between types.")]
        E_80059,

        /// <summary>
        /// Stop doing the addition (etc...)
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not apply math operation between values of specified types.")]
        E_80060,

        /// <summary>
        /// Stop the conversion from other types to enumerations
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not convert value to specified enumeration type.")]
        E_80061,

        /// <summary>
        /// Stop doing the conversion.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not convert null value to a value type.")]
        E_80062,

        /// <summary>
        /// Stop doing Sql statistical function operations on non-array type columns
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Function requires an Array parameter.")]
        E_80063,

        /// <summary>
        /// Unsupported value in a LIKE or NOT LIKE operation.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unsupported LIKE/NOTLIKE value.")]
        E_80064,

        /// <summary>
        /// Failed to dispose the inner resources of a source table.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Failed to dispose SourceTable's inner resources.")]
        E_80065,

        /// <summary>
        /// Table valued function must have a alias.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Table-valued function requires an alias table name.")]
        E_80066,

        /// <summary>
        /// Only columns with STRING|TEXT|VARCHAR data types which can be deserialized into JSON can be defined as virtual JSON column.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Column definition with 'AS JSON' option must have STRING|TEXT|VARCHAR data type.")]
        E_80067,

        /// <summary>
        /// WithClause is not supported by table-valued function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "With-clause not supported by table-valued function.")]
        E_80068,

        /// <summary>
        /// WithClause is required by table-valued function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "With-clause is required by table-valued function.")]
        E_80069,

        /// <summary>
        /// CROSS APPLY or OUTER APPLY required by table-valued function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "CROSS APPLY or OUTER APPLY required by table-valued function.")]
        E_80070,

        /// <summary>
        /// CROSS APPLY and OUTER APPLY require no constraints.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "CROSS APPLY and OUTER APPLY require no constraints.")]
        E_80071,

        /// <summary>
        /// Unsupported data type of column in with-clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unsupported data type of column in with-clause.")]
        E_80072,

        /// <summary>
        /// table-valued function parameters invalid.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid table-valued function parameters.")]
        E_80073,

        /// <summary>
        /// As the first table in the select list, table-valued function cannot accept the column as a parameter.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "As the first table being selected a table-valued function can not accept column references as parameters.")]
        E_80074,

        /// <summary>
        /// The table-valued function has multiple signatures
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "A table-valued function can have only one signature.")]
        E_80075,

        /// <summary>
        /// BusinessTableSource'sAlias is null or empty
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aliases of tables vialated.")]
        E_80076,

        /// <summary>
        /// required withclause for table-valued function
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Explicit WITH schema required by table-valued function.")]
        E_80077,

        /// <summary>
        /// table-valued function cannot have withclause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Explicit WITH schema can not be used together with table-valued function.")]
        E_80078,

        /// <summary>
        /// the table-valued funciton is not supported.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Table-valued function is undefined.")]
        E_80079,

        /// <summary>
        /// Fiscal year MonthBegin error reported
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Start month of fiscal year is invalid.")]
        E_80080,

        /// <summary>
        /// JDBC proxy is not alive.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.Proxy, "JDBC proxy is not alive.")]
        E_110001,

        /// <summary>
        /// Getting schema from the JDBC proxy failed.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.Proxy, "Get schema from JDBC proxy error.")]
        E_110002,

        /// <summary>
        /// Executing a primitive query in the JDBC proxy failed.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.Proxy, "An error occurred when executing primitive query in JDBC proxy.")]
        E_110003,

        /// <summary>
        /// Proxy connection timed out.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.Proxy, "Connection time out.")]
        E_110004,

        /// <summary>
        /// Getting databases from the JDBC proxy failed.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.Proxy, "Get databases from JDBC proxy error.")]
        E_110005,

        // Descriptive names used by the providers and the SQL engine; each stands for the numbered code it equals.
        [ErrorCodeExt(GcErrorCategory.DataProvider, "An error occured when executing primitive query.")]
        AdoProviderError = E_60028,
        /// <summary>
        /// AggCountError is 159, the value of E_80036. Since it shares that integer, ToString or
        /// Enum.GetName on 159 may return any of the names that hold it.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid operand data types in aggregation function.")]
        AggCountError = E_80036,
        /// <summary>
        /// AggNumericOperationOperandTypeNotSupport is also 159, the second name here for E_80036.
        /// An == comparison against AggCountError is therefore true.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid operand data types in aggregation function.")]
        AggNumericOperationOperandTypeNotSupport = E_80036,
        /// <summary>
        /// AggregationFunction_InnerFunctionResultInvalid is 161, equal to E_80038, and it repeats
        /// that member's SqlExecutor category and message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Function can not accept inner aggregation functions as parameter.")]
        AggregationFunction_InnerFunctionResultInvalid = E_80038,
        /// <summary>
        /// AggregationFunction_InvalidOperandDataType is the third name for 159. A switch cannot
        /// hold case labels for both it and E_80036, because C# rejects duplicate constant case
        /// labels.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid operand data types in aggregation function.")]
        AggregationFunction_InvalidOperandDataType = E_80036,
        /// <summary>
        /// AggregationFunction_OutterFunctionResultInvalid is 158, E_80035, which reports that
        /// aggregation functions can not be nested.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be nested.")]
        AggregationFunction_OutterFunctionResultInvalid = E_80035,
        /// <summary>
        /// ArgOutOfRange is 128, the value of E_80005. It carries the SqlExecutor message about a
        /// tuple item index out of range, not a general argument message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Value tuple item index out of range.")]
        ArgOutOfRange = E_80005,
        /// <summary>
        /// ASSERT is 1, the value of E_60001, so it shows the GetSchema collection-name message
        /// under the DataProvider category.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        ASSERT = E_60001,
        /// <summary>
        /// AuthenticationFailed is 97, equal to E_70002, and it carries the 401 Unauthorized
        /// message in the NetAuthentication category.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "401 Unauthorized Error. The request has not been applied because it lacks valid authentication credentials for the target resource.")]
        AuthenticationFailed = E_70002,
        /// <summary>
        /// BadJsonWithDataSourceParameter is 52, equal to E_60052, whose message reports invalid
        /// data source parameter text.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid data source parameter text.")]
        BadJsonWithDataSourceParameter = E_60052,
        /// <summary>
        /// BadQueryResult is 74, equal to E_60332, so it reports that the query result is not a
        /// scalar value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The query result is not a scalar value.")]
        BadQueryResult = E_60332,
        /// <summary>
        /// BadRequest is 100, equal to E_70005, and it carries the full 400 Bad Request message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "400 Bad Request Error. The server cannot or will not process the request due to something that is perceived to be a client error (e.g., malformed request syntax, invalid request message framing, or deceptive request routing).")]
        BadRequest = E_70005,
        /// <summary>
        /// BaseURINotFound is 98, E_70003, the 404 Not Found code. Two more names below share that
        /// value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "404 Not Found Error. The server can't find the requested resource.")]
        BaseURINotFound = E_70003,
        /// <summary>
        /// BasicAuthRequestFailed is 96, E_70001. Its message is the bare "Network error." text in
        /// the NetAuthentication category.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "Network error.")]
        BasicAuthRequestFailed = E_70001,
        /// <summary>
        /// BasicAuthRequestNotFound is 98 as well, so it compares equal to BaseURINotFound and
        /// URLNotFound.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "404 Not Found Error. The server can't find the requested resource.")]
        BasicAuthRequestNotFound = E_70003,
        /// <summary>
        /// BasicAuthRequestUnauthorized is 97, the same integer as AuthenticationFailed and
        /// E_70002.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "401 Unauthorized Error. The request has not been applied because it lacks valid authentication credentials for the target resource.")]
        BasicAuthRequestUnauthorized = E_70002,
        /// <summary>
        /// CannotAccessOAuthToken is 95, E_70000, the first NetAuthentication code, which reports a
        /// failure to acquire an access token.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "Failed to acquire access token.")]
        CannotAccessOAuthToken = E_70000,
        /// <summary>
        /// CanotProcessEmptyData is 99, equal to E_70004. Its message asks that the remote server
        /// return data.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "No data returned from the remote server. Please make sure that the remote server has data returned.")]
        CanotProcessEmptyData = E_70004,
        /// <summary>
        /// ClientConnectionError is 80, equal to E_60500. It repeats that message exactly,
        /// including its leading space.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, " Failed to Open connection.")]
        ClientConnectionError = E_60500,
        /// <summary>
        /// ClientConnectionStringNotSet is 22, E_60022, whose message states that the connection
        /// string config section is required.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Connection string config section is required.")]
        ClientConnectionStringNotSet = E_60022,
        /// <summary>
        /// CollectionNameError is 1, one of ten descriptive names below that all equal E_60001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        CollectionNameError = E_60001,
        /// <summary>
        /// CollectionNotFound is also 1, so a dictionary keyed by GcErrorCode sees it and
        /// CollectionNameError as the same key.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        CollectionNotFound = E_60001,
        /// <summary>
        /// CollectionNotSupported is 1 as well, and it carries the same GetSchema collection-name
        /// message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        CollectionNotSupported = E_60001,
        /// <summary>
        /// ColumnNameNotFoundInSchema is 106, E_40003. It takes the SqlOptimizer category, not the
        /// SqlExecutor column-not-found code E_80001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Can not find specified column in context.")]
        ColumnNameNotFoundInSchema = E_40003,
        /// <summary>
        /// CommandExecuteNonQueryNotSupported is 0, equal to E_60000. Because 0 is also
        /// default(GcErrorCode), an unassigned field of this type compares equal to it and to every
        /// other name for 0.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Method is not supported.")]
        CommandExecuteNonQueryNotSupported = E_60000,
        /// <summary>
        /// CommandRequireOpenConnection is 2, the first of five names below that equal E_60002 and
        /// its closed-connection message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not create command on closed connection.")]
        CommandRequireOpenConnection = E_60002,
        /// <summary>
        /// CommandWithClosedConnection is 2, indistinguishable at run time from
        /// CommandRequireOpenConnection.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not create command on closed connection.")]
        CommandWithClosedConnection = E_60002,
        /// <summary>
        /// CompilerException_ColumnNotFound is 124, E_80001, the first SqlExecutor code. Eight
        /// descriptive names share that value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        CompilerException_ColumnNotFound = E_80001,
        /// <summary>
        /// CompilerException_GroupbyWithAggregateingFunction is 126, equal to E_80003, which
        /// rejects aggregation functions in GROUPBY.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be used in GROUPBY clause.")]
        CompilerException_GroupbyWithAggregateingFunction = E_80003,
        /// <summary>
        /// CompilerException_GroupbyWithMultipleReturningFunction is 127, equal to E_80004, which
        /// rejects multi-value expressions as GroupBy keys.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions returning multiple values can not be used as GroupBy keys.")]
        CompilerException_GroupbyWithMultipleReturningFunction = E_80004,
        /// <summary>
        /// CompilerException_HavingWithInvalidExpression is 136, E_80013, whose message requires
        /// HAVING expressions to return a boolean value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions in HAVING clause must return a boolean value.")]
        CompilerException_HavingWithInvalidExpression = E_80013,
        /// <summary>
        /// CompilerException_HavingWithMultipleReturningFunction is 135, E_80012, whose message
        /// rejects multi-value expressions in HAVING.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions returning multiple values can not be used in HAVING clause.")]
        CompilerException_HavingWithMultipleReturningFunction = E_80012,
        /// <summary>
        /// CompilerException_InvalidOrderByDirection is 142, equal to E_80019, which reports an
        /// unsupported ORDERBY direction.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unsupported ORDERBY direction.")]
        CompilerException_InvalidOrderByDirection = E_80019,
        /// <summary>
        /// CompilerException_InvalidOrderbyFunctionInputType is 134, E_80011. Its message names the
        /// CompiledFunc input type and does not mention ORDERBY.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unexpected CompiledFunc input type.")]
        CompilerException_InvalidOrderbyFunctionInputType = E_80011,
        /// <summary>
        /// CompilerException_JoinWithAggregatingCondition is 138, E_80015, which reports an
        /// aggregation function in a JOIN constraint.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be used in constraint of JOIN clause.")]
        CompilerException_JoinWithAggregatingCondition = E_80015,
        /// <summary>
        /// CompilerException_JoinWithNonBooleanCondition is 166, E_80043, the general
        /// boolean-required code. It is not E_80007, so it shows E_80043's shorter message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Boolean-value expression required.")]
        CompilerException_JoinWithNonBooleanCondition = E_80043,
        /// <summary>
        /// CompilerException_LimitOffsetCannotBeNegtive is 139, equal to E_80016, the LIMIT offset
        /// code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Offset can not be leass thant zero in LIMIT clause.")]
        CompilerException_LimitOffsetCannotBeNegtive = E_80016,
        /// <summary>
        /// CompilerException_LimitValueCannotBeNegtive is 140, equal to E_80017, the LIMIT count
        /// code, one above the offset code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Limit can not be leass thant zero in LIMIT clause.")]
        CompilerException_LimitValueCannotBeNegtive = E_80017,
        /// <summary>
        /// CompilerException_OrderbyWithAggregateFunction is 141, E_80018, whose message rejects
        /// aggregation functions in ORDERBY.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be used in ORDERBY clause..")]
        CompilerException_OrderbyWithAggregateFunction = E_80018,
        /// <summary>
        /// CompilerException_UnknownJoinType is 137, E_80014. Two more names below also carry the
        /// JOIN type not supported message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Specified JOIN type not supported.")]
        CompilerException_UnknownJoinType = E_80014,
        /// <summary>
        /// CompilerException_WhereWithAggregatingCondition is 145, E_80022, which rejects
        /// aggregation functions in a WHERE clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aggregation functions can not be used in WHERE cluase.")]
        CompilerException_WhereWithAggregatingCondition = E_80022,
        /// <summary>
        /// CompilerException_WhereWithInvalidExpression is 144, E_80021, whose message requires
        /// WHERE expressions to return a boolean value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions in WHERE clause must return a boolean value.")]
        CompilerException_WhereWithInvalidExpression = E_80021,
        /// <summary>
        /// ConfigWithBaseURIDeserializeError is 78, equal to E_60336, which reports an incorrect
        /// JSON connection string format.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The format of the JSON connection string is incorrect.")]
        ConfigWithBaseURIDeserializeError = E_60336,
        /// <summary>
        /// ConnectionClosed is 2, the third name for E_60002.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not create command on closed connection.")]
        ConnectionClosed = E_60002,
        /// <summary>
        /// ConnectionIsClosed is 2 too. Enum.Parse of either spelling yields the same value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not create command on closed connection.")]
        ConnectionIsClosed = E_60002,
        /// <summary>
        /// ConnectionIsExecuting is 38, equal to E_60038, which reports that a data reader is
        /// already open.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "There is an open data reader already.")]
        ConnectionIsExecuting = E_60038,
        /// <summary>
        /// ConnectionIsNotOpen is the fifth name for 2. Its message speaks of creating a command,
        /// because it shares E_60002's attribute text.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not create command on closed connection.")]
        ConnectionIsNotOpen = E_60002,
        /// <summary>
        /// ConnectionStringInvalid is 56, E_60056, the first of four names for the invalid
        /// connection string pattern code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid connection string pattern.")]
        ConnectionStringInvalid = E_60056,
        /// <summary>
        /// ConversionOptionInValueError is 11, E_60011, whose message reports an invalid config
        /// value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid config value.")]
        ConversionOptionInValueError = E_60011,
        /// <summary>
        /// DATA_SOURCE_DUPLICATE_TABLE_IDENTIFIER is 199, equal to E_80076, the table alias code in
        /// the SqlExecutor category.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aliases of tables vialated.")]
        DATA_SOURCE_DUPLICATE_TABLE_IDENTIFIER = E_80076,
        /// <summary>
        /// DATA_SOURCE_SQLSERVER_COLUMNNAME_NOTFOUND is 124, the same as
        /// CompilerException_ColumnNotFound and E_80001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        DATA_SOURCE_SQLSERVER_COLUMNNAME_NOTFOUND = E_80001,
        /// <summary>
        /// DATA_SOURCE_SQLSERVER_SYNTAX_ERROR is 111, E_90003, the SqlParser syntax code. Four more
        /// names below share 111.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Incorrect syntax in the sql statement.")]
        DATA_SOURCE_SQLSERVER_SYNTAX_ERROR = E_90003,
        /// <summary>
        /// DATA_SOURCE_SQLSERVER_TVF_EXPLICI_TSCHEMA_REQUIRED is 200, equal to E_80077, which
        /// requires an explicit WITH schema for a table-valued function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Explicit WITH schema required by table-valued function.")]
        DATA_SOURCE_SQLSERVER_TVF_EXPLICI_TSCHEMA_REQUIRED = E_80077,
        /// <summary>
        /// DATA_SOURCE_SQLSERVER_TVF_NOT_SCHEMABOUND is 201, equal to E_80078, which forbids an
        /// explicit WITH schema with a table-valued function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Explicit WITH schema can not be used together with table-valued function.")]
        DATA_SOURCE_SQLSERVER_TVF_NOT_SCHEMABOUND = E_80078,
        /// <summary>
        /// DATA_SOURCE_SQLSERVER_UNEXPECTED_INPUT_TYPE is 134, the second name for E_80011.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unexpected CompiledFunc input type.")]
        DATA_SOURCE_SQLSERVER_UNEXPECTED_INPUT_TYPE = E_80011,
        /// <summary>
        /// DATA_SOURCE_SQLSERVER_UNSUPPORTED_JOIN_CONSTRAINT is 194, E_80071, whose message states
        /// that CROSS APPLY and OUTER APPLY take no constraints.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "CROSS APPLY and OUTER APPLY require no constraints.")]
        DATA_SOURCE_SQLSERVER_UNSUPPORTED_JOIN_CONSTRAINT = E_80071,
        /// <summary>
        /// DATA_SOURCE_SQLSERVER_UNSUPPORTED_JOIN_TYPE is 137, the same integer as
        /// CompilerException_UnknownJoinType.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Specified JOIN type not supported.")]
        DATA_SOURCE_SQLSERVER_UNSUPPORTED_JOIN_TYPE = E_80014,
        /// <summary>
        /// DATA_SOURCE_UNKNOWN_ERROR is 152, E_80029, whose message reports code that should not be
        /// reached. Four names share this value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Internal executor error. Method or code should not be reached.")]
        DATA_SOURCE_UNKNOWN_ERROR = E_80029,
        /// <summary>
        /// DATA_SOURCE_UNSUPPORTED_USAGE is 0, the same as E_60000 and default(GcErrorCode).
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Method is not supported.")]
        DATA_SOURCE_UNSUPPORTED_USAGE = E_60000,
        /// <summary>
        /// DataSourceInternalServerError is 103, E_70008, the last NetAuthentication code, which
        /// carries the 500 message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "500 Internal Server Error. The server encountered an unexpected condition that prevented it from fulfilling the request.")]
        DataSourceInternalServerError = E_70008,
        /// <summary>
        /// DataSourceMalformedServerResponse is 84, equal to E_60504. Its message names the
        /// ElasticSearch service specifically.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unrecognizable response from the ElasticSearch service.")]
        DataSourceMalformedServerResponse = E_60504,
        /// <summary>
        /// DataSourceParameterNameDuplicated is 51, E_60051, the first of four names for the
        /// duplicate data source parameter code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Duplicate data source parameter name.")]
        DataSourceParameterNameDuplicated = E_60051,
        /// <summary>
        /// DataSourceUnsupportedFeatureOrSyntax is 0, another name for E_60000 and its "Method is
        /// not supported." message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Method is not supported.")]
        DataSourceUnsupportedFeatureOrSyntax = E_60000,
        /// <summary>
        /// DataSourceURLParsingFailed is 56, so it equals ConnectionStringInvalid and reports an
        /// invalid connection string pattern.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid connection string pattern.")]
        DataSourceURLParsingFailed = E_60056,
        /// <summary>
        /// DbCommandTextIsEmpty is 10, equal to E_60010, which reports null or empty CommandText.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "CommandText is null or empty.")]
        DbCommandTextIsEmpty = E_60010,
        /// <summary>
        /// DeregisterEmptySourceLoader is 92, E_50002, the SourceLoader code for unregistering a
        /// null loader.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Try to unregister a null SourceLoader.")]
        DeregisterEmptySourceLoader = E_50002,
        /// <summary>
        /// DSL_XX_00044 holds 87, the value of E_60602. The digits in its name play no part in that
        /// value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to parse command text to ElasticSearch query.")]
        DSL_XX_00044 = E_60602,
        /// <summary>
        /// DSLException is 87 too, so it prints the same ElasticSearch command-parsing message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to parse command text to ElasticSearch query.")]
        DSLException = E_60602,
        /// <summary>
        /// DuplicateDataSourceParameter is 51, the second name for E_60051.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Duplicate data source parameter name.")]
        DuplicateDataSourceParameter = E_60051,
        /// <summary>
        /// DuplicateDataSourceParameterName is 51, the third name, and it carries the same
        /// DataProvider message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Duplicate data source parameter name.")]
        DuplicateDataSourceParameterName = E_60051,
        /// <summary>
        /// DuplicateDataSourceParameterNamesAreAllowed is 51 as well, so it reports a duplicate
        /// data source parameter name like the others.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Duplicate data source parameter name.")]
        DuplicateDataSourceParameterNamesAreAllowed = E_60051,
        /// <summary>
        /// EmptyConnectionString is 22, the second name for E_60022.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Connection string config section is required.")]
        EmptyConnectionString = E_60022,
        /// <summary>
        /// EmptyCsvFileLoaded is 6, E_60006, which reports that no valid data rows were found in
        /// the datasource.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "No valid data rows found in the current datasource.")]
        EmptyCsvFileLoaded = E_60006,
        /// <summary>
        /// EmptySourceLoader is 90, E_50000, the first SourceLoader code, which reports an attempt
        /// to register a null loader.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Try to register a null SourceLoader.")]
        EmptySourceLoader = E_50000,
        /// <summary>
        /// Error_NoAvailableValueConverter is 69, E_60300, in the DataProvider category. It is
        /// distinct from E_80059, the SqlExecutor converter code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to convert a value to specified type.")]
        Error_NoAvailableValueConverter = E_60300,
        /// <summary>
        /// ES_EsServerErrorMessage is 83, equal to E_60503, which reports an error message returned
        /// by ElasticSearch.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The ElasticSearch responsed an error message.")]
        ES_EsServerErrorMessage = E_60503,
        /// <summary>
        /// ES_ParseQueryError is 87, the third name sharing E_60602's parse message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to parse command text to ElasticSearch query.")]
        ES_ParseQueryError = E_60602,
        /// <summary>
        /// ES_SendRequestError is 88, equal to E_60603, which reports a failure to send a request
        /// to ElasticSearch.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to send request to ElasticSearch service.")]
        ES_SendRequestError = E_60603,
        /// <summary>
        /// EsGetMappingError is 86, E_60601. Its message covers both a failed connection and
        /// incorrect service health.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to connect to target ElasticSearch service or the service health is incorrect.")]
        EsGetMappingError = E_60601,
        /// <summary>
        /// EsQueryResponseError is 83, so it compares equal to ES_EsServerErrorMessage.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The ElasticSearch responsed an error message.")]
        EsQueryResponseError = E_60503,
        /// <summary>
        /// EsUndefinedIncludeFields is 89, E_60604, the last DataProvider code before the
        /// SourceLoader block.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Some fields in includes node don't exsit in mapping.")]
        EsUndefinedIncludeFields = E_60604,
        /// <summary>
        /// ExcelColumnCastInvalid is 69, the same integer as Error_NoAvailableValueConverter and
        /// E_60300.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to convert a value to specified type.")]
        ExcelColumnCastInvalid = E_60300,
        /// <summary>
        /// ExcelColumnNameInvalid is 48, E_60048, which reports sheet columns that differ from the
        /// schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Excel sheet columns do not match the ones defined in schema.")]
        ExcelColumnNameInvalid = E_60048,
        /// <summary>
        /// ExcelColumnNumberInvalid is 47, E_60047, which reports a column count mismatch with the
        /// schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Excel sheet columns count does not match the count of columns defined in schema.")]
        ExcelColumnNumberInvalid = E_60047,
        /// <summary>
        /// ExcelUsedRangeNotFound is 68, equal to E_60201, which reports an empty Excel sheet.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Excel sheet should not be empty.")]
        ExcelUsedRangeNotFound = E_60201,
        /// <summary>
        /// ExcelValidSheetNotFound is 9, E_60009, which reports no available sheets in the Excel
        /// file.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "No available sheets found in Excel file.")]
        ExcelValidSheetNotFound = E_60009,
        /// <summary>
        /// ExecuteError_ColumnIdentityAmbiguity is 107, E_40004. Despite its prefix it carries the
        /// SqlOptimizer category.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Found more than on matched columns in context.")]
        ExecuteError_ColumnIdentityAmbiguity = E_40004,
        /// <summary>
        /// ExecuteError_ColumnNotExists is 124, one of the eight names equal to E_80001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        ExecuteError_ColumnNotExists = E_80001,
        /// <summary>
        /// ExecuteError_TableNotExists is 151, E_80028, the SqlExecutor table code, not the
        /// SqlOptimizer table code E_40002, which is 105.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified table.")]
        ExecuteError_TableNotExists = E_80028,
        /// <summary>
        /// ExecutionQueryNotSupported is 5, E_60005, which reports an invalid sql statement type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid sql statement type.")]
        ExecutionQueryNotSupported = E_60005,
        /// <summary>
        /// ExecutorColumnInfoNotFoundbtTableName is 153, E_80030, whose message states that the
        /// owner table of a column can not be identified.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not identify owner table of specified column.")]
        ExecutorColumnInfoNotFoundbtTableName = E_80030,
        /// <summary>
        /// ExecutorNumberStringNotValid is 18, E_60018. The category is DataProvider even though
        /// the name starts with Executor.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not convert string to number.")]
        ExecutorNumberStringNotValid = E_60018,
        /// <summary>
        /// ExecutorUnKnownAggregationFunctionName is 14, E_60014, the DataProvider message for an
        /// unsupported aggregation function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported aggregation function.")]
        ExecutorUnKnownAggregationFunctionName = E_60014,
        /// <summary>
        /// ExecutorUnKnownFunctionName is 15, E_60015, which is separate from the parser code
        /// E_90008 and the executor code E_80032.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported function.")]
        ExecutorUnKnownFunctionName = E_60015,
        /// <summary>
        /// ExecutorUnKnownOperator is 16, equal to E_60016, which reports an unsupported operator.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported operator.")]
        ExecutorUnKnownOperator = E_60016,
        /// <summary>
        /// ExecutorUnKnownStatementType is 5, so it equals ExecutionQueryNotSupported.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid sql statement type.")]
        ExecutorUnKnownStatementType = E_60005,
        /// <summary>
        /// ExecutorUnSupportKeyword is 17, E_60017, whose message reports an unexpected keyword.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unexpected keyword.")]
        ExecutorUnSupportKeyword = E_60017,
        /// <summary>
        /// ExpCantConvertToType is 180, E_80057, the first of four names for the invalid value type
        /// conversion code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid value type conversion.")]
        ExpCantConvertToType = E_80057,
        /// <summary>
        /// ExpCantGetMultipleValue is 154, E_80031, which requires expressions inside a function to
        /// return a single value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expressions inside function should return single value.")]
        ExpCantGetMultipleValue = E_80031,
        /// <summary>
        /// ExpressionIsInvalidReason_ColumnInCompiled is 150, E_80027, which reports selected
        /// columns outside the group-by keys.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Selected column expression is referencing columns which are not the group-by key columns in GROUPBY clause.")]
        ExpressionIsInvalidReason_ColumnInCompiled = E_80027,
        /// <summary>
        /// ExpressionIsInvalidReason_ColumnListInCompiled is 133, E_80010, the first of four names
        /// for mixing column and aggregation expressions.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not used column-expressions and aggregation-expressions together in SELECT clause.")]
        ExpressionIsInvalidReason_ColumnListInCompiled = E_80010,
        /// <summary>
        /// ExpressionIsInvalidReason_MultipleItemForOperation is 167, E_80044, which forbids a
        /// multi-value left side in a BinaryOperation.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not use a multi-value expression as left-side expression in a BinaryOperation.")]
        ExpressionIsInvalidReason_MultipleItemForOperation = E_80044,
        /// <summary>
        /// ExpressionIsInvalidReason_MultipleItemForRightOperand is 169, E_80046. Its message
        /// concerns the right side of IN and NOTIN.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "In IN/NOTIN expression right-side expression must return a value collection.")]
        ExpressionIsInvalidReason_MultipleItemForRightOperand = E_80046,
        /// <summary>
        /// ExpressionResultValueTypeMustBeBoolean is 166, the same integer as
        /// CompilerException_JoinWithNonBooleanCondition.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Boolean-value expression required.")]
        ExpressionResultValueTypeMustBeBoolean = E_80043,
        /// <summary>
        /// FetchSchemaError is 39, E_60039, the first of four names for the general schema
        /// information failure.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get schema information.")]
        FetchSchemaError = E_60039,
        /// <summary>
        /// FiscalMonth_StartMonthOfFiscalYearGreaterThan12 is 203, E_80080, the last numbered
        /// SqlExecutor code. Its message reports an invalid fiscal-year start month.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Start month of fiscal year is invalid.")]
        FiscalMonth_StartMonthOfFiscalYearGreaterThan12 = E_80080,
        /// <summary>
        /// Forbidden is 101, equal to E_70006, the 403 code in the NetAuthentication category.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "403 Forbidden Error. The server understood the request but refuses to authorize it.")]
        Forbidden = E_70006,
        /// <summary>
        /// FormatException is 69, the third name for E_60300. Outside the enum it is always written
        /// GcErrorCode.FormatException, so the name does not collide with System.FormatException.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to convert a value to specified type.")]
        FormatException = E_60300,
        /// <summary>
        /// FunctionNameDoesNotExist is 155, E_80032, which reports a function not supported in
        /// MemoryExecutor.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Specified function not supported in MemoryExecutor.")]
        FunctionNameDoesNotExist = E_80032,
        /// <summary>
        /// FunctionParametersNotSupportDataScope is 157, E_80034, which reports array values passed
        /// as a function parameter.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Function can not accept array values as parameter.")]
        FunctionParametersNotSupportDataScope = E_80034,
        /// <summary>
        /// FunctionParameterTypeNotMatch is 156, E_80033, the first of four names for a function
        /// signature mismatch.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Failed on matching function signature.")]
        FunctionParameterTypeNotMatch = E_80033,
        /// <summary>
        /// FunctionUnrecognized is 116, E_90008, in the SqlParser category, and it is distinct in
        /// value from the executor code 155.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Function not supported.")]
        FunctionUnrecognized = E_90008,
        /// <summary>
        /// GcEngine_CombinedSql_Error_ColumnAmbiguous is 107, so it equals
        /// ExecuteError_ColumnIdentityAmbiguity.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Found more than on matched columns in context.")]
        GcEngine_CombinedSql_Error_ColumnAmbiguous = E_40004,
        /// <summary>
        /// GcEngine_CombinedSql_Error_ColumnNotExistInTable is 106, the second name for E_40003.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Can not find specified column in context.")]
        GcEngine_CombinedSql_Error_ColumnNotExistInTable = E_40003,
        /// <summary>
        /// GcEngine_CombinedSql_Error_TableNotExist is 105, E_40002, the SqlOptimizer
        /// table-not-found code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Can not find specified table in context.")]
        GcEngine_CombinedSql_Error_TableNotExist = E_40002,
        /// <summary>
        /// GcEngine_CombinedSql_NotSupport_Join is 137, E_80014. Unlike its GcEngine neighbours it
        /// carries the SqlExecutor category.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Specified JOIN type not supported.")]
        GcEngine_CombinedSql_NotSupport_Join = E_80014,
        /// <summary>
        /// GcODataDatasourceOnlyVersion4Supported is 76, E_60334, whose message limits OData
        /// support to V4 services.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Only V4 version service is supported for Odata.")]
        GcODataDatasourceOnlyVersion4Supported = E_60334,
        /// <summary>
        /// GENERAL_ERROR_DB_READER_DISPOSE_FAILED is 188, E_80065, which reports a failure to
        /// dispose a SourceTable's inner resources.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Failed to dispose SourceTable's inner resources.")]
        GENERAL_ERROR_DB_READER_DISPOSE_FAILED = E_80065,
        /// <summary>
        /// GetItem_IndexOutOfRange is 128, the same integer as ArgOutOfRange.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Value tuple item index out of range.")]
        GetItem_IndexOutOfRange = E_80005,
        /// <summary>
        /// GetJsonDataSourceSchemaError is 39, the second name for E_60039.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get schema information.")]
        GetJsonDataSourceSchemaError = E_60039,
        /// <summary>
        /// GetSchemaFailed is 39, the third name, so it is equal under == to FetchSchemaError.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get schema information.")]
        GetSchemaFailed = E_60039,
        /// <summary>
        /// GetSchemaWithClosedConnection is 3, E_60003, which differs from the
        /// command-on-closed-connection code 2.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get schema information on closed connection.")]
        GetSchemaWithClosedConnection = E_60003,
        /// <summary>
        /// GetUnifiedSchemaNeedConnectionString is 22, the third name for E_60022.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Connection string config section is required.")]
        GetUnifiedSchemaNeedConnectionString = E_60022,
        /// <summary>
        /// IllegalArgument is 19, E_60019. Its message speaks of invalid restriction values, not of
        /// arguments in general.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid restriction values.")]
        IllegalArgument = E_60019,
        /// <summary>
        /// IncompatibleFunction is 156, the second name for E_80033.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Failed on matching function signature.")]
        IncompatibleFunction = E_80033,
        /// <summary>
        /// InvalidDataSource is 56, the third name that reports an invalid connection string
        /// pattern.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid connection string pattern.")]
        InvalidDataSource = E_60056,
        /// <summary>
        /// InvalidExpOperator is 164, E_80041, which reports an invalid operator in an operation
        /// expression.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid operator in operation expresssion.")]
        InvalidExpOperator = E_80041,
        /// <summary>
        /// InvalidFunctionArugmentOutputType is 156, the third name for the signature mismatch
        /// code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Failed on matching function signature.")]
        InvalidFunctionArugmentOutputType = E_80033,
        /// <summary>
        /// InvalidFunctionName is 116, the second SqlParser name for E_90008.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Function not supported.")]
        InvalidFunctionName = E_90008,
        /// <summary>
        /// InvalidInnerAggregationFunction is 161, the second name for E_80038.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Function can not accept inner aggregation functions as parameter.")]
        InvalidInnerAggregationFunction = E_80038,
        /// <summary>
        /// InvalidJsonPath is 63, E_60100, the first member after the E_60000 to E_60062 run.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Incorrect json path.")]
        InvalidJsonPath = E_60100,
        /// <summary>
        /// InvalidJsonText is 72, E_60330, which reports invalid JSON content.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid JSON content found.")]
        InvalidJsonText = E_60330,
        /// <summary>
        /// InvalidKeywordUsage is 160, E_80037, which reports a keyword not supported in an
        /// aggregation function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Keyword not supported in aggregation function.")]
        InvalidKeywordUsage = E_80037,
        /// <summary>
        /// InvalidNetSourceLoader is 94, E_50004, the first of three names for the code raised when
        /// no proper SourceLoader is found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Can't find proper SourceLoader.")]
        InvalidNetSourceLoader = E_50004,
        /// <summary>
        /// InvalidOperation is 21, E_60021, whose message reports an unsupported operation type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported operation type.")]
        InvalidOperation = E_60021,
        /// <summary>
        /// InvalidParameter is 147, E_80024, which reports a parameter that can not be found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified parameter.")]
        InvalidParameter = E_80024,
        /// <summary>
        /// InvalidParameterValue is 26, E_60026, the first of three names for an unsupported
        /// parameter value type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported parameter value type.")]
        InvalidParameterValue = E_60026,
        /// <summary>
        /// InvalidRestrictionValues is 19, the second name for E_60019.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid restriction values.")]
        InvalidRestrictionValues = E_60019,
        /// <summary>
        /// InvalidSchemaCollection is 1, a further name for E_60001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        InvalidSchemaCollection = E_60001,
        /// <summary>
        /// InvalidSchemaRestrictionValue is 19, the third name for the restriction values code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid restriction values.")]
        InvalidSchemaRestrictionValue = E_60019,
        /// <summary>
        /// InvalidSQL is 111, so it equals DATA_SOURCE_SQLSERVER_SYNTAX_ERROR and E_90003.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Incorrect syntax in the sql statement.")]
        InvalidSQL = E_90003,
        /// <summary>
        /// InvalidSqlExpression is 111 as well. Within one switch only one of the names for 111 can
        /// label a case.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Incorrect syntax in the sql statement.")]
        InvalidSqlExpression = E_90003,
        /// <summary>
        /// InvalidTypeForOperator is 163, E_80040, which reports an invalid operand data type.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid operand data type in operation expression.")]
        InvalidTypeForOperator = E_80040,
        /// <summary>
        /// InvocationMethodNotFound is 152, the second name for E_80029 and its unreachable-code
        /// message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Internal executor error. Method or code should not be reached.")]
        InvocationMethodNotFound = E_80029,
        /// <summary>
        /// JsonDataSourceSingleTableError is 20, E_60020, whose message reports a sub-table that
        /// can not be found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find sub-table.")]
        JsonDataSourceSingleTableError = E_60020,
        /// <summary>
        /// JsonExtractUnknownFailure is 44, equal to E_60044, which reports JSON that can not be
        /// extracted to the schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not extract JSON to specific schema.")]
        JsonExtractUnknownFailure = E_60044,
        /// <summary>
        /// JsonGetSchemaError is 39, the fourth and last name for E_60039.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get schema information.")]
        JsonGetSchemaError = E_60039,
        /// <summary>
        /// JsonInvalidParserConfig is 45, E_60045, which requires either SCHEMATREE or JSONPATH to
        /// be configured.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Network JSON provider requires either SCHEMATREE or JSONPATH configured.")]
        JsonInvalidParserConfig = E_60045,
        /// <summary>
        /// JsonInvalidParserConfig_InvalidSchemaTree is 41, E_60041. Its value differs from
        /// JsonInvalidParserConfig despite the shared prefix.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid value of section 'SchemaTree' in connection string.")]
        JsonInvalidParserConfig_InvalidSchemaTree = E_60041,
        /// <summary>
        /// JsonInvalidSchemaFormat is 65, E_60102, which reports a failed validation of a
        /// user-defined JSON schema-tree.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Validation on user-defined json schema-tree failed.")]
        JsonInvalidSchemaFormat = E_60102,
        /// <summary>
        /// JsonLoaderError is 49, E_60049, which reports JSON that can not be read from a file
        /// stream.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not read JSON from file stream.")]
        JsonLoaderError = E_60049,
        /// <summary>
        /// JsonPreQueryIncomplete is 66, E_60103, which reports an invalid pre-query statement.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid pre-query statement.")]
        JsonPreQueryIncomplete = E_60103,
        [ErrorCodeExt(GcErrorCategory.DataProvider, "PreQuery must be used @source")]
        JsonPreQueryNotSupported = E_60053,
        /// <summary>
        /// JsonQuery_NonComplexType is 75, E_60333, which reports a result that is neither an
        /// object nor an array.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The query result is not an object value or array value.")]
        JsonQuery_NonComplexType = E_60333,
        /// <summary>
        /// JsonValue_InvalidJsonExpression is 72, so it equals InvalidJsonText.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid JSON content found.")]
        JsonValue_InvalidJsonExpression = E_60330,
        /// <summary>
        /// JsonValue_InvalidJsonPathExpression is 63, so it equals InvalidJsonPath.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Incorrect json path.")]
        JsonValue_InvalidJsonPathExpression = E_60100,
        /// <summary>
        /// JsonValue_NoMatchedJsonNode is 71, E_60320, which reports that no elements were selected
        /// by the JsonPath.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "No elements were selected with given JsonPath.")]
        JsonValue_NoMatchedJsonNode = E_60320,
        /// <summary>
        /// JsonValue_NonBasicType is 74, so it equals BadQueryResult and its non-scalar message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The query result is not a scalar value.")]
        JsonValue_NonBasicType = E_60332,
        /// <summary>
        /// LicenseCheckFailed is 7, E_60007, which reports a failure to set the SpreadServices
        /// license.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Failed to set SpreadServices license.")]
        LicenseCheckFailed = E_60007,
        /// <summary>
        /// ListExpCanOnlyContainOneGroup is 162, E_80039, whose message restricts what a list
        /// expression may contain.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "List expression can only take a set of single-value expressions or an array-value expressions as content.")]
        ListExpCanOnlyContainOneGroup = E_80039,
        /// <summary>
        /// LoaderTypeNotSupported is 94, the second name for E_50004.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Can't find proper SourceLoader.")]
        LoaderTypeNotSupported = E_50004,
        /// <summary>
        /// LoadSourceFromNetBadRequest is 100, so it equals BadRequest and carries the 400 message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "400 Bad Request Error. The server cannot or will not process the request due to something that is perceived to be a client error (e.g., malformed request syntax, invalid request message framing, or deceptive request routing).")]
        LoadSourceFromNetBadRequest = E_70005,
        /// <summary>
        /// LoadSourceFromNetError is 24, E_60024, in the DataProvider category. By contrast,
        /// NetworkOverTryCount is 96 and belongs to NetAuthentication.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Network error found when fetching remote data.")]
        LoadSourceFromNetError = E_60024,
        /// <summary>
        /// LoadSourceFromNetForbidden is 101, the same integer as Forbidden.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "403 Forbidden Error. The server understood the request but refuses to authorize it.")]
        LoadSourceFromNetForbidden = E_70006,
        /// <summary>
        /// LoadSourceFromNetInternalServerError is 103, so it equals DataSourceInternalServerError.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "500 Internal Server Error. The server encountered an unexpected condition that prevented it from fulfilling the request.")]
        LoadSourceFromNetInternalServerError = E_70008,
        /// <summary>
        /// LoadSourceFromNetMethodNotAllowed is 102, E_70007, which carries the 405 message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "405 Method Not Allowed. The request method is known by the server but is not supported by the target resource.")]
        LoadSourceFromNetMethodNotAllowed = E_70007,
        /// <summary>
        /// MethodNotAllowed is 102 too, so it is interchangeable with
        /// LoadSourceFromNetMethodNotAllowed.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "405 Method Not Allowed. The request method is known by the server but is not supported by the target resource.")]
        MethodNotAllowed = E_70007,
        /// <summary>
        /// MissingConfig is 22, the fourth name for E_60022's connection string section message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Connection string config section is required.")]
        MissingConfig = E_60022,
        /// <summary>
        /// MultipleTableIdentifierMappingOfSameSchemaTable is 199, the second name for E_80076.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aliases of tables vialated.")]
        MultipleTableIdentifierMappingOfSameSchemaTable = E_80076,
        /// <summary>
        /// NetworkOverTryCount is 96, so it compares equal to BasicAuthRequestFailed.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "Network error.")]
        NetworkOverTryCount = E_70001,
        /// <summary>
        /// NoAvailableWorksheet is 9, so it equals ExcelValidSheetNotFound.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "No available sheets found in Excel file.")]
        NoAvailableWorksheet = E_60009,
        /// <summary>
        /// NoColumnNameInSchemaDefinition is 40, E_60040, which reports a missing SchemaDefinition
        /// section in the connection string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Section 'SchemaDefinition' is missing in connection string.")]
        NoColumnNameInSchemaDefinition = E_60040,
        /// <summary>
        /// NotImplemented_FeatureInFunctionCalc is 155, the second name for E_80032.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Specified function not supported in MemoryExecutor.")]
        NotImplemented_FeatureInFunctionCalc = E_80032,
        /// <summary>
        /// NotImplementedMethod is 0, one more name that equals default(GcErrorCode).
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Method is not supported.")]
        NotImplementedMethod = E_60000,
        /// <summary>
        /// NotSupport is 0, and it carries E_60000's method-not-supported message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Method is not supported.")]
        NotSupport = E_60000,
        /// <summary>
        /// NotSupported is 0 as well. Enum.GetValues therefore lists 0 once for each name that
        /// holds it.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Method is not supported.")]
        NotSupported = E_60000,
        /// <summary>
        /// NotSupported_ValueEvaluateOnAggregateFunction is 161, the third name for E_80038.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Function can not accept inner aggregation functions as parameter.")]
        NotSupported_ValueEvaluateOnAggregateFunction = E_80038,
        /// <summary>
        /// NotSupportedCast is 180, the second name for E_80057.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid value type conversion.")]
        NotSupportedCast = E_80057,
        /// <summary>
        /// NotSupportedDS is 55, E_60055, and it carries that member's message about a JDBC driver
        /// not being found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "JDBC Driver not found.")]
        NotSupportedDS = E_60055,
        /// <summary>
        /// NotSupportedJoinKeyCount is 30, E_60030, whose message allows only '=' in Salesforce
        /// JOIN clauses.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "In salesforce provider only operator '=' is supported in JOIN clause.")]
        NotSupportedJoinKeyCount = E_60030,
        /// <summary>
        /// NotSupportedOperation is 21, the second name for E_60021.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported operation type.")]
        NotSupportedOperation = E_60021,
        /// <summary>
        /// ODataColumnCanNotBeIdentified is 153, so it equals
        /// ExecutorColumnInfoNotFoundbtTableName.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not identify owner table of specified column.")]
        ODataColumnCanNotBeIdentified = E_80030,
        /// <summary>
        /// ODataTargetColumnNotFound is 124, one of the eight names for E_80001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        ODataTargetColumnNotFound = E_80001,
        /// <summary>
        /// OnlyOneCommandAllowed is 38, the second name for the open data reader code E_60038.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "There is an open data reader already.")]
        OnlyOneCommandAllowed = E_60038,
        /// <summary>
        /// OperationNotSupportedException is 21, the third name for E_60021.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported operation type.")]
        OperationNotSupportedException = E_60021,
        /// <summary>
        /// OperationUnionDataScopeAndDataRow is 133, the second name for E_80010.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not used column-expressions and aggregation-expressions together in SELECT clause.")]
        OperationUnionDataScopeAndDataRow = E_80010,
        /// <summary>
        /// OperatorNotSupport is 16, so it equals ExecutorUnKnownOperator.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported operator.")]
        OperatorNotSupport = E_60016,
        /// <summary>
        /// ParameterFormatError is 173, E_80050, which reports a wrong parameter name prefix or a
        /// bad format.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Wrong parameter name prefix or bad format.")]
        ParameterFormatError = E_80050,
        /// <summary>
        /// ParameterIsNull is 23, E_60023, whose message reports missing parameters.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Missing parameter(s).")]
        ParameterIsNull = E_60023,
        /// <summary>
        /// ParameterNullOrEmpty is 172, E_80049, which reports a null or empty parameter name.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Parameter name is null or empty.")]
        ParameterNullOrEmpty = E_80049,
        /// <summary>
        /// ParamNameIsEmpty is 172 too, the second name for E_80049.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Parameter name is null or empty.")]
        ParamNameIsEmpty = E_80049,
        /// <summary>
        /// ParamNameMustStartWithAT is 173, so it equals ParameterFormatError.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Wrong parameter name prefix or bad format.")]
        ParamNameMustStartWithAT = E_80050,
        /// <summary>
        /// ParamValueAndTypeProviderMistake is 26, the second name for E_60026.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported parameter value type.")]
        ParamValueAndTypeProviderMistake = E_60026,
        /// <summary>
        /// PARSER_ANALYZE_RESULT_SET_FAILED is 120, E_90012, which carries the SqlParser visitor
        /// error message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "SqlParser visitor error.")]
        PARSER_ANALYZE_RESULT_SET_FAILED = E_90012,
        /// <summary>
        /// ParseSourceConnectionStringFailedDueToBadRequestURL is 56, the fourth name for E_60056.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid connection string pattern.")]
        ParseSourceConnectionStringFailedDueToBadRequestURL = E_60056,
        /// <summary>
        /// PostgresAdapater_ColumnNotFoundInTable is 106, the third name for E_40003 in the
        /// SqlOptimizer category.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Can not find specified column in context.")]
        PostgresAdapater_ColumnNotFoundInTable = E_40003,
        /// <summary>
        /// PostgresAdapter_SchemaMissingInExtractConnection is 35, E_60035, which reports a table
        /// not found in the adapter connection's schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find specified table in adapter connection's schema.")]
        PostgresAdapter_SchemaMissingInExtractConnection = E_60035,
        /// <summary>
        /// PostgresAdapter_TableNotFound is 35 as well, the second name for E_60035.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find specified table in adapter connection's schema.")]
        PostgresAdapter_TableNotFound = E_60035,
        /// <summary>
        /// ProcessArrayedJsonDataTypeFailed is 79, E_60337, which reports an array subscript input
        /// error.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Array subscript input error.")]
        ProcessArrayedJsonDataTypeFailed = E_60337,
        /// <summary>
        /// QueryInvalidCollectionName is 1, another name for the GetSchema collection code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        QueryInvalidCollectionName = E_60001,
        /// <summary>
        /// ReaderStillOpen is 38, the third name for E_60038.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "There is an open data reader already.")]
        ReaderStillOpen = E_60038,
        /// <summary>
        /// RemoteFileAccessError is 24, so it equals LoadSourceFromNetError.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Network error found when fetching remote data.")]
        RemoteFileAccessError = E_60024,
        /// <summary>
        /// ResultDataDuplicateColumn is 125, E_80002, which reports duplicated column names.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Duplicated column names found.")]
        ResultDataDuplicateColumn = E_80002,
        /// <summary>
        /// RuntimeInternalError is 152, the third name for E_80029.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Internal executor error. Method or code should not be reached.")]
        RuntimeInternalError = E_80029,
        /// <summary>
        /// SalesforceSubQueryDoesNotSupportGroupBy is 29, E_60029, whose message rejects GROUPBY
        /// with a sub-query in Salesforce.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "In Salesforce provider GROUPBY is not supported when there's sub-query.")]
        SalesforceSubQueryDoesNotSupportGroupBy = E_60029,
        /// <summary>
        /// SchemaCollectionNameInvalid is 1, a further name for E_60001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        SchemaCollectionNameInvalid = E_60001,
        /// <summary>
        /// SchemaNotSupport is 1 too, and it shows the same GetSchema collection message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        SchemaNotSupport = E_60001,
        /// <summary>
        /// SchemaRequireOpenConnection is 3, so it equals GetSchemaWithClosedConnection.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not get schema information on closed connection.")]
        SchemaRequireOpenConnection = E_60003,
        /// <summary>
        /// SchemaRestrictionsWrongFormat is 19, the fourth name for E_60019.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid restriction values.")]
        SchemaRestrictionsWrongFormat = E_60019,
        /// <summary>
        /// SelectParseError_ExpressionMixSingleRowAndMultipleRow is 133, the third name for
        /// E_80010.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not used column-expressions and aggregation-expressions together in SELECT clause.")]
        SelectParseError_ExpressionMixSingleRowAndMultipleRow = E_80010,
        /// <summary>
        /// SetConnectionStringOnOpenedConnection is 36, E_60036, which forbids changing the
        /// connection string while the connection is open.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not modify connection string when connection is open.")]
        SetConnectionStringOnOpenedConnection = E_60036,
        /// <summary>
        /// SourceLoaderKeyAlreadyRegistered is 91, E_50001, which reports a duplicated SourceLoader
        /// registration.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Try to register a duplicated SourceLoader.")]
        SourceLoaderKeyAlreadyRegistered = E_50001,
        /// <summary>
        /// SourceLoaderKeyNotFound is 94, the third name for E_50004.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SourceLoader, "Can't find proper SourceLoader.")]
        SourceLoaderKeyNotFound = E_50004,
        /// <summary>
        /// SQL_ERROR_CLAUSE_NOT_IMPLEMENTED is 131, E_80008, which states that a TableContext can
        /// not support the clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "TableContext can not support clause.")]
        SQL_ERROR_CLAUSE_NOT_IMPLEMENTED = E_80008,
        /// <summary>
        /// SQL_ERROR_CUSTOM_PARAMETER_NAME_DUPLICATED is 146, E_80023, in SqlExecutor. It is
        /// distinct from the DataProvider duplicate code 51.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Duplicated parameter names found.")]
        SQL_ERROR_CUSTOM_PARAMETER_NAME_DUPLICATED = E_80023,
        /// <summary>
        /// SQL_ERROR_CUSTOM_PARAMETER_NAME_NOT_FOUND is 147, so it equals InvalidParameter.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified parameter.")]
        SQL_ERROR_CUSTOM_PARAMETER_NAME_NOT_FOUND = E_80024,
        /// <summary>
        /// SQL_EXEC_BAD_TVF_FUNC_PARA is 196, E_80073, which reports invalid table-valued function
        /// parameters.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid table-valued function parameters.")]
        SQL_EXEC_BAD_TVF_FUNC_PARA = E_80073,
        /// <summary>
        /// SQL_EXEC_COLUMN_NAME_AMBIGUOUS is 107, the third name for E_40004. It carries the
        /// SqlOptimizer category despite its prefix.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlOptimizer, "Found more than on matched columns in context.")]
        SQL_EXEC_COLUMN_NAME_AMBIGUOUS = E_40004,
        /// <summary>
        /// SQL_EXEC_OVERLOAD_TABLE_VALUED_FUNC_NOT_ALLOWED is 198, E_80075, which allows a
        /// table-valued function only one signature.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "A table-valued function can have only one signature.")]
        SQL_EXEC_OVERLOAD_TABLE_VALUED_FUNC_NOT_ALLOWED = E_80075,
        /// <summary>
        /// SQL_EXEC_TABLE_FUNC_NOT_FOUND is 202, E_80079, which reports an undefined table-valued
        /// function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Table-valued function is undefined.")]
        SQL_EXEC_TABLE_FUNC_NOT_FOUND = E_80079,
        /// <summary>
        /// SQL_ILLEGAL_UNKNOWN_COLUMN is 124, another name that reports that the specified column
        /// can not be found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        SQL_ILLEGAL_UNKNOWN_COLUMN = E_80001,
        /// <summary>
        /// SqlExecute_DuplicateTableAlias is 199, the third name for E_80076.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Aliases of tables vialated.")]
        SqlExecute_DuplicateTableAlias = E_80076,
        /// <summary>
        /// SqlExecute_IncompatibleTableContext is 177, E_80054, which reports that renaming is not
        /// supported on the table context.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Renaming is not supported on specified table context.")]
        SqlExecute_IncompatibleTableContext = E_80054,
        /// <summary>
        /// SqlExecute_InvalidColumnName is 124 as well, so it equals
        /// CompilerException_ColumnNotFound.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        SqlExecute_InvalidColumnName = E_80001,
        /// <summary>
        /// SqlExecute_MissingColumnDefinedForFunction is 200, the second name for E_80077.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Explicit WITH schema required by table-valued function.")]
        SqlExecute_MissingColumnDefinedForFunction = E_80077,
        /// <summary>
        /// SqlExecute_MultipleValuesMixWithSingleValue is 133, the fourth name for E_80010.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not used column-expressions and aggregation-expressions together in SELECT clause.")]
        SqlExecute_MultipleValuesMixWithSingleValue = E_80010,
        /// <summary>
        /// SqlExecute_RedundantColumnDefinedForFunction is 201, so it equals
        /// DATA_SOURCE_SQLSERVER_TVF_NOT_SCHEMABOUND.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Explicit WITH schema can not be used together with table-valued function.")]
        SqlExecute_RedundantColumnDefinedForFunction = E_80078,
        /// <summary>
        /// SqlExecute_UnexpectedCompiledFunctionInputType is 134, the third name for E_80011.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unexpected CompiledFunc input type.")]
        SqlExecute_UnexpectedCompiledFunctionInputType = E_80011,
        /// <summary>
        /// SqlExecute_UnsupportedJoinConstraints is 194, the second name for E_80071.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "CROSS APPLY and OUTER APPLY require no constraints.")]
        SqlExecute_UnsupportedJoinConstraints = E_80071,
        /// <summary>
        /// SqlParse_UnSupportFunc is 116, the third name for E_90008.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Function not supported.")]
        SqlParse_UnSupportFunc = E_90008,
        /// <summary>
        /// SqlTableResultFailed is 28, the same integer as AdoProviderError and E_60028, and it
        /// repeats that primitive-query message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "An error occured when executing primitive query.")]
        SqlTableResultFailed = E_60028,
        /// <summary>
        /// SumAggOperandTypeNotSupported is 179, E_80056, which reports a value type not supported
        /// in aggregation. That value is not the 159 of the other aggregation operand names.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Type of value is not supported in aggregation.")]
        SumAggOperandTypeNotSupported = E_80056,
        /// <summary>
        /// SyntaxErrorInvalidExpr is 111, one of five names for E_90003.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Incorrect syntax in the sql statement.")]
        SyntaxErrorInvalidExpr = E_90003,
        /// <summary>
        /// SyntaxErrorInvalidFrom is 111 too, so it is equal to SyntaxErrorInvalidExpr under ==.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlParser, "Incorrect syntax in the sql statement.")]
        SyntaxErrorInvalidFrom = E_90003,
        /// <summary>
        /// SyntaxErrorSubQueryWithoutAlias is 176, E_80053, which requires a sub-query to have an
        /// alias.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Sub-query expression requires an Alias.")]
        SyntaxErrorSubQueryWithoutAlias = E_80053,
        /// <summary>
        /// SyntaxErrorTableValuedFunctionReferredAsStandAloneTableInFrom is 193, E_80070, which
        /// requires CROSS APPLY or OUTER APPLY.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "CROSS APPLY or OUTER APPLY required by table-valued function.")]
        SyntaxErrorTableValuedFunctionReferredAsStandAloneTableInFrom = E_80070,
        /// <summary>
        /// TableDoesNotExist is 4, E_60004, the DataProvider code for tables in restriction values
        /// that can not be found.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Table(s) specified in restriction values can not be found.")]
        TableDoesNotExist = E_60004,
        /// <summary>
        /// TableNameNotFoundInSchema is 35, the third name for E_60035.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find specified table in adapter connection's schema.")]
        TableNameNotFoundInSchema = E_60035,
        /// <summary>
        /// TableNotExist is 151, so it equals ExecuteError_TableNotExists and E_80028.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified table.")]
        TableNotExist = E_80028,
        /// <summary>
        /// TableNotFoundInodataSource is 4, the second name for E_60004.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Table(s) specified in restriction values can not be found.")]
        TableNotFoundInodataSource = E_60004,
        /// <summary>
        /// TableValuedFunctionDoNotAllowSchema is 191, E_80068, which reports a With-clause not
        /// supported by a table-valued function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "With-clause not supported by table-valued function.")]
        TableValuedFunctionDoNotAllowSchema = E_80068,
        /// <summary>
        /// TableValuedFunctionRequireSchema is 192, E_80069, which requires a With-clause for a
        /// table-valued function.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "With-clause is required by table-valued function.")]
        TableValuedFunctionRequireSchema = E_80069,
        /// <summary>
        /// TargetColumnNotExist is 124, a further name for E_80001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        TargetColumnNotExist = E_80001,
        /// <summary>
        /// TargetDBNameNotSupported is 81, E_60501, which reports that the specified database does
        /// not exist.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The specified database does not exist, please fill in a new database.")]
        TargetDBNameNotSupported = E_60501,
        /// <summary>
        /// TargetTableNotExist is 178, E_80055, which reports a table missing from MemoryExecutor's
        /// input tables.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified table in MemoryExecutor input tables.")]
        TargetTableNotExist = E_80055,
        /// <summary>
        /// TypeCanNotConvert is 180, the third name for E_80057.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid value type conversion.")]
        TypeCanNotConvert = E_80057,
        /// <summary>
        /// Unexpected_internal_error is 152, the fourth name for E_80029.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Internal executor error. Method or code should not be reached.")]
        Unexpected_internal_error = E_80029,
        /// <summary>
        /// UnknownAggregationFunctionName is 14, so it equals
        /// ExecutorUnKnownAggregationFunctionName.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported aggregation function.")]
        UnknownAggregationFunctionName = E_60014,
        /// <summary>
        /// UnknownColumnName is 124, the eighth name for E_80001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified column.")]
        UnknownColumnName = E_80001,
        /// <summary>
        /// UnknownDatabaseName is 81, the second name for E_60501.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The specified database does not exist, please fill in a new database.")]
        UnknownDatabaseName = E_60501,
        /// <summary>
        /// UnknownTableName is 151, the third name for E_80028.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Can not find specified table.")]
        UnknownTableName = E_80028,
        /// <summary>
        /// Unsupported is 0, the last descriptive name here for E_60000.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Method is not supported.")]
        Unsupported = E_60000,
        /// <summary>
        /// UNSUPPORTED_COLUMN_EXPRESSION is 132, E_80009, which requires selected column
        /// expressions to return a single value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Column expression being selected in SELECT clause must return single value.")]
        UNSUPPORTED_COLUMN_EXPRESSION = E_80009,
        /// <summary>
        /// UnsupportedCollectionNameOfGetSchema is 1, a further name for the GetSchema collection
        /// code.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        UnsupportedCollectionNameOfGetSchema = E_60001,
        /// <summary>
        /// UnsupportedDataType is 195, E_80072, which reports an unsupported column data type in a
        /// with-clause.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unsupported data type of column in with-clause.")]
        UnsupportedDataType = E_80072,
        /// <summary>
        /// UnsupportedGetSchemaRestrictionValues is 19, the fifth name for E_60019.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid restriction values.")]
        UnsupportedGetSchemaRestrictionValues = E_60019,
        /// <summary>
        /// UnsupportedStatement is 175, E_80052, whose message restricts the memory sql executor to
        /// SELECT statements.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Memory sql executor accepts only SELECT statement.")]
        UnsupportedStatement = E_80052,
        /// <summary>
        /// UnsupportedURLQueryParameter is 52, so it equals BadJsonWithDataSourceParameter.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid data source parameter text.")]
        UnsupportedURLQueryParameter = E_60052,
        /// <summary>
        /// UnsupportNumberOfFields is 64, E_60101, which reports that the maximum column count was
        /// exceeded.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Exceeded max column's count.")]
        UnsupportNumberOfFields = E_60101,
        /// <summary>
        /// UnSupportODataFunction is 15, so it equals ExecutorUnKnownFunctionName.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported function.")]
        UnSupportODataFunction = E_60015,
        /// <summary>
        /// UnSupportODataLikeExpression is 187, E_80064, which reports an unsupported LIKE or
        /// NOTLIKE value.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Unsupported LIKE/NOTLIKE value.")]
        UnSupportODataLikeExpression = E_80064,
        /// <summary>
        /// UnSupportODataParamType is 26, the third name for E_60026.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unsupported parameter value type.")]
        UnSupportODataParamType = E_60026,
        /// <summary>
        /// UnSupportSchema is 1, the last of the descriptive names equal to E_60001.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Specified collection name is not supported in GetSchema series methods.")]
        UnSupportSchema = E_60001,
        /// <summary>
        /// URLNotFound is 98, the third name for E_70003 and its 404 message.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.NetAuthentication, "404 Not Found Error. The server can't find the requested resource.")]
        URLNotFound = E_70003,
        /// <summary>
        /// ValidTableNotFound is 46, E_60046, which reports that no Excel sheet matches the defined
        /// schema.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Can not find matched Excel sheet specified by defined schema.")]
        ValidTableNotFound = E_60046,

        /// <summary>
        /// EXPRESSION_PARAMETER_CANT_CONVERT is 180, the fourth name for E_80057.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Invalid value type conversion.")]
        EXPRESSION_PARAMETER_CANT_CONVERT = E_80057,
        /// <summary>
        /// EXPRESSION_TYPE_MISMATCH is 170, E_80047, which reports incompatible input types in a
        /// BinaryOperation.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Incompatible expression input types found in BinaryOperation.")]
        EXPRESSION_TYPE_MISMATCH = E_80047,
        /// <summary>
        /// EXPRESSION_FUNCTION_SIGNATURE_MISSING is 156, the fourth name for E_80033. After it,
        /// AdapterNotSupportDatabase starts at 209 and the members below it count up to 218.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Failed on matching function signature.")]
        EXPRESSION_FUNCTION_SIGNATURE_MISSING = E_80033,

        // Descriptive names with no numbered counterpart.
        /// <summary>
        /// The adapter does not support the target database.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The adapter does not support the target database.")]
        AdapterNotSupportDatabase = E_110005 + 1,
        /// <summary>
        /// Expression is a constant.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Expression is a constant.")]
        ExpressionIsConstant,
        /// <summary>
        /// Relationship in JOIN clause is incomplete.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Relationship in JOIN clause is incomplete.")]
        IncompleteRelationship,
        /// <summary>
        /// Column counts of the tables combined by UNION do not match.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.SqlExecutor, "Column counts of the tables combined by UNION do not match.")]
        KCE_TABLE_CONTEXT_UNION_COLUMNS_COUNT_MISMATCH,
        /// <summary>
        /// More than one schema definition matched.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "More than one schema definition matched.")]
        MultipleSchemaDefinitionResult,
        /// <summary>
        /// The data source is not a network data source.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "The data source is not a network data source.")]
        NotNetworkDataSource,
        /// <summary>
        /// Parent table of the OData JOIN does not exist.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Parent table of the OData JOIN does not exist.")]
        ODataJoinParentNotExist,
        /// <summary>
        /// Invalid OData JOIN condition.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Invalid OData JOIN condition.")]
        OdataJoinConditionInvalidError,
        /// <summary>
        /// Unknown data provider.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "Unknown data provider.")]
        UnknownProvider,
        /// <summary>
        /// User attribute is inconsistent with the connection string.
        /// </summary>
        [ErrorCodeExt(GcErrorCategory.DataProvider, "User attribute is inconsistent with the connection string.")]
        userAttributeInconsistentWithConnectionString,
    }

}
