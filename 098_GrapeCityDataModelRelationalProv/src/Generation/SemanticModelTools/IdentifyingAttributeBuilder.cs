using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool identifies the attributes that can be used as idenfiying attributes. The follwoing are the
	/// criteria to select identifying attributes of an entity:
	/// <list type="bullet">
	/// <item>Column should not be nullable</item>
	/// <item>Column name should match the following patterns: Name, Desc, Descr, Descrip, Description</item>
	/// <item>Column name should not match the following patterns: Addr, Address, Fax, Postal, PostalCode, ModifiedDate, Zip, ZipCode, Password</item>
	/// </list>
	/// If no attribute qualifies, the best scored attribute is taken.
	/// </summary>
	public class IdentifyingAttributeBuilder : AttributeReferenceCollectionBuilder
	{
		private const string DesiredNames = ".*(Name|Desc|Descr|Descrip|Description).*";
		private const string NonDesiredNames = ".*(Addr|Address|Fax|Postal|PostalCode|ModifiedDate|Zip|ZipCode|Password).*";

		public IdentifyingAttributeBuilder()
		{
			Scorers.Add(new AttributeEqualScorer { Property = "Nullable", Value = true, EqualScore = -5 });
			Scorers.Add(new ColumnUniquenessScorer());
			Scorers.Add(new DataTypeScorer()
			{
				GuidScore = -100,
				NumericScore = -70,
				IntegerScore = -10,
				StringScore = 10,
				BlobScore = -1000
			});
			Scorers.Add(new ColumnRegexScorer { Property = "FriendlyName", Pattern = DesiredNames, MatchScore = 10 });
			Scorers.Add(new ColumnRegexScorer { Property = "FriendlyName", Pattern = NonDesiredNames, MatchScore = -50 });
		}

		protected override ICollection<AttributeReference> CollectAttributeReferences(IDictionary<int, IList<Attribute>> scoredAttributes, Func<Attribute, bool> skipFunc)
		{
			var result = base.CollectAttributeReferences(scoredAttributes, skipFunc);
			// When every attribute is skipped, the collection runs again with nothing skipped and
			// keeps only the first result, so an entity always gets at least one identifying
			// attribute if it has any attributes.
			if (result.Count == 0)
			{
				result = base.CollectAttributeReferences(scoredAttributes, delegate { return false; }).Take(1).ToArray();
			}
            return result;
		}

		protected override void Populate(Entity entity, ICollection<AttributeReference> attributes)
		{
			foreach (var attr in attributes)
			{
				entity.IdentifyingAttributes.Add(attr);
			}
		}

		/// <summary>
		/// Marks the identifying attributes with the name contextual name, then iterates the many-to-one
		/// relationships and adds the identifying attributes of the related entities to this entity's
		/// identifying attributes.
		/// </summary>
		/// <param name="entity"></param>
		protected override void OnRunCompleted(Entity entity)
		{
			// Only references present at this point get the Name contextual name; references added
			// below from related entities keep theirs.
			foreach (var attr in entity.IdentifyingAttributes)
			{
				attr.Attribute.ContextualName = AttributeContextualName.Name;
			}

			//Populate IdentifyingAttributes based on the role and other related entity's identifying attributes
			var detailAttributeReferences = new List<AttributeReference>();
			foreach (var role in entity.Roles)
			{
				if (role.Cardinality != Cardinality.ManyToOne)
				{
					continue;
				}

				// Reads the related entities' lists after all Populate calls have finished, but
				// which entities have already got their inherited references depends on the order
				// of entities.
				foreach (var relatedEntityReference in role.RelatedEntity.IdentifyingAttributes)
				{
					if (relatedEntityReference.Path.Count == 0)
					{
						var attributeReference = new AttributeReference(relatedEntityReference.Attribute );
						attributeReference.Path.Add(new RolePathItem(role));
						detailAttributeReferences.Add(attributeReference);
					}
				}
			}
			foreach (var newReference in detailAttributeReferences)
			{
				entity.IdentifyingAttributes.Add(newReference);
			}
		}
	}
}
