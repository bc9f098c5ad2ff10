/*
 * Carries a validity flag plus a dictionary of key-value pairs reported as invalid.
 */
using System.Collections.Generic;
namespace Grapecity.Enterprise.Server.Plugins
{
    public class PropertyValidationResult
    {
        public bool IsValid { get; set; }

        public Dictionary<string, object> InvalidKeyValues { get; set; }
    }

}
