/*
 * Migrates dashboard documents one scenario at a time. In pivot settings it renames userDisplay
 * keys to display and retypes date hierarchies, and it gives container scenarios a container
 * filter scope. Helper methods read scenario and chart types, spot parameter expressions and look
 * up a dataset column's type through a per-dataset cache. The first lookup for a dataset loads all
 * of its columns from the analyzer's metadata, and later lookups for that dataset reuse them.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators;

public partial class V1_6_To_V1_6_CN : DocumentMigratorBase
{
    private string GetScenarioType(JObject scenario)
    {
        // Falls back to an empty string when the path is missing.
        return (string)JsonHelper.PathValueOr(scenario, string.Empty, "content.scenarioType");
    }

    private string GetChartType(JObject scenario)
    {
        return (string)JsonHelper.PathValueOr(scenario, string.Empty, "content.chartType");
    }

    public void MigratePivotSettingItemUserDisplayAndDateHierarchyType(dynamic doc)
    {
        MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((dynamic scenario) =>
        {
            var pivotSetting =
                JsonHelper.GetPropertyValue(scenario, "content.dataBinding.pivotSetting") as JObject;
            // Scenarios whose pivot setting is missing or is not a JSON object are skipped.
            if (pivotSetting is null)
            {
                return;
            }

            RenameUserDisplayAndDateHierarchyType(pivotSetting);
        }));
    }

    /// <summary>
    /// Walks any JSON token recursively and leaves values that are neither objects nor arrays
    /// untouched.
    /// </summary>
    private void RenameUserDisplayAndDateHierarchyType(dynamic? obj)
    {
        if (obj == null)
        {
            return;
        }
        else if (obj is JObject jobj)
        {
            //rename userDisplay to display
            if (jobj["userDisplay"] != null)
            {
                jobj["display"] = jobj["userDisplay"];
                jobj.Remove("userDisplay");
                // Once an object's userDisplay is renamed, neither its type nor its children are
                // examined further.
                return;
            }
            else
            {
                //设置时间层次结构的type为'dateHierarchy'
                string? type = obj.type;
                // Only objects with type "hierarchy" that also have a dims property become
                // "dateHierarchy"; a hierarchy without dims keeps its type.
                if (type == "hierarchy" && (jobj["dims"] != null))
                {
                    jobj["type"] = "dateHierarchy";
                }
            }

            // Recursion goes on after retyping, so matching objects nested at any depth are
            // renamed or retyped.
            foreach (var p in jobj.Properties())
            {
                RenameUserDisplayAndDateHierarchyType(p.Value);
            }
        }
        else if (obj is JArray jarr)
        {
            foreach (var v in jarr)
            {
                RenameUserDisplayAndDateHierarchyType(v);
            }
        }
    }

    public void MigrateContainerFilterScope(dynamic doc)
    {
        MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((dynamic scenario) =>
        {
            var scenarioType = scenario.content?.scenarioType;
            if (scenarioType == "tabContainer" || scenarioType == "container")
            {
                // Only tab containers and containers get the container scope; other scenarios keep
                // whatever scope they had.
                scenario.options.properties.filterScope = "container";
            }
        }));
    }

    private COTEntryColumnType GetDatasetColumnType(string datasetId, string columnName)
    {
        if (string.IsNullOrEmpty(datasetId) || string.IsNullOrEmpty(columnName))
        {
            // A missing dataset id or column name falls back to Text.
            return COTEntryColumnType.Text;
        }

        if (_dataSetColumnTypeCache.ContainsKey(datasetId))
        {
            if (_dataSetColumnTypeCache[datasetId].ContainsKey(columnName))
            {
                return _dataSetColumnTypeCache[datasetId][columnName];
            }

            // A dataset that is already cached is not fetched again, so a column missing from it
            // resolves to Text.
            return COTEntryColumnType.Text;
        }

        var columnType = COTEntryColumnType.Text;
        var colDict = new Dictionary<string, COTEntryColumnType>();
        var entryMeta = getDatasetMeta(datasetId);
        foreach (var col in entryMeta.Columns)
        {
            var curColName = col.Name;
            var curColType = col.Type;
            // If a name repeats, both the cached entry and the returned type come from the last
            // column with that name.
            colDict[curColName] = curColType;
            if (curColName == columnName)
            {
                columnType = curColType;
            }
        }

        _dataSetColumnTypeCache[datasetId] = colDict;
        return columnType;
    }

    private ICOTEntryMeta getDatasetMeta(string datasetId)
    {
        // Waits synchronously on the asynchronous metadata call.
        var meta = _cotAnalyzer.GetEntryMeta(datasetId).Result;
        return meta;
    }

    private bool IsParameterExpression(string dateStr)
    {
        if (string.IsNullOrEmpty(dateStr))
        {
            return false;
        }

        // A value such as "=x" counts as a parameter expression, but null or empty input never
        // does.
        return dateStr.StartsWith("=");
    }
}
