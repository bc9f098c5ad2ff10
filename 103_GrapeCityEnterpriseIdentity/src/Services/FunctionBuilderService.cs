/*
 * Builds a compiled getter that reads a public property of TModel, matched by name ignoring case,
 * and returns its value as object. It returns null when no property matches.
 */
using System;
using System.Linq.Expressions;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Services
{
    public static class FunctionBuilderService
    {
        public static Func<TModel, object> BuildGetPropertyFunc<TModel>(string propertyName) where TModel : class
        {
            var modelType = typeof(TModel);
            var properties = modelType.GetProperties();
            foreach (var property in properties)
            {
                if (!property.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase))
                    continue;
                var incomingModelExp = Expression.Parameter(typeof(TModel), "model");

                var midPropExp = Expression.Property(incomingModelExp, property.Name);

                var propType = typeof(object);

                // Convert boxes value types, so an int property holding 5 comes back as a boxed 5.
                var midConvertExp = Expression.Convert(midPropExp, propType);

                var result = Expression.Lambda<Func<TModel, object>>(midConvertExp, incomingModelExp);
                return result.Compile();
            }
            return null;
        }

    }
}
