using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool identifies the attributes that can be used as default detail attributes, the following are the
	/// criteria to select default detail attributes of an entity:
	/// <list type="bullet">
	/// <item>Column should not be nullable</item>
	/// <item>Column name should match the following patterns: Name, Desc, Descr, Descrip, Description</item>
	/// <item>Column name should not match the following patterns: Addr, Address, Fax, Postal, PostalCode, ModifiedDate, Zip, ZipCode, Password</item>
	/// <item>The default detail attributes of the entities referenced through many-to-one roles
	/// are added to this entity's default detail attributes.</item>
	/// </list>
	/// </summary>
	public class DefaultDetailAttributeBuilder : AttributeReferenceCollectionBuilder
	{
		private const int DefaulDesiredCount = 3;
		private const string DesiredNames = ".*(Name|Desc|Descr|Descrip|Description).*";
		private const string NonDesiredNames = ".*(Addr|Address|Fax|Postal|PostalCode|ModifiedDate|Zip|ZipCode|Password).*";

		public DefaultDetailAttributeBuilder()
		{
			DesiredCount = DefaulDesiredCount;

			// Scores add up across scorers, so a nullable string column matching the desired
			// pattern gets -5 + 10 + 10 plus its uniqueness score.
			Scorers.Add(new AttributeEqualScorer { Property = "Nullable", Value = true, EqualScore = -5 });
			Scorers.Add(new ColumnUniquenessScorer());
			Scorers.Add(new DataTypeScorer()
			{
				GuidScore = -1000,
				NumericScore = -15,
				IntegerScore = -10,
				StringScore = 10,
				BlobScore = -1000
			});
			Scorers.Add(new ColumnRegexScorer { Property = "FriendlyName", Pattern = DesiredNames, MatchScore = 10 });
			// FriendlyName can match both patterns, for example "AddressName", giving +10 and -50.
			Scorers.Add(new ColumnRegexScorer { Property = "FriendlyName", Pattern = NonDesiredNames, MatchScore = -50 });
		}

		protected override void Populate(Entity entity, ICollection<AttributeReference> attributes)
		{
			foreach (var attr in attributes)
			{
				entity.DefaultDetailAttributes.Add(attr);
			}
		}

		/// <summary>
		/// Iterate each relationship, adding default detail attributes of the related entity.
		/// </summary>
		/// <param name="entity"></param>
		protected override void OnRunCompleted(Entity entity)
		{
			//Populate DefaultDetailAttributes based on the role and other related entity's default detail attributes
			var detailAttributeReferences = new List<AttributeReference>();
			// Runs after every matching entity has had Run, so related entities already hold their
			// own detail attributes.
			foreach (var role in entity.Roles)
			{
				if (role.Cardinality != Cardinality.ManyToOne)
				{
					continue;
				}

				foreach (var relatedEntityReference in role.RelatedEntity.DefaultDetailAttributes)
				{
					// Only direct attributes of the related entity are copied, so references never
					// chain more than one role deep.
					if (relatedEntityReference.Path.Count == 0)
					{
						var attributeReference = new AttributeReference(relatedEntityReference.Attribute );
						attributeReference.Path.Add(new RolePathItem(role));
						detailAttributeReferences.Add(attributeReference);
					}
				}
			}
			// References are gathered first and added afterwards, so the collection is not changed
			// while roles are being read.
			foreach (var newReference in detailAttributeReferences)
			{
				entity.DefaultDetailAttributes.Add(newReference);
			}
		}
	}
}
