/*
 * Builds the invalid-view error with code 300004, storing the given title under the "Title"
 * context key.
 */
namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    public class InvalidViewModel : ErrorModel
    {
        public InvalidViewModel(string title)
        {
            ErrorCode = 300004;
            Context.Add("Title", title);
        }
    }
}
