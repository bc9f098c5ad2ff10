/*
 * Declares an Exception subclass whose three constructors pass an optional message and an inner
 * cause straight to the base class.
 */
using System;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public class ChunkedUploadException : Exception
    {
        public ChunkedUploadException() { }
        public ChunkedUploadException(string message) : base(message) { }
        public ChunkedUploadException(string message, Exception inner) : base(message, inner) { }
    }
}
