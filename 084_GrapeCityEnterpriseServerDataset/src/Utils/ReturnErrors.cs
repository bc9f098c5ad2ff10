namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Error codes of reading a dataset's records with parameter values; the numbers are those of
    /// DatasetPluginErrorConsts whose messages the throwing code writes.
    /// </summary>
    internal enum ReturnErrors
    {
        InvalidRuntimeParameter = DatasetPluginErrorConsts.InvalidParamaterErrorCode,

        UserInputParameterNull = DatasetPluginErrorConsts.InvalidParamaterErrorCode,

        ParseUserContextValueFailed = DatasetPluginErrorConsts.InvalidValueErrorCode,

        NotSupportConstantMultipleValue = DatasetPluginErrorConsts.MultipleValueInSingleTypeErrorCode,

        ParseConstantParameterValueFailed = DatasetPluginErrorConsts.CanNotConvertToDataTypeErrorCode,
    }
}
