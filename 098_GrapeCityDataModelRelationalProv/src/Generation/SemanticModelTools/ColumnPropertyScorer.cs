/*
 * Base class for scorers that read a named public property of the relational column by reflection
 * and pass its value to the subclass's Score(object). The attribute is ignored. The PropertyInfo
 * is looked up lazily and kept in a field.
 */
using System.Reflection;
using GrapeCity.DataModel.RelationalProvider.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    using Attribute=GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

    abstract class ColumnPropertyScorer : AttributeScorer
    {
        private string _property;

        private bool _propertyChanged;

        private PropertyInfo _propertyInfo;

        #region Public properties

        public string Property
        {
            get { return _property; }
            set
            {
                // Assigning the same name again keeps the lookup. Any other value, including null,
                // sets the flag for a new lookup.
                if (_property != null && _property.Equals(value))
                {
                    return;
                }

                _propertyChanged = true;
                _property = value;
            }
        }

        #endregion

        #region Public methods

        public override int Score(Attribute attribute, Column column)
        {
            // The flag is never cleared here, so once Property has been assigned the reflection
            // lookup runs on every call.
            if (_propertyChanged || _propertyInfo == null)
            {
                // Property must be set before scoring, because a null name makes GetProperty throw
                // ArgumentNullException.
                _propertyInfo = typeof(Column).GetProperty(_property);
            }

            if (_propertyInfo == null)
            {
                // A name that is not a property of Column scores zero instead of throwing.
                return 0;
            }

            return Score(_propertyInfo.GetValue(column, null));
        }

        protected abstract int Score(object value);

        #endregion
    }
}
