/*
 * Defines numeric error codes and an error payload class. Every ErrorModel starts with the code
 * UnknownError and an empty Context dictionary. Each subclass then overwrites the code and adds
 * one named Context entry. The constructor that takes an exception stores it under the key
 * "Exception". Both constructors leave ErrorMessage null.
 */
using System;
using System.Collections.Generic;

namespace Belrovan.SharedResources.Plugin.ErrorHandling
{
    /// <summary>
    /// The codes are consecutive integers from 300000 to 300015. The GraphQL web page mutations
    /// pass 300006 through 300010 as literals, and those values equal the constants here.
    /// </summary>
    internal class ErrorCodes
    {
        public const int UnknownError = 300000;
        public const int DocumentExists = 300001;
        public const int DocumentWasReferred = 300002;
        public const int DocumentAccessDeny = 300003;
        public const int InvalidViewModel = 300004;
        public const int DocumentWasRemoved = 300005;
        public const int DocumentNotFound = 300006;
        public const int EmptyDocumentName = 300007;
        public const int PermissionRequired = 300008;
        public const int NameExists = 300009;
        public const int WebpageNotAllowRelativePath = 300010;
        //resource:lr
        public const int LRModelIsNull = 300011;
        public const int LRModelIsEmpty = 300012;
        public const int LRKeyRepeat = 300013;//key repeat
        public const int LRDataCountNotMatchWithLanguage = 300014;
        public const int LRLanguageNotSupport = 300015;
    }

    public class ErrorModel
    {
        /// <summary>
        /// Subclasses call Context.Add in their own constructors, so they depend on this
        /// constructor creating the dictionary first. If Context were left null, those Add calls
        /// would throw.
        /// </summary>
        public ErrorModel()
        {
            ErrorCode = ErrorCodes.UnknownError;
            Context = new Dictionary<string, object>();
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so it sets the default code
        /// itself and seeds Context with the exception in one step.
        /// </summary>
        public ErrorModel(Exception e)
        {
            ErrorCode = ErrorCodes.UnknownError;
            Context = new Dictionary<string, object>
            {
                { "Exception", e }
            };
        }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public IDictionary<string, object> Context { get; set; }
    }

    public class DocumentWasReferredErrorModel : ErrorModel
    {
        public DocumentWasReferredErrorModel(string docId)
        {
            ErrorCode = ErrorCodes.DocumentWasReferred;
            // The entry is added under the fixed key "DocId", so constructing the model with a
            // null docId still stores the key with a null value.
            Context.Add("DocId", docId);
        }
    }

    public class DocumentExistErrorModel : ErrorModel
    {
        public DocumentExistErrorModel(string title)
        {
            ErrorCode = ErrorCodes.DocumentExists;
            Context.Add("Title", title);
        }
    }

    public class DocumentAccessDenyErrorModel : ErrorModel
    {
        public DocumentAccessDenyErrorModel(object error)
        {
            ErrorCode = ErrorCodes.DocumentAccessDeny;
            Context.Add("Error", error);
        }
    }
}
