/*
 * Builds the SQL text of a join condition between two tables from paired field lists. Names pass
 * through the injected formatter. Non-nullable pairs become equality tests. With nullable pairs,
 * the condition becomes an OR of every combination in which each pair is either equal or both
 * NULL.
 */
using System;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
	internal class TableJointer
	{
		/// <summary>
		/// Applied to every table and field name before it is written into the condition.
		/// </summary>
		private Func<string, string> _format;

		internal TableJointer(Func<string, string> format)
		{
			_format = format;
		}

		/// <summary>
		/// Pairs fields by index: ["a","b"] with ["x","y"] gives "(a = x) and (b = y)". jFields
		/// needs at least mFields.Length entries, and empty input gives an empty builder.
		/// </summary>
		internal StringBuilder NoNullFormatedCondition(string[] mFields, string[] jFields)
		{
			StringBuilder result = new StringBuilder();
			for (var i = 0; i < mFields.Length; i++)
			{
				var jField = jFields[i];
				var mField = mFields[i];
				if (i > 0)
				{
					result.Append(" and ");
				}
				result.Append("(" + mField + " = " + jField + ")");
			}
			return result;
		}

		internal StringBuilder NoNullCondition(string mainTable, string[] mFields, string joinTable, string[] jFields)
		{
			var mainTableName = _format(mainTable);
			var joinTableName = _format(joinTable);
			// Each field becomes "(" + table + "." + field + ")", with both names formatted.
			var mFormated=mFields.Select(fiedldsName=>"(" + mainTableName + "." + _format(fiedldsName) + ")");
			var jFormated = jFields.Select((fiedldsName) => "(" + joinTableName + "." + _format(fiedldsName) + ")");
			return  NoNullFormatedCondition(mFormated.ToArray(), jFormated.ToArray());
		}

		/// <summary>
		/// Each pair becomes "(M.f IS NULL AND J.g IS NULL)", and pairs are joined with " and ".
		/// </summary>
		private StringBuilder NullCondition(string mainTable, string[] mFields, string joinTable, string[] jFields)
		{
			string fMainTableName, fJoinTableName;
			fMainTableName = _format(mainTable);
			fJoinTableName = _format(joinTable);
			StringBuilder result = new StringBuilder();
			for (var i = 0; i < mFields.Length; i++)
			{
				var jField = jFields[i];
				var mField = mFields[i];
				if (i > 0)
				{
					result.Append(" and ");
				}
				result.Append("(" + fMainTableName + "." + _format(mField) + " IS NULL AND " + fJoinTableName + "." + _format(jField) + " IS NULL)");
			}
			return result;
		}

		internal StringBuilder NullableCondition(string mainTable, string[] mNullableFields, string joinTable, string[] joinNullableFields)
		{
			return NullableCondition(mainTable, new string[] { }, mNullableFields, joinTable, new string[] { }, joinNullableFields);
		}

		/// <summary>
		/// Bit i of the counter picks whether nullable pair i is tested by equality (0) or as both
		/// NULL (1). Non-nullable pairs are ANDed into every branch. One nullable pair gives two
		/// branches, "equal" OR "both NULL"; three give eight.
		/// </summary>
		internal StringBuilder NullableCondition(string mainTable, string[] mNoNullFields, string[] mNullableFields, string joinTable, string[] jNoNullFields, string[] joinNullableFields)
		{
			var condition1 = NoNullCondition(mainTable, mNoNullFields, joinTable, jNoNullFields);
			StringBuilder result = new StringBuilder("( ");
			// 2 to the power of the nullable count; zero nullable fields gives one branch.
			var count = Convert.ToInt32(Math.Pow(2, mNullableFields.Length));
			for (int Bit = 0; Bit < count; Bit++)
			{
			    Func<string, int, KeyBit> makeBit = (key, index) =>
			    {
			        var mask = (1 << index);
			        var iNullable = ((mask & Bit) == mask);
			        return new KeyBit(key, iNullable);
			    };
                var main = mNullableFields.Select(makeBit).ToList();
				// Enumerated lazily, but only within this iteration, so it sees the current Bit.
				// Join field i uses the same bit as main field i.
				var join = joinNullableFields.Select(makeBit);
				var mainNoNullable =main.Where(k => !k.Nullable);
					
				var joinNoNullable = join.Where(k => !k.Nullable);
					
				var condition2 = NoNullCondition(mainTable, mainNoNullable.Select(k => k.Key).ToArray(), joinTable, joinNoNullable.Select(k => k.Key).ToArray());
				var mainNullable = main.Where(k => k.Nullable);


				var joinNullable = join.Where(k => k.Nullable);

				var condition3 =NullCondition(mainTable, mainNullable.Select(k=>k.Key).ToArray(), joinTable, joinNullable.Select(k=>k.Key).ToArray());
				var condition = CombinateLineCondition(condition1, condition2, condition3);
			    if (Bit > 0)
			    {
			        result.AppendLine();
			        result.AppendLine(" or ");
			    }
			    result.Append(string.Format("({0})", condition));
			}
			result.Append(" )");
			return result;
		}
		/// <summary>
		/// Joins the non-empty parts with " and ", so an empty part adds no stray connector.
		/// </summary>
		private StringBuilder CombinateLineCondition(StringBuilder condition1, StringBuilder condition2, StringBuilder condition3)
		{
			StringBuilder result = new StringBuilder();
			result.Append(condition1);
			if (condition2.Length > 0)
			{
				if (result.Length > 0)
				{
					result.Append(" and ");
				}
				result.Append(condition2);
			}
			if (condition3.Length > 0)
			{
				if (result.Length > 0)
				{
					result.Append(" and ");
				}
				result.Append(condition3);
			}
			return result;
		}

		/// <summary>
		/// A field name paired with whether this combination tests it as both NULL instead of
		/// equal.
		/// </summary>
		internal struct KeyBit
		{
		    internal readonly string Key;
			internal readonly bool Nullable;

			internal KeyBit(string key, bool nullable)
			{
				Key = key;
				Nullable = nullable;
			}
		}
	}
}
