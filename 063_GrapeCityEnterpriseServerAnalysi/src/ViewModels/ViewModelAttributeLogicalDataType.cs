/*
 * Logical data types a view-model attribute can take, from Number (value 0) to Unknown (value 7).
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    public enum ViewModelAttributeLogicalDataType
    {
        Number,
        Text,
        Boolean,
        Binary,
        GUID,
        Date,
        DateTime,
        Unknown
    }
}
