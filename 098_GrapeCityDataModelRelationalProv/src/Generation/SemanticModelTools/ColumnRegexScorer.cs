/*
 * Scores a column by testing the text of one of its properties, read by name through the column
 * property base class, against a regular expression. A match returns MatchScore, and anything else
 * returns zero.
 */
using System.Text.RegularExpressions;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    using Column=GrapeCity.DataModel.RelationalProvider.Definition.Column;

    class ColumnRegexScorer : ColumnPropertyScorer
    {
        private string _pattern;

        private bool _patternChanged;

        private Regex _expression;

        private int _matchScore;

        #region Public properties

        public string Pattern
        {
            get { return _pattern; }
            set 
            {
                // Assigning the same pattern keeps the compiled expression, while any other value
                // marks it to be rebuilt.
                if (_pattern != null && _pattern.Equals(value))
                {
                    return;
                }

                _patternChanged = true;
                _pattern = value;
            }
        }

        public int MatchScore
        {
            get { return _matchScore; }
            set { _matchScore = value; }
        }

        #endregion

        #region Protected methods

        protected override int Score(object value)
        {
            // The change flag is never cleared, so after Pattern is set the expression is rebuilt
            // on every call.
            if (_patternChanged || _expression == null)
            {
                // A null pattern makes the Regex constructor throw. The pattern is unanchored
                // unless it says otherwise, so "Id" matches a value of "OrderId".
                _expression = new Regex(_pattern);
            }

            // A null property value throws here when ToString is called.
            return _expression.IsMatch(value.ToString()) ? _matchScore : 0;
        }

        #endregion
    }
}
