/*
 * Migrates each scenario's rank entries in place: every item under content.dataBinding.ranks is
 * replaced by a new object whose shape depends on its numeric type, with type 1 becoming a
 * condition filter and type 2 becoming a rank rule.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Migration.Migrators
{
	public partial class V1_5_CN_To_V1_6 : DocumentMigratorBase
	{
		public void ChangeConditionAndRank(dynamic doc)
        {
			MigratorHelpers.IterateScenarios(doc, new Action<dynamic>((scenario) =>
			{
				var ranks = JsonHelper.GetPropertyValue(scenario, "content.dataBinding.ranks");
				// Scenarios with no ranks array, or an empty one, are left unchanged.
				if (ranks == null || ranks.Count <= 0) return;

				for (int i = 0; i < ranks.Count; i++)
				{
					dynamic newRank = new JObject();
					var limit = ranks[i].limit;
					int cp = ranks[i].condition;
					int ct = ranks[i].type;
					int crank = ranks[i].sortOrder;
					dynamic o = new JObject();

					switch (ct)
                    {
						case 1:
							if(cp == 1 || cp == 2 || cp == 3 || cp == 4)
                            {
								o.min = limit;
							}
							else if (cp == 5 || cp == 6)
                            {
								o.max = limit;
							}
                            {
								// This block runs for every type 1 entry, so a condition outside
								// 1–6 still gets a filter with an empty range.
								dynamic cr = new JObject();

								// The rule index is the old condition minus one, e.g. condition 5
								// becomes 4, with its limit as the max.
								cr.conditionRule = cp - 1;
								cr.range = o;
								newRank.filter = cr;
							}
							break;
						case 2:
							int order = 0;
							// A sortOrder of 1 maps to rankOrder 3, and any other value maps to 1.
							switch(crank)
                            {
								case 1:
									order = 3;
									break;
                                case 2:
									order = 1;
									break;
								default:
									order = 1;
									break;
                            }
							o.min = 0;
							o.max = limit;
							dynamic rankRule = new JObject();
							rankRule.range = o;
							rankRule.rankOrder = order;
							rankRule.treatDuplicateAs = ranks[i].treatDuplicateAs;
							rankRule.usePercentage = ranks[i].usePercentage;
							newRank.rank = rankRule;
							break;
					}
					// Other types get only these three copied fields.
					newRank.type = ct;
					newRank.along = ranks[i].along;
					newRank.sortBy = ranks[i].sortBy;
					ranks[i] = newRank;
				}
			}));
        }
	}
}
