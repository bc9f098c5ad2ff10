using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// This tool gives entities friendly, singular and unique names and friendly, plural collection names.
	/// </summary>
	public class EntityNameProvider : EntityTool
	{
		private ILinguisticsProvider _linguisticsProvider;

		public EntityNameProvider()
		{
			_linguisticsProvider = new DefaultLinguisticsProvider();
		}

		/// <summary>
		/// Represents the provider of linguistics services, e.g. singular/plural forms, entity names unification.
		/// </summary>
		public ILinguisticsProvider LinguisticsProvider
		{
			get
			{
				return _linguisticsProvider;
			}
			set
			{
				// Setting null restores a default provider. If the current one is already the
				// default, it is kept.
				if (value == null)
				{
					if (!(_linguisticsProvider is DefaultLinguisticsProvider))
					{
						value = new DefaultLinguisticsProvider();
					}
					else
					{
						value = _linguisticsProvider;
					}
				}

				if (_linguisticsProvider != value)
				{
					_linguisticsProvider = value;
				}
			}
		}

		protected override void Run(Entity entity)
		{
			var entities = new List<Entity>(entity.SemanticModel.Entities);
			// The entity itself is left out so that its current name never clashes with itself.
			entities.Remove(entity);
			entity.Name = Unify(entities, LinguisticsProvider.Singularize(ToFriendly(entity.Name)));
			// Collection names are made plural but are not checked for uniqueness.
			entity.CollectionName = LinguisticsProvider.Pluralize(ToFriendly(entity.CollectionName));
		}

		private static string Unify(IEnumerable<Entity> entities, string suggestedName)
		{
			string unifiedName = suggestedName;
			int count = 1;
			// Candidate names are tried in order: "Customer", then "Customer 1", "Customer 2",
			// until no other entity uses the name.
			while (Contains(entities, unifiedName))
			{
				unifiedName = suggestedName + " " + count.ToString();
				count++;
			}

			return unifiedName;
		}

		private static bool Contains(IEnumerable<Entity> entities, string name)
		{
			foreach (var entity in entities)
			{
				if (name == entity.Name)
				{
					return true;
				}
			}

			return false;
		}

		private string ToFriendly(string suggestedName)
		{
			return string.Join(" ", LinguisticsProvider.Split(suggestedName));
		}
	}
}
