/*
 * Renames an entity's roles to readable singular or plural names and resolves name clashes.
 * Run(Role) names each role from its relation end and files it in _rolesByName under the new name.
 * OnRunCompleted then reworks every group whose name is shared by several fields, giving qualified
 * linguistic names and numbering until each is unique. _rolesByName is replaced in OnRunStarting,
 * which must come before Run(Role) for each entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.DataModel.SemanticModeling.Definition;
using RDef = GrapeCity.DataModel.RelationalProvider.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    public class RoleNameProvider : RoleTool
    {
        public RoleNameProvider()
        {
            this._linguisticsProvider = new DefaultLinguisticsProvider();
        }

        private ILinguisticsProvider _linguisticsProvider;
        public ILinguisticsProvider LinguisticsProvider
        {
            get { return this._linguisticsProvider; }
            set
            {
                // Null falls back to a default provider, unless the current one is already the
                // default, in which case it is kept.
                if (value == null)
                    value = this._linguisticsProvider is DefaultLinguisticsProvider ? this._linguisticsProvider : new DefaultLinguisticsProvider();
                if (this._linguisticsProvider != value)
                    this._linguisticsProvider = value;
            }
        }

        protected override void OnRunStarting(Entity entity)
        {
            _rolesByName = new Dictionary<string, List<Role>>();
        }

        protected override void Run(Role role)
        {
            var dsv = (RDef.RelationalDataSourceView)role.SemanticModel.DataSourceView;
            // The binding name selects the relation, and a binding that is not a RelationBinding
            // makes the cast throw, which RoleTool catches and traces.
            NameRole(role, dsv.Relations.Find(role.Binding.Name), ((RelationBinding)role.Binding).RelationEnd);
            List<Role> similarRoles;
            // Grouping follows NameRole, so roles are keyed by their new names.
            if (!this._rolesByName.TryGetValue(role.Name, out similarRoles))
            {
                similarRoles = new List<Role>();
                this._rolesByName.Add(role.Name, similarRoles);
            }
            similarRoles.Add(role);
        }

        protected override void OnRunCompleted(Entity entity)
        {
            var dsv = (RDef.RelationalDataSourceView)entity.SemanticModel.DataSourceView;
            foreach (KeyValuePair<string, List<Role>> kvp in _rolesByName)
            {
                // A group is reworked only when its name is on more than one field; then every
                // role in it is renamed, not just the later ones.
                if (!IsUnique(entity.Fields, kvp.Key))
                {
                    foreach (Role role in kvp.Value)
                    {
                        NameRoleLinguistics(role, dsv.Relations.Find(role.Binding.Name), ((RelationBinding)role.Binding).RelationEnd);
                        Unify(entity.Fields, role);
                    }
                }
            }
        }

        private void NameRole(Role role, RDef.Relation relation, RelationEnd relationEnd)
        {
            switch (relationEnd)
            {
                case RelationEnd.Source:
                    // A Source-end role is named after the referring table: over a source table
                    // Orders, a many-cardinality role gets the plural form and a single one the
                    // singular.
                    role.Name = IsSingleCardinality(role.Cardinality) ? this._linguisticsProvider.Singularize(this.ToFriendly(relation.SourceTable.FriendlyName)) : this._linguisticsProvider.Pluralize(this.ToFriendly(relation.SourceTable.FriendlyName));
                    break;
                case RelationEnd.Destination:
                    // A Destination-end role is named from the referring column, minus a trailing
                    // id, code or name where Canonize allows; with no columns, the destination
                    // table's name is used.
                    string canonName = this.Canonize(relation.DestinationColumns, relation.SourceColumns);
                    if (string.IsNullOrEmpty(canonName))
                        canonName = relation.DestinationTable.FriendlyName;
                    role.Name = IsSingleCardinality(role.Cardinality) ? this._linguisticsProvider.Singularize(this.ToFriendly(canonName)) : this._linguisticsProvider.Pluralize(ToFriendly(canonName));
                    break;
                default:
                    throw new InvalidEnumArgumentException(nameof(relationEnd), (int)relationEnd, typeof(RelationEnd));
            }
        }

        private void NameRoleLinguistics(Role role, RDef.Relation relation, RelationEnd relationEnd)
        {
            string canonName = Canonize(relation.DestinationColumns, relation.SourceColumns);
            // Without a column-derived name there is nothing to qualify with, so the role keeps
            // its name and Unify alone numbers it.
            if (string.IsNullOrEmpty(canonName))
                return;
            switch (relationEnd)
            {
                case RelationEnd.Source:
                    string referringName = ToFriendly(canonName);
                    // Source-end names read "<source table> (<referring column>)", such as "Orders
                    // (Customer)" when the column canonizes to Customer.
                    role.Linguistics = new Linguistics()
                    {
                        SingularName = string.Format("{0} ({1})", _linguisticsProvider.Singularize(this.ToFriendly(relation.SourceTable.FriendlyName)), referringName),
                        PluralName = string.Format("{0} ({1})", _linguisticsProvider.Pluralize(this.ToFriendly(relation.SourceTable.FriendlyName)), referringName),
                    };
                    break;
                case RelationEnd.Destination:
                    referringName = ToFriendly(canonName);
                    // Destination-end names put the referring column first and the destination
                    // table in parentheses, such as "Customer (Customers)".
                    role.Linguistics = new Linguistics()
                    {
                        SingularName = string.Format("{0} ({1})", this._linguisticsProvider.Singularize(referringName), this.ToFriendly(relation.DestinationTable.FriendlyName)),
                        PluralName = string.Format("{0} ({1})", _linguisticsProvider.Pluralize(referringName), this.ToFriendly(relation.DestinationTable.FriendlyName)),
                    };
                    break;
                default:
                    throw new InvalidEnumArgumentException(nameof(relationEnd), (int)relationEnd, typeof(RelationEnd));
            }
            // The final name is chosen by cardinality, using the same rule as NameRole.
            role.Name = IsSingleCardinality(role.Cardinality) ? role.Linguistics.SingularName : role.Linguistics.PluralName;
        }

        private string ToFriendly(string suggestedName)
        {
            return string.Join(" ", this._linguisticsProvider.Split(suggestedName));
        }

        private static bool IsSingleCardinality(Cardinality cardinality)
        {
            switch (cardinality)
            {
                case Cardinality.One:
                case Cardinality.ZeroOrOne:
                    return true;
                case Cardinality.Many:
                case Cardinality.ZeroOrMany:
                    return false;
            }
            throw new InvalidEnumArgumentException(nameof(cardinality), (int)cardinality, typeof(Cardinality));
        }

        private readonly static List<string> CanonlessEnds = new List<string>() { "id", "code", "name" };

        /// <summary>
        /// Only the first column of each side is compared. The suffix is dropped only when the
        /// source name has more than one token, its last token is id, code or name in any case, and
        /// the destination's last token is exactly equal. For example, tokens Customer, ID against
        /// ID give the source name with the length of "ID" cut off the end. Otherwise the whole
        /// source name is returned, or an empty string when either side has no columns.
        /// </summary>
        private string Canonize(IEnumerable<RDef.Column> destinationEnds, IEnumerable<RDef.Column> sourceEnds)
        {
            var destinationEndsEnumerator = destinationEnds.GetEnumerator();
            var sourceEndsEnumerator = sourceEnds.GetEnumerator();
            if (destinationEndsEnumerator.MoveNext() && sourceEndsEnumerator.MoveNext())
            {
                string destinationEndName = destinationEndsEnumerator.Current.FriendlyName;
                string sourceEndName = sourceEndsEnumerator.Current.FriendlyName;
                string[] destTokens = this._linguisticsProvider.Split(destinationEndName);
                string[] srcTokens = this._linguisticsProvider.Split(sourceEndName);
                if (srcTokens.Length > 1)
                {
                    string lastDestToken = destTokens[destTokens.Length - 1];
                    string lastSrcToken = srcTokens[srcTokens.Length - 1];
                    if (CanonlessEnds.Contains(lastSrcToken.ToLower()))
                    {
                        string canonName = sourceEndName.Substring(0, sourceEndName.Length - lastSrcToken.Length);
                        if (lastDestToken == lastSrcToken)
                            return canonName;
                    }
                }
                return sourceEndName;
            }
            return string.Empty;
        }

        private Dictionary<string, List<Role>> _rolesByName;

        /// <summary>
        /// True when no field other than the one Find returns has the name.
        /// </summary>
        private static bool IsUnique(FieldCollection fields, string name)
        {
            Field field = fields.Find(name);
            foreach (Field item in fields)
            {
                if (field != item && name == item.Name)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each try starts again from the original name, so clashes give "Orders 1", then "Orders
        /// 2", never "Orders 1 2"; only this role is renamed.
        /// </summary>
        private static void Unify(FieldCollection fields, BindableItem role)
        {
            string baseName = role.Name;
            int index = 1;
            while (!IsUnique(fields, role.Name))
            {
                role.Name = baseName + " " + index;
                ++index;
            }
        }
    }
}
