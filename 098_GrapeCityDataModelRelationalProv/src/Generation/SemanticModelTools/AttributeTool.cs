/*
 * Base class for tools that act on single attributes. The entity-level Run walks the entity's
 * attributes and keeps those that pass the Attributes restrictions. An empty list passes every
 * attribute; otherwise any one matching restriction is enough. Run then hands each kept attribute
 * to the abstract per-attribute Run. A failure on one attribute is traced, and the loop moves on
 * to the next.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools {
	using Definition = GrapeCity.DataModel.SemanticModeling.Definition;

	public abstract class AttributeTool : EntityTool {
		#region Fields

		private readonly IList<Restriction<Definition.Attribute>> _attributes;

		#endregion

		#region Construction

		protected AttributeTool()
			: base() {
			_attributes = new List<Restriction<Definition.Attribute>>();
		}

		#endregion

		#region Properties

		public IList<Restriction<Definition.Attribute>> Attributes {
			get {
				return _attributes;
			}
		}

		#endregion

		#region Protected Members

		protected abstract void Run(Definition.Attribute attribute);

		protected override void Run(Definition.Entity entity) {
			foreach (Definition.Attribute attribute in entity.Attributes) {
				if (!Matches(attribute)) {
					continue;
				}
				try {
					Run(attribute);
				} catch (Exception ex) {
					// The trace gives the concrete tool type and the exception, so one bad
					// attribute does not stop the others.
					DiagContext.SemanticModeling.TraceError("The {0} generation tool failed. {1}", GetType(), ex);
				}
			}
		}
		#endregion

		#region Private Constructions

		/// <summary>
		/// The restrictions are combined with OR, and an empty list matches every attribute.
		/// </summary>
		private bool Matches(Definition.Attribute attribute) {
			if (_attributes.Count == 0) {
				return true;
			}
			foreach (Restriction<Definition.Attribute> restriction in _attributes) {
				if (restriction.Matches(attribute)) {
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
