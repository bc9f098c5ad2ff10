/*
 * Holds one node of a where-clause tree: a value string, its kind, and optional child nodes.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    internal class WhereClauseAttribute
    {
        public WhereClauseAttribute(string value, AttributeType type, IEnumerable<WhereClauseAttribute>? arguments = null)
        {
            Value = value;
            Type = type;
            if (arguments!=null)
            {
                // Copies the sequence so later changes to the caller's collection don't reach this
                // node; a null sequence leaves Arguments null, not empty.
                Arguments = new List<WhereClauseAttribute>(arguments);
            }
        }
        /// <summary>
        /// Lets children be passed inline; the cast routes them to the constructor above.
        /// </summary>
        public WhereClauseAttribute(string value, AttributeType type, params WhereClauseAttribute[] arguments)
            : this(value, type, (IEnumerable<WhereClauseAttribute>)arguments)
        {
        }
        public string Value { get; set; }
        public AttributeType Type { get; set; }
        public List<WhereClauseAttribute>? Arguments { get; set; }
    }
}
