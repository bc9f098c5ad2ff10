using System;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// For each raw data type, a value formatter and the type it converts to.
    /// </summary>
    public interface IFormatterConfig
    {
        Func<object, object> GetDataFormatter(Type rawDataType);

        Type ConvertType(Type rawDataType);
    }
}
