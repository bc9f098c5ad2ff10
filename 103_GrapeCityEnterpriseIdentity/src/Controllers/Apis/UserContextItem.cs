/*
 * Describes a named user context entry with built-in and multivalued flags.
 */
namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class UserContextItem
    {
        /// <summary>
        /// Omitted flags make the item built-in and single-valued.
        /// </summary>
        public UserContextItem(string name, bool isBuiltIn = true, bool multivalued = false)
        {
            Name = name;
            IsBuiltIn = isBuiltIn;
            Multivalued = multivalued;
        }

        public string Name { get; set; }

        public bool IsBuiltIn { get; set; }

        public bool Multivalued { get; set; }
    }
}
