/*
 * Holds a named context and its properties; Props starts as an empty list, while each PropValue's
 * Values stays null until assigned.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    public class ContextDetail
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<PropValue> Props { get; set; } = new List<PropValue>();
    }

    public class PropValue
    {
        public string Name { get; set; }

        public List<string> Values { get; set; }
        public bool Multivalued { get; set; }
    }
}
