/*
 * Base for tools that act on each role of an entity. Run(Entity) sends every role that passes the
 * Roles restrictions to the abstract Run(Role), and catches and traces any exception so that one
 * failing role does not stop the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using RDef = GrapeCity.DataModel.RelationalProvider.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    public abstract class RoleTool: EntityTool
    {
        private readonly IList<Restriction<Role>> _roles;

        protected RoleTool()
        {
            _roles = new List<Restriction<Role>>();
        }

        public IList<Restriction<Role>> Roles
        {
            get { return _roles; }
        }

        protected override void Run(Entity entity)
        {
            foreach (Role role in entity.Roles)
            {
                if (Matches(role))
                {
                    try
                    {
                        Run(role);
                    }
                    catch(Exception ex)
                    {
                        // The exception is traced and not rethrown, so a role left half-processed
                        // stays as it is.
                        SemanticModeling.Diagnostics.DiagContext.SemanticModeling.TraceError("The {0} generation tool failed. {1}", GetType(), ex);
                    }
                }
            }
        }

        protected abstract void Run(Role role);

        /// <summary>
        /// An empty restriction list lets every role through; otherwise a role must match at least
        /// one restriction.
        /// </summary>
        private bool Matches(Role role)
        {
            if (_roles.Count == 0)
                return true;
            foreach (Restriction<Role> restriction in _roles)
            {
                if (restriction.Matches(role))
                    return true;
            }
            return false;
        }
    }
}
