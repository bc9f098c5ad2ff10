using System;

namespace GrapeCity.Enterprise.AnalysisModel.Provider.Facade
{
    /// <summary>
    /// A result column: its name and the type the data reader gives its values.
    /// </summary>
    public interface IColumnInfo
    {
        string Name { get; }

        Type ReaderFieldType { get; }
    }
}
