/*
 * Keeps a table from each aggregate name to the simpler aggregates it splits into. It answers
 * whether a name is an aggregate and what that name splits into. The static constructor creates
 * one shared SqlAggregateManager, so the first use of Instnace fills the table. Subclasses can add
 * rules only through AddSplitRule.
 */
using System;
using System.Collections;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition
{
    public abstract class AggregateManager
    {
        private static AggregateManager _instance;

        static AggregateManager()
        {
            _instance = new SqlAggregateManager();
        }

        /// <summary>
        /// Hashtable keys compare case-sensitively, so Sum and sum are different names. The values
        /// are string arrays.
        /// </summary>
        private readonly Hashtable _aggregateSplitRules = new Hashtable();

        protected AggregateManager() { }

        public static AggregateManager Instnace => _instance;

        /// <summary>
        /// Returns the live key collection, in no set order.
        /// </summary>
        public IEnumerable AggregateNames
        {
            get { return _aggregateSplitRules.Keys; }
        }

        protected void AddSplitRule(string aggregateName, string[] simpleAggregateNames)
        {
            if (aggregateName == null)
            {
                throw new ArgumentNullException("aggregateName");
            }
            if (aggregateName.Length == 0)
            {
                throw new ArgumentOutOfRangeException("aggregateName",
                    "An empty string is not a valid name for an aggregate.");
            }
            if (simpleAggregateNames == null)
            {
                throw new ArgumentNullException("simpleAggregateNames");
            }
            if (simpleAggregateNames.Length == 0)
            {
                throw new ArgumentOutOfRangeException("simpleAggregateNames",
                    "Aggregate must be splitted at least into one simple aggregate function.");
            }
            // Hashtable.Add throws ArgumentException when a name is already registered, so each
            // aggregate gets exactly one rule.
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
                throw new ArgumentOutOfRangeException("aggregateName",
                    "An empty string is not a valid name for an aggregate.");
            }
            // An unregistered name returns null rather than throwing. With the SqlAggregateManager
            // rules, Split("Avg") returns { "Sum", "Count" }.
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
                throw new ArgumentOutOfRangeException("functionName",
                    "An empty string is not a valid name for a function.");
            }
            // True only for registered names: Avg is true, while Average and avg are false.
            return _aggregateSplitRules.ContainsKey(functionName);
        }
    }
}
