/*
 * Adjusts the display format and width of visible, column-bound attributes from the column's
 * statistics. Run looks up the bound column and wraps its width and scale statistics in WidthStats
 * and ScaleStats. It then sets Format to "g" for Decimal and Double attributes and derives Width.
 * Statistics that are missing stay null: a missing width statistic leaves Width unchanged, and a
 * missing scale statistic only drops the allowance for fractional digits.
 */
using System;
using System.Globalization;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool changes the visual properties of attributes according the underlying schema data.
	/// </summary>
	public class ExtendedFormatProvider : AttributeTool
	{
		protected override void Run(Attribute attribute)
		{
			// Unbound or hidden attributes keep their current format and width.
			if (attribute.Binding == null || attribute.Hidden)
			{
				return;
			}

			Entity entity = attribute.Entity;
			Table table = ((RelationalDataSourceView)entity.SemanticModel.DataSourceView).Tables.Find(entity.Binding.Name );
			Column column = table.Columns.Find(attribute.Binding.Name);
			ScaleStats scaleStats = new ScaleStats(column);
			WidthStats widthStats = new WidthStats(column);
			UpdateFormat(attribute);
			UpdateWidth(attribute, widthStats, scaleStats);
		}

		private static void UpdateFormat(Attribute attribute)
		{
			if (IsDecimal(attribute.DataType))
			{
				attribute.Format = "g";
			}
		}

		private static void UpdateWidth(Attribute attribute, WidthStats widthStats, ScaleStats scaleStats)
		{
			if (widthStats.MaxWidth == null || widthStats.AvgWidth == null || widthStats.StDevWidth == null)
			{
				return;
			}

			// The width covers the average plus two standard deviations, rounded up and capped at
			// the observed maximum: an average of 6.2 and a deviation of 1.5 give ceil(9.2) = 10,
			// which drops to 8 if MaxWidth is 8.
			var width = (int)Math.Min(Math.Ceiling(widthStats.AvgWidth.Value + 2 * widthStats.StDevWidth.Value), widthStats.MaxWidth.Value);
			if (IsNumeric(attribute.DataType))
			{
				// Int64, Decimal and Double each get one extra character.
				width += 1;
			}
			if (IsDecimal(attribute.DataType))
			{
				int decWidth = EstimateDecimalWidth(attribute.DataType, scaleStats);
				// A decimal width of 0 adds nothing; otherwise the fractional digits plus one
				// separator character are added, so a Decimal with width 10 and two digits becomes
				// 10 + 1 + 2 + 1 = 14.
				if (decWidth > 0)
				{
					width += decWidth + 1;
				}
			}

			attribute.Width = width;
		}

		private static int EstimateDecimalWidth(GrapeCity.DataModel.SemanticModeling.Definition.DataType type, ScaleStats stats)
		{
			if (IsDecimal(type))
			{
				if (stats.AvgScale == null || stats.StDevScale == null || stats.MaxScale == null)
				{
					return 0;
				}

				const int LimitScale = 4;
				// The number of fractional digits is the average plus two deviations, rounded up
				// and capped by MaxScale and by 4: an average of 1.5 and a deviation of 1 give
				// ceil(3.5) = 4.
				return (int)Math.Min(Math.Min(Math.Ceiling(stats.AvgScale.Value + 2 * stats.StDevScale.Value), stats.MaxScale.Value), LimitScale);
			}

			return 0;
		}

		private static bool IsNumeric(GrapeCity.DataModel.SemanticModeling.Definition.DataType type)
		{
			return type == GrapeCity.DataModel.SemanticModeling.Definition.DataType.Int64 || IsDecimal(type);
		}

		private static bool IsDecimal(GrapeCity.DataModel.SemanticModeling.Definition.DataType type)
		{
			return type == GrapeCity.DataModel.SemanticModeling.Definition.DataType.Decimal || type == GrapeCity.DataModel.SemanticModeling.Definition.DataType.Double;
		}

		private class ScaleStats
		{
			public int? MaxScale { get; private set; }
			public double? AvgScale { get; private set; }
			public double? StDevScale { get; private set; }

			/// <summary>
			/// Each statistic is read only when its key is present and is converted with the
			/// invariant culture; absent keys leave the property null.
			/// </summary>
			public ScaleStats(Item item)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}

				object val;
				if (item.StatisticalProperties.TryGetValue("MaxScale", out val))
				{
					this.MaxScale = Convert.ToInt32(val, CultureInfo.InvariantCulture);
				}
				if (item.StatisticalProperties.TryGetValue("AvgScale", out val))
				{
					this.AvgScale = Convert.ToDouble(val, CultureInfo.InvariantCulture);
				}
				if (item.StatisticalProperties.TryGetValue("StDevScale", out val))
				{
					this.StDevScale = Convert.ToDouble(val, CultureInfo.InvariantCulture);
				}
			}
		}

		private class WidthStats
		{
			public int? MaxWidth { get; private set; }
			public double? AvgWidth { get; private set; }
			public double? StDevWidth { get; private set; }

			/// <summary>
			/// Follows the same pattern as ScaleStats, for the width statistics.
			/// </summary>
			public WidthStats(Item item)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}

				object val;
				if (item.StatisticalProperties.TryGetValue("MaxWidth", out val))
				{
					this.MaxWidth = Convert.ToInt32(val, CultureInfo.InvariantCulture);
				}
				if (item.StatisticalProperties.TryGetValue("AvgWidth", out val))
				{
					this.AvgWidth = Convert.ToDouble(val, CultureInfo.InvariantCulture);
				}
				if (item.StatisticalProperties.TryGetValue("StDevWidth", out val))
				{
					this.StDevWidth = Convert.ToDouble(val, CultureInfo.InvariantCulture);
				}
			}
		}
	}
}
