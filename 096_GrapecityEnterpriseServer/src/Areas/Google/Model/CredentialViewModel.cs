/*
 * Carries a client ID and client secret, both required and bound by ASP.NET Core model binding
 * from request headers named after the properties.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System.ComponentModel.DataAnnotations;

namespace Grapecity.Enterprise.Server.Areas.Google.Model
{
    public class CredentialViewModel
    {
        [Required]
        [FromHeader]
        public string ClientID { get; set; }
        [Required]
        [FromHeader]
        public string ClientSecret { get; set; }
    }
}
