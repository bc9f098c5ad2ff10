/*
 * Extension methods that let any MVC controller answer with HTTP 200 and a JSON object holding
 * exactly one property: an error message key for the client to localize, a literal error message,
 * or a success message. Because the status is always 200, callers can tell failure from success
 * only by which property the body holds.
 */
using Microsoft.AspNetCore.Mvc;

namespace Grapecity.Enterprise.Server.Dataset
{
    public static class ControllerExtension
    {
        /// <summary>
        /// this method returns message key as error message so that Portal client can localize the message.
        /// </summary>
        /// <param name="errorMessageKey">error message key</param>
        public static IActionResult ErrorMessageKeyResult(this Controller controller, string errorMessageKey)
        {
            // The anonymous type's property name becomes the JSON key that the client checks.
            return controller.Ok(new
            {
                ErrorMessageKey = errorMessageKey
            });
        }

        /// <summary>
        /// This method returns error message directly without i18n processing.  Use this method when the error message 
        /// is service specific, not able to be predefined in resource file of Portal.
        /// </summary>
        /// <returns>local specific error message</returns>
        public static IActionResult ErrorMessageResult(this Controller controller, string errorMessage)
        {
            return controller.Ok(new
            {
                ErrorMessage = errorMessage
            });
        }

        public static IActionResult SuccessMessageResult(this Controller controller, string successMessage)
        {
            return controller.Ok(new
            {
                SuccessMessage = successMessage
            });
        }
    }
}
