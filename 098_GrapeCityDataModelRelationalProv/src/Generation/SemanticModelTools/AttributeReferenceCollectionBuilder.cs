/*
 * Picks a top-scoring subset of an entity's bound attributes and passes it to a subclass through
 * Populate. Run finds the bound table and sums each attribute's score over every registered
 * scorer. It groups the attributes by score, highest first, and then takes whole groups of
 * non-skipped attributes until the count budget runs out. Scorers must be added before Run. With
 * none, every attribute scores 0 and all of them form a single group.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.RelationalProvider.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools {
	using Definition = GrapeCity.DataModel.SemanticModeling.Definition;

	public abstract class AttributeReferenceCollectionBuilder : EntityTool {

		#region Consts

		/// <summary>
		/// DesiredCount is the starting budget. DesiredScore is the threshold that can enlarge the
		/// budget while groups are walked.
		/// </summary>
		private const int DefaulDesiredScore = 110;
		private const int DefaulDesiredCount = 1;

		#endregion
		#region Fields

		private int _desiredScore;
		private int _desiredCount;
		private readonly ICollection<AttributeScorer> _scorers;

		#endregion

		#region Construction

		protected AttributeReferenceCollectionBuilder()
			: base() {
			_desiredScore = DefaulDesiredScore;
			_desiredCount = DefaulDesiredCount;
			_scorers = new List<AttributeScorer>();
		}

		#endregion

		#region Properties

		public int DesiredScore {
			get {
				return _desiredScore;
			}
			set {
				_desiredScore = value;
			}
		}

		public int DesiredCount {
			get {
				return _desiredCount;
			}
			set {
				_desiredCount = value;
			}
		}

		internal ICollection<AttributeScorer> Scorers {
			get {
				return _scorers;
			}
		}

		#endregion

		#region Protected Members

		protected override void Run(Definition.Entity entity) {
			var table = ((RelationalDataSourceView)entity.SemanticModel.DataSourceView).Tables.Find(entity.Binding.Name);
			var scored = CalculateScores(entity, table);

			var aggregateAttributes = CollectAttributeReferences(scored, SkipAttribute);
			Populate(entity, aggregateAttributes);
		}

		protected abstract void Populate(Definition.Entity entity, ICollection<Definition.AttributeReference> attributes);

		protected virtual ICollection<Definition.AttributeReference> CollectAttributeReferences(
			IDictionary<int, IList<Definition.Attribute>> scoredAttributes,
			Func<Definition.Attribute, bool> skipFunc) {

			int count = DesiredCount;
			int desiredScore = DesiredScore;
			var result = new List<Definition.AttributeReference>();
			foreach (var scored in scoredAttributes) {
				// The budget is checked only between groups, so a group is always taken whole. For
				// example, with DesiredCount 1 and three visible attributes in the top group, all
				// three are added.
				if (count <= 0) {
					break;
				}

				bool addedAttribiteWithKey = false;
				foreach (var attribute in scored.Value) {
					if (skipFunc(attribute)) {
						continue;
					}
					addedAttribiteWithKey = true;
					--count;
					result.Add(new Definition.AttributeReference(attribute));
				}
				if (addedAttribiteWithKey) {
					// The condition uses the DesiredScore property, while the increment uses the
					// local value that follows each group. For example, with the defaults and a
					// top key of 50: 50 × ln 110 ≈ 235, which is more than 110. The count then
					// grows by (int)(ln 60 × ln 2.2) ≈ (int)3.2 = 3. After that, desiredScore
					// becomes 50.
					if (scored.Key * Math.Log(DesiredScore) > DesiredScore) {
						count += (int)(Math.Log(Math.Abs(desiredScore - scored.Key)) * Math.Log((double)desiredScore / scored.Key));
					}
					desiredScore = scored.Key;
				}
			}

			return result;
		}

		/// <summary>
		/// The column lookup runs only when both the attribute and its entity are bound. Hidden or
		/// BLOB attributes are never selected.
		/// </summary>
		protected virtual bool SkipAttribute(Definition.Attribute attribute) {
			bool isBLOB = false;
			if (attribute.Binding != null && attribute.Entity.Binding != null) {
				isBLOB = ((RelationalDataSourceView)attribute.SemanticModel.DataSourceView)
					.Tables.Find(attribute.Entity.Binding.Name)
					.Columns.Find(attribute.Binding.Name).IsBlob;
			}

			return attribute.Hidden || isBLOB;
		}
		#endregion

		#region Private Functions

		/// <summary>
		/// ReverseComparer makes the sorted dictionary enumerate the highest score first.
		/// Attributes without a binding are left out entirely.
		/// </summary>
		private IDictionary<int, IList<Definition.Attribute>> CalculateScores(Definition.Entity entity, Table table) {
			SortedDictionary<int, IList<Definition.Attribute>> result = new SortedDictionary<int, IList<Definition.Attribute>>(
				new ReverseComparer());
			foreach (Definition.Attribute attribute in entity.Attributes) {
				if (attribute.Binding == null) {
					continue;
				}
				var column = table.Columns.Find(attribute.Binding.Name);
				int score = GetScore(attribute, column);

				IList<Definition.Attribute> sameScoreAttributes;
				if (!result.TryGetValue(score, out sameScoreAttributes)) {
					sameScoreAttributes = new List<Definition.Attribute>();
					result.Add(score, sameScoreAttributes);
				}
				sameScoreAttributes.Add(attribute);
			}

			return result;
		}

		/// <summary>
		/// The total is the plain sum of every scorer's result, with no weighting.
		/// </summary>
		private int GetScore(Definition.Attribute attribute, Column column) {
			int result = 0;
			foreach (AttributeScorer scorer in _scorers) {
				result += scorer.Score(attribute, column);
			}
			return result;
		}

		#endregion

		#region Nested Types

		private class ReverseComparer : IComparer<int> {
			public int Compare(int x, int y) {
				return y.CompareTo(x);
			}
		}
		#endregion
	}
}
