/*
 * Parameter attribute that tells ASP.NET Core model binding to read the marked parameter from the
 * query string (not a header), using Name as the lookup key when it is set.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;

namespace Grapecity.Enterprise.Server.Areas.Google.Model
{
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class FromHeaderModelAttribute : Attribute, IBindingSourceMetadata, IModelNameProvider
    {
        public BindingSource BindingSource
        {
            get
            {
                return BindingSource.Query;
            }
        }

        public string Name { get; set; }
    }
}
