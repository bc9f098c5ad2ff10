/*
 * Plain holder for an API scope's editable fields, filled by ApiScopeModel.ToBizModel.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ApiScopeBizModel
    {
        public ApiScopeBizModel()
        {
        }

        /// <summary>
        /// Sets only the three text fields. Required and Emphasize start false, and UserClaims
        /// starts null.
        /// </summary>
        public ApiScopeBizModel(string name, string dispalyName, string description)
        {
            Name = name;
            DisplayName = dispalyName;
            Description = description;
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool Required { get; set; }

        public bool Emphasize { get; set; }

        public List<string> UserClaims { get; set; }

        /// <summary>
        /// Starts true with either constructor, so a scope is listed in discovery unless this is
        /// turned off.
        /// </summary>
        public bool ShowInDiscoveryDocument { get; set; } = true;
    }
}
