using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace GrapeCity.Enterprise.Identity.Extensions
{
    /// <summary>
    /// Binds posted strings as given: an empty value stays "" instead of becoming null.
    /// </summary>
    public class PreserveEmptyStringModelBinderProvider : IModelBinderProvider
    {
        public IModelBinder GetBinder(ModelBinderProviderContext context)
        {
            // Strings read from the request body are left to the body binder.
            return context.Metadata.ModelType == typeof(string) && context.BindingInfo?.BindingSource != BindingSource.Body ? new PreserveEmptyStringModelBinder() : null;
        }
    }

    public class PreserveEmptyStringModelBinder : IModelBinder
    {
        public Task BindModelAsync(ModelBindingContext bindingContext)
        {
            var value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
            if (value == ValueProviderResult.None)
            {
                return Task.CompletedTask;
            }

            bindingContext.ModelState.SetModelValue(bindingContext.ModelName, value);
            bindingContext.Result = ModelBindingResult.Success(value.FirstValue);
            return Task.CompletedTask;
        }
    }
}
