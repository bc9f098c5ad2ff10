/*
 * This exception is raised when a font's original name cannot be extracted. It carries a string
 * error code, the font document's name and an optional message.
 */
using System;

namespace Belrovan.SharedResources.Plugin.FontOriginalNameException
{
    public class CanNotExtractFontOriginalNameException : ApplicationException
    {
        public CanNotExtractFontOriginalNameException()
        {
        }


        public CanNotExtractFontOriginalNameException(string errorCode) : base(errorCode)
        {
            ErrorCode = errorCode;
        }

        public CanNotExtractFontOriginalNameException(string errorCode, string fontDocumentName) : base(errorCode)
        {
            ErrorCode = errorCode;
            FontDocumentName = fontDocumentName;
        }

        /// <summary>
        /// Only this constructor passes the error message to the base class. The one- and
        /// two-argument constructors pass the error code instead, so their Message equals the code
        /// and their ErrorMessage stays null.
        /// </summary>
        public CanNotExtractFontOriginalNameException(string errorCode, string fontDocumentName, string errorMessage) :
            base(errorMessage)
        {
            ErrorCode = errorCode;
            FontDocumentName = fontDocumentName;
            ErrorMessage = errorMessage;
        }

        public string ErrorCode { get; }

        public string FontDocumentName { get; }

        public string ErrorMessage { get; }
    }
}
