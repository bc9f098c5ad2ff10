/*
 * Scores an attribute by comparing one of its properties, which the base class reads by name, with
 * a configured Value. A match returns EqualScore, and anything else returns zero.
 */
namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    class AttributeEqualScorer : AttributePropertyScorer
    {
        private object _value;

        private int _equalScore;

        #region Public properties

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public int EqualScore
        {
            get { return _equalScore; }
            set { _equalScore = value; }
        }

        #endregion

        #region Protected methods

        protected override int Score(object value)
        {
            if (_value == null)
            {
                // A null Value matches only a null property value.
                return value == null ? _equalScore : 0;
            }

            // Equals compares type as well as value, so a boxed int 1 does not match a long 1.
            return _value.Equals(value) ? _equalScore : 0;
        }

        #endregion
    }
}
