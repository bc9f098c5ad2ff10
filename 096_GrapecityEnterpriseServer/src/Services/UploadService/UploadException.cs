/*
 * Carries an upload error as a message key, a readable message looked up in
 * UploadExceptionHelper.UploadErrorDict and a set of string context values, and turns it into
 * UploadErrorApiResponse for API replies. SessionValidator creates these with the keys
 * uploadErr_10009 to uploadErr_10015 and adds them to a file's error list instead of throwing
 * them.
 */
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public class UploadException : Exception
    {
        #region properties
        public string ErrorMessageKey { get; set; }
        public bool IsReferenceError { get; set; }
        public bool IsAuthRequiredWarning { get; set; }
        public string ErrorMessage { get; set; }
        #endregion

        #region key value pair
        public Dictionary<string, string> Context { get; set; } =
            new Dictionary<string, string>();
        #endregion

        #region constructors
        public UploadException(string messageKey, Dictionary<string, string> context,
            bool isReferenceError = false, bool isAuthRequiredWarning = false)
        {
            ErrorMessageKey = messageKey;
            Context = context;
            IsReferenceError = isReferenceError;
            IsAuthRequiredWarning = isAuthRequiredWarning;
            // The dictionary indexer throws KeyNotFoundException for a missing key, so every key
            // passed in must be listed there.
            ErrorMessage = UploadExceptionHelper.UploadErrorDict[messageKey];
        }

        /// <summary>
        /// Leaves Context as the empty dictionary from its initializer, so AddInfo can be chained
        /// at once.
        /// </summary>
        public UploadException(string messageKey, bool isReferenceError = false)
        {
            ErrorMessageKey = messageKey;
            IsReferenceError = isReferenceError;
            ErrorMessage = UploadExceptionHelper.UploadErrorDict[messageKey];
        }
        #endregion

        #region Methods
        public UploadException AddInfo(string name, string text)
        {
            // Overwrites any entry with the same name and stores a null text as an empty string;
            // returns this so calls can be chained.
            Context[name] = text ?? string.Empty;
            return this;
        }

        /// <summary>
        /// Builds the response from the argument, not from the instance it is called on.
        /// </summary>
        public UploadErrorApiResponse FormatApiResponse(UploadException uploadException)
        {
            return new UploadErrorApiResponse(uploadException);
        }
        #endregion
    }

    #region UploadErrorApiResponse
    public class UploadErrorApiResponse
    {
        #region properties
        public string ErrorMessageKey { get; set; }
        public string ErrorMessage { get; set; }
        public Dictionary<string, string> Context { get; set; } = new Dictionary<string, string>();
        #endregion

        #region constructors
        public UploadErrorApiResponse(UploadException uploadException)
        {
            ErrorMessageKey = uploadException.ErrorMessageKey;
            // The response shares the exception's Context dictionary instead of copying it.
            Context = uploadException.Context;
            ErrorMessage = uploadException.ErrorMessage;
        }
        #endregion
    }
    #endregion
}
