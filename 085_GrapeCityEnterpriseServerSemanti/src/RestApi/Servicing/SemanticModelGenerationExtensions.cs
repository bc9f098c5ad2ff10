/*
 * Narrows an already configured semantic model generator by attaching a caller-supplied predicate
 * to each of its tools of the matching kind. Each method wraps the predicate in one private
 * restriction object and adds that same instance to every EntityTool, RoleTool or AttributeTool
 * currently in Tools. They must therefore be called after the tools are in place; tools added
 * later get no restriction.
 */
using System;
using GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "GeneratorFactory.cs")]
    internal static class SemanticModelGenerationExtensions
    {
        /// <summary>
        /// A null restriction throws from the FuncRestriction constructor even when no tool
        /// matches; tools of other types are left untouched.
        /// </summary>
        public static void RestrictEntities(this ISemanticModelGenerator generator, Func<Entity, bool> restriction)
        {
            var funcRestriction = new FuncRestriction<Entity>(restriction);
            foreach (var tool in generator.Tools)
            {
                var entityTool = tool as EntityTool;
                if (entityTool != null)
                {
                    entityTool.Entities.Add(funcRestriction);
                }
            }
        }

        public static void RestrictRoles(this ISemanticModelGenerator generator, Func<Role, bool> restriction)
        {
            var funcRestriction = new FuncRestriction<Role>(restriction);
            foreach (var tool in generator.Tools)
            {
                var roleTool = tool as RoleTool;
                if (roleTool != null)
                {
                    roleTool.Roles.Add(funcRestriction);
                }
            }
        }

        public static void RestrictAttributes(this ISemanticModelGenerator generator, Func<Attribute, bool> restriction)
        {
            var funcRestriction = new FuncRestriction<Attribute>(restriction);
            foreach (var tool in generator.Tools)
            {
                var attributeTool = tool as AttributeTool;
                if (attributeTool != null)
                {
                    attributeTool.Attributes.Add(funcRestriction);
                }
            }
        }

        /// <summary>
        /// Adapts a delegate to the Restriction base type; Matches simply forwards the target to
        /// the delegate and returns its answer.
        /// </summary>
        private sealed class FuncRestriction<TTarget> : Restriction<TTarget>
        {
            public FuncRestriction(Func<TTarget, bool> restriction)
            {
                if (restriction == null)
                    throw new ArgumentNullException(nameof(restriction));

                _restriction = restriction;
            }

            private readonly Func<TTarget, bool> _restriction;

            public override bool Matches(TTarget target)
            {
                return _restriction(target);
            }
        }
    }
}
