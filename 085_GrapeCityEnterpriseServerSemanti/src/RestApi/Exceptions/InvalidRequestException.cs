/*
 * Defines the exception types raised for invalid REST requests, missing entities, duplicate
 * documents and bad version numbers. RestArgumentException derives from InvalidRequestException,
 * so a handler that catches the base type also catches argument errors. The other three derive
 * directly from Exception and need their own catch clauses.
 */
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Resources;
using System;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions
{
    [MigrationInfo("ARS 12.2 release", @"ars9.sln", "RestApi", "Exceptions.cs")]
    internal class InvalidRequestException : Exception
    {
        public InvalidRequestException(string message)
            : base(message)
        {
        }
    }

        [MigrationInfo("ARS 12.2 release", @"ars9.sln", "RestApi", "Exceptions.cs")]
        internal sealed class RestArgumentException : InvalidRequestException
        {
            /// <summary>
            /// Fills the InvalidRestArgument resource format with the parameter name and an empty
            /// string in place of the message.
            /// </summary>
            public RestArgumentException(string paramName)
                : base(string.Format(SR.InvalidRestArgument, paramName, string.Empty))
            { }

            public RestArgumentException(string paramName, string message)
                : base(string.Format(SR.InvalidRestArgument, paramName, message))
            {
            }
        }

        /// <summary>
        /// The two-argument constructor turns ("Model", "42") into the message "Model '42' not
        /// found."; the one-argument form uses the message as given.
        /// </summary>
        [MigrationInfo("ARS 12.2 release", @"ars9.sln", "RestApi", "Exceptions.cs")]
        internal sealed class EntityNotFoundException : Exception
        {
            public EntityNotFoundException(string message) : base(message)
            {
            }

            /// <summary>
            /// Names what was not found and its id, e.g. ("Model", id).
            /// </summary>
            public EntityNotFoundException(string entityName, string id)
                : base(string.Format("{0} '{1}' not found.", entityName, id))
            {
            }
        }

        [MigrationInfo("ARS 12.2 release", @"ars9.sln", "RestApi", "Exceptions.cs")]
        internal sealed class DuplicateDocumentException : Exception
        {
            public DuplicateDocumentException(string message) : base(message)
            {
            }
        }

        [MigrationInfo("ARS 12.2 release", @"ars9.sln", "RestApi", "Exceptions.cs")]
        internal sealed class InvalidVersionNumberException : Exception
        {
            public InvalidVersionNumberException(string message) : base(message)
            {
            }
        }

}
