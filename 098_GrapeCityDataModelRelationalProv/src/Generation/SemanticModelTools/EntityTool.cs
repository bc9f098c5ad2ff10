using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    /// <summary>
    /// A base class for tools that targets exact <see cref="Entity"/> instances.
    /// </summary>
    public abstract class EntityTool : ISemanticModelGeneratorTool
    {
        private readonly IList<Restriction<Entity>> _entities;

        /// <summary>
        /// Create an instance of an entity tool.
        /// </summary>
        protected EntityTool()
        {
            _entities = new List<Restriction<Entity>>();
        }

        /// <summary>
        /// Gets a list of restrictions <see cref="Entity"/> for this tool.
        /// If the list is empty, the tool is applicable for all available <see cref="Entity"/> objects.
        /// </summary>
        public IList<Restriction<Entity>> Entities
        {
            get
            {
                return _entities;
            }
        }

        /// <summary>
        /// Allows for iterating through all entities in all semantic model, finding exact entities and changing their state.
        /// An implementer of ISemanticModelGeneratorTool could have a reference to a settings object that customizes the way
        /// the dynamic model is optimized for use.
        /// </summary>
        /// <param name="semanticModel"></param>
        public void Run(SemanticModel semanticModel)
        {
			DiagContext.SemanticModeling.TraceVerbose("Started running {0} tool.", GetType().Name);
            // Entities are collected first so that Run can change the model's entity collection
            // without breaking this enumeration.
            var matchingEntities = new List<Entity>();
            foreach (var entity in semanticModel.Entities)
            {
                if (Matches(entity))
                {
                    matchingEntities.Add(entity);
                }
            }

            // All OnRunStarting calls finish before any Run, and every Run finishes before any
            // OnRunCompleted, so completion hooks can read results for all matching entities.
            foreach (var entity in matchingEntities)
            {
                OnRunStarting(entity);
            }

            foreach (var entity in matchingEntities)
            {
                try
                {
                    Run(entity);
                }
                catch (Exception ex)
                {
                    // A failure is logged and the loop moves on to the next entity; OnRunCompleted
                    // still runs for the entity that failed.
                    DiagContext.SemanticModeling.TraceError("The {0} generation tool failed. {1}", GetType(), ex);
                }
            }

            foreach (var entity in matchingEntities)
            {
                OnRunCompleted(entity);
            }
			DiagContext.SemanticModeling.TraceVerbose("Ended running {0} tool.", GetType().Name);
		}

		/// <summary>
		/// Defines the algorithm to execute logic on <see cref="Entity"/>. 
		/// </summary>
		/// <param name="entity">Entity to execute the logic on.</param>
		protected abstract void Run(Entity entity);

        /// <summary>
        /// Indicates the tool is starting logic execution on the given <see cref="Entity"/> instance. 
        /// </summary>
        /// <param name="entity">Entity the logic execution is about to start on.</param>
        protected virtual void OnRunStarting(Entity entity)
        {
        }

        /// <summary>
        /// Indicates the tool has just finished logic execution on the given <see cref="Entity"/> instance. 
        /// </summary>
        /// <param name="entity">Entity the logic execution has finished on.</param>
        protected virtual void OnRunCompleted(Entity entity)
        {
        }

        private bool Matches(Entity entity)
        {
            // An empty restriction list means the tool applies to every entity; otherwise matching
            // any one restriction is enough.
            if (_entities.Count == 0)
            {
                return true;
            }

            foreach (var matcher in _entities)
            {
                if (matcher.Matches(entity))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
