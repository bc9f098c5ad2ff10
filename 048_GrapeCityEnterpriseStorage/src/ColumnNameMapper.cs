/*
 * Maps column names to names of at most 15 characters plus a numeric suffix; Init fills the map,
 * then the indexer looks names up.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Storage;

internal class ColumnNameMapper
{
    public const int RenameWhenLengthReachesNumber = 15;

    private readonly Dictionary<string, string> _map = new();

    public void Init(IEnumerable<string> names)
    {
        foreach (string name in names)
        {
            if (name.Length > RenameWhenLengthReachesNumber)
            {
                int optionSuffix = 0;
                string currentValue = $"{name.Substring(0, RenameWhenLengthReachesNumber)}_{optionSuffix}";

                // The suffix counts up from 0 until no earlier mapping uses it, so
                // "CustomerAddressLine1" becomes "CustomerAddress_0" and a later
                // "CustomerAddressLine2" becomes "CustomerAddress_1".
                while (_map.Values.Contains(currentValue))
                {
                    currentValue = $"{name.Substring(0, RenameWhenLengthReachesNumber)}_{++optionSuffix}";
                }

                _map[name] = currentValue;
            }
            else
            {
                _map[name] = name;
            }
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for any name not passed to Init.
    /// </summary>
    public string this[string index] => _map[index];
}
