using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;

#nullable enable
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
}
