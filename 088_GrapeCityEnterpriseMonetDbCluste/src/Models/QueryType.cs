/*
 * Query kinds, DDL versus DML, and full versus incremental refresh policy.
 */
namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

internal enum QueryType
{
    DataDefinitionLanguage,
    DataManipulationLanguage
}

public enum RefreshPolicy
{
    //完全刷新
    FullRefresh,

    //增量更新
    IncrementalUpdate
}
