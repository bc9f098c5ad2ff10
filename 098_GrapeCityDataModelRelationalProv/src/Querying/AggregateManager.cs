/*
 * Keeps a table that maps each composite aggregate name to the simple aggregate names it splits
 * into. Derived classes fill the table through AddSplitRule. Callers then test names with
 * IsAggregate and expand them with Split, and both look up the same table.
 */
using System;
using System.Collections;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
	internal abstract class AggregateManager
	{
		protected AggregateManager()
		{
		}

		public IEnumerable AggregateNames
		{
			get { return _aggregateSplitRules.Keys; }
		}

		/// <summary>
		/// Registers one rule. Adding a name that is already present makes Hashtable.Add throw
		/// ArgumentException, so each name has at most one rule. The array is stored as given,
		/// without a copy.
		/// </summary>
		protected void AddSplitRule(string aggregateName, string[] simpleAggregateNames)
		{
			if (aggregateName == null)
			{
				throw new ArgumentNullException("aggregateName");
			}
			if (aggregateName.Length == 0)
			{
				throw new ArgumentOutOfRangeException("aggregateName", "An empty string is not a valid name for an aggregate.");
			}
			if (simpleAggregateNames == null)
			{
				throw new ArgumentNullException("simpleAggregateNames");
			}
			if (simpleAggregateNames.Length == 0)
			{
				throw new ArgumentOutOfRangeException("simpleAggregateNames", "Aggregate must be splitted at least into one simple aggregate function.");
			}

			_aggregateSplitRules.Add(aggregateName, simpleAggregateNames);
		}

		public string[] Split(string aggregateName)
		{
			if (aggregateName == null)
			{
				throw new ArgumentNullException("aggregateName");
			}
			if (aggregateName.Length == 0)
			{
				throw new ArgumentOutOfRangeException("aggregateName", "An empty string is not a valid name for an aggregate.");
			}

			// For a name with no rule this returns null. Otherwise it returns the same array that
			// was passed to AddSplitRule, so changing that array changes the rule.
			return (string[])_aggregateSplitRules[aggregateName];
		}

		public bool IsAggregate(string functionName)
		{
			if (functionName == null)
			{
				throw new ArgumentNullException("functionName");
			}
			if (functionName.Length == 0)
			{
				throw new ArgumentOutOfRangeException("functionName", "An empty string is not a valid name for a function.");
			}

			return _aggregateSplitRules.ContainsKey(functionName);
		}

		private readonly Hashtable _aggregateSplitRules = new Hashtable();
	}
}
