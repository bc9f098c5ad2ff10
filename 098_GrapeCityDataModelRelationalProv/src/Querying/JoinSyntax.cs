/*
 * Stores the left-outer and inner join format strings that JoinStatement fills with body {0},
 * alias {1} and conditions {2}; neither string is checked for null.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal class JoinSyntax
    {  
        private readonly string _leftOuter;
        private readonly string _inner;

        public JoinSyntax(string leftOuter, string inner)
        {
            _leftOuter = leftOuter;
            _inner = inner;
        }

        public string LeftOuter
        {
            get
            {
                return _leftOuter;
            }
        }

        public string Inner
        {
            get
            {
                return _inner;
            }
        }
    }
}
