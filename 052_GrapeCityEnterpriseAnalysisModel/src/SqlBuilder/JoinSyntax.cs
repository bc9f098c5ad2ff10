/*
 * Holds the three string.Format templates that JoinStatement uses for left outer, inner and right
 * outer joins; each takes body, alias and conditions as {0}, {1} and {2}, and the constructor
 * takes inner second.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    internal class JoinSyntax
    {
        private readonly string _leftOuter;
        private readonly string _rightOuter;
        private readonly string _inner;

        public JoinSyntax(string leftOuter, string inner, string rightOuter)
        {
            _leftOuter = leftOuter;
            _inner = inner;
            _rightOuter = rightOuter;
        }

        public string LeftOuter
        {
            get { return _leftOuter; }
        }

        public string Inner
        {
            get { return _inner; }
        }

        public string RightOuter
        {
            get { return _rightOuter; }
        }
    }
}
