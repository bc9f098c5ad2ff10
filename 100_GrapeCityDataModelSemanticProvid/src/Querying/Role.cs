/*
 * Pairs a binding with the target node it joins to. Both are required, and both are fixed once the
 * role is built.
 */
using System;

using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    public sealed class Role
    {
        private readonly Binding _binding;
        private readonly Node _target;

        /// <summary>
        /// A null for either argument throws ArgumentNullException, so both properties are never
        /// null.
        /// </summary>
        public Role(Binding binding, Node target)
        {
            if (binding == null)
                throw new ArgumentNullException("binding");
            if (target == null)
                throw new ArgumentNullException("target");

            _binding = binding;
            _target = target;
        }

        public Binding Binding
        {
            get { return _binding; }
        }

        public Node Target
        {
            get { return _target; }
        }

        public override string ToString()
        {
            // Shows only the target after the word Join; the binding is left out.
            return String.Format("Join {0}", Target);
        }
    }
}
