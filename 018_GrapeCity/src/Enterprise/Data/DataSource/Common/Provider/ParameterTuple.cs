/*
 * Pairs a string key with a string value; neither is checked.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Provider
{
    public struct ParameterTuple
    {
        public string Key { set; get; }
        public string Value { set; get; }
    }
}
