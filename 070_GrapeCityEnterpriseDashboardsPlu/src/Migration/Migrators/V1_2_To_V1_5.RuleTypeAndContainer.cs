/*
 * Migrates parts of a version 1.2 dashboard document to the 1.5 schema. One helper turns an old
 * rule's numeric type code, exclude flag and range bounds into a RulesType value returned as int.
 * The other rewrites only "container" scenarios: it marks them as tab containers when the old tab
 * strip was visible, and it rebuilds the tab list from the old tab ids and their per-id settings.
 * Neither helper keeps any state.
 */
#nullable disable

using GrapeCity.Enterprise.Dashboards.Plugin.Migration;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
  public partial class V1_2_To_V1_5 : DocumentMigratorBase
  {
    // 旧ダッシュボードのルール情報から条件及び範囲を取得し、値を新規ダッシュボードの値に随時変更して返します。
    private dynamic GetRuleFormTypeAndExcludeAndRange(int type, bool exclude, dynamic range)
    {
      // Any code other than 10, 20, 21 or 22 ends as Equal.
      dynamic ruleType = RulesType.Equal;
      switch (type)
      {
        case 10:
          if (exclude)
          {
            ruleType = RulesType.NotEqual;
          }
          else
          {
            ruleType = RulesType.Equal;
          }
          break;

        case 20:
          if (exclude)
          {
            ruleType = RulesType.NotBetween;
          }
          else
          {
            ruleType = RulesType.Between;
          }
          break;

        case 21:
          // A null range, or one whose lower bound is not included, yields the strict Greater
          // comparison.
          if (range != null && range.minIncluded.Value)
          {
            ruleType = RulesType.EqualOrGreater;
          }
          else
          {
            ruleType = RulesType.Greater;
          }
          break;

        case 22:
          if (range != null && range.maxIncluded.Value)
          {
            ruleType = RulesType.EqualOrLess;
          }
          else
          {
            ruleType = RulesType.Less;
          }
          break;

        default:
          ruleType = RulesType.Equal;
          break;
      }
      // For example, type 20 with exclude true returns (int)RulesType.NotBetween.
      return (int)ruleType;
    }

    // 旧ダッシュボードのシナリオタイプが「コンテナー」である場合、ダッシュボード新規ダッシュボードのスキーマ標準へ、値が旧ダッシュボードの値を基に随時変更し返します。
    private object MigrateContainer(JObject scenarioV12, JObject scenarioV15)
    {
      // Scenarios of any other type come back unchanged.
      if (GetScenarioType(scenarioV12) != "container")
      {
        return scenarioV15;
      }

      // A missing visibility setting counts as false, so scenarioType is left untouched.
      if ((bool)JsonHelper.PathValueOr(scenarioV12, false, "options.tabStrip.visible"))
      {
        JsonHelper.AssocPath(scenarioV15, "content.scenarioType", "tabContainer");
      }

      var tabsV12 = JsonHelper.PathValueOr(scenarioV12, new JArray(), "content.tabs");
      var tabSettingV12 = JsonHelper.PathValueOr(scenarioV12, new JObject(), "options.tabSetting");
      // Each old tab id becomes an {id, text} pair, for example id "t1" reads "t1.text" from
      // tabSetting, or an empty string if that entry is absent.
      var tabs = tabsV12
        .Select((JToken tabId) => new JObject
        {
          ["id"] = tabId,
          ["text"] = JsonHelper.PathValueOr(tabSettingV12, string.Empty, $"{tabId}.text")
        })
        .ToArray();

      JsonHelper.AssocPath(scenarioV15, "content.tabSettingContent.tabs", JArray.FromObject(tabs));

      return scenarioV15;
    }
  }

}
