/*
 * This exception reports a failure to get the supported languages. It carries an integer code, and
 * its message is also passed to the base class as Message. The parameterless constructor leaves
 * ErrorCode as 0 and ErrorMessage as null.
 */
using System;

namespace Belrovan.SharedResources.Plugin.GetSupportLanguagesException
{
    public class CanNotGetSupportLanguagesException: ApplicationException
    {
        public CanNotGetSupportLanguagesException()
        {
        }
        
        public CanNotGetSupportLanguagesException(int errorCode,string errorMessage): base(errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }
        
        public int ErrorCode { get; }
        public string ErrorMessage { get; }
    }
}
