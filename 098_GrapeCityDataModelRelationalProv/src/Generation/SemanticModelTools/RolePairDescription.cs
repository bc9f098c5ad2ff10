/*
 * Holds a source entity and binding and a destination entity and binding as one description unit;
 * all four are required and cannot change after construction.
 */
using System;

using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    public sealed class RolePairDescription : ISemanticModelUnitDescription
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and never null afterwards.
        /// </summary>
        private readonly Entity _sourceEntity;
        private readonly Entity _destinationEntity;
        private readonly Binding _sourceBinding;
        private readonly Binding _destinationBinding;

        #endregion

        #region Constructors

        public RolePairDescription(Entity sourceEntity, Binding sourceBinding, Entity destinationEntity, Binding destinationBinding)
        {
            // Checks run in the order source entity, destination entity, source binding,
            // destination binding, so when several arguments are null the exception names the
            // first of these.
            if (sourceEntity == null)
            {
                throw new ArgumentNullException("sourceEntity");
            }

            if (destinationEntity == null)
            {
                throw new ArgumentNullException("destinationEntity");
            }

            if (sourceBinding == null)
            {
                throw new ArgumentNullException("sourceBinding");
            }

            if (destinationBinding == null)
            {
                throw new ArgumentNullException("destinationBinding");
            }

            _sourceEntity = sourceEntity;
            _destinationEntity = destinationEntity;
            _sourceBinding = sourceBinding;
            _destinationBinding = destinationBinding;
        }

        #endregion

        #region ISemanticModelUnitDescription members

        public Entity SourceEntity
        {
            get { return _sourceEntity; }
        }

        public Entity DestinationEntity
        {
            get { return _destinationEntity; }
        }

        public Binding SourceBinding
        {
            get { return _sourceBinding; }
        }

        public Binding DestinationBinding
        {
            get { return _destinationBinding; }
        }

        public Binding[] Bindings
        {
            // The source binding always comes first and the destination second, in a new array
            // built on each read.
            get { return new[] { _sourceBinding, _destinationBinding }; }
        }

        #endregion
    }
}
