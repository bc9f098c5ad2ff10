using System;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.Server.Semantic.Core
{
    /// <summary>
    /// Exception thrown by ARS
    /// </summary>
    [Serializable]
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Core", "ArsException.cs")]
    public sealed class ArsException : Exception, ISerializable
    {
        private const string SalesTeamEmail = "sales@vendor.example";
        /// <summary>
        /// Every public constructor ends in the two-argument one, which overwrites this default.
        /// </summary>
        private readonly string _errorCode = ErrorCodes.InternalServerError;
        public string ErrorCode => _errorCode;

        /// <summary>
        /// The message can be formatted using the parameter strings.
        /// </summary>
        public string[] Parameters { get; private set; }

        /// <summary>
        /// Creates a new instance of ArsException object with given error code, and message.
        /// The message can be formatted using the passed parameter strings.
        /// </summary>
        /// <param name="errorCode">
        /// An error code used to identify the error.
        /// The message can be formatted using the passed parameter strings.
        /// </param>
        /// <param name="message">An error message.</param>
        /// <param name="parameters">An array of string parameters which can be substituted in the error message.</param>
        public ArsException(string errorCode, string message, params string[] parameters)
            : this(errorCode, message) 
        {
            // Parameters stays null when the two-argument constructor is called directly.
            Parameters = parameters;
        }

        /// <summary>
        /// Creates a new instance of ArsException object with given error code, and message.
        /// The message can be formatted using the passed parameter strings.
        /// </summary>
        /// <param name="errorCode">
        /// An error code used to identify the error.
        /// </param>
        /// <param name="message">An error message.</param>
        public ArsException(string errorCode, string message)
            : base(message)
        {
            _errorCode = errorCode;
        }

        /// <summary>
        /// These keys must match the ones read in the serialization constructor below. Renaming one
        /// on either side breaks the round trip.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("errorCode", ErrorCode);
            info.AddValue("message", Message);
            info.AddValue("parameters", Parameters);
        }

        /// <summary>
        /// Rebuilds through the params constructor. A stored null for "parameters" gives null
        /// Parameters.
        /// </summary>
        private ArsException(SerializationInfo info, StreamingContext context) :
            this((string)info.GetValue("errorCode", typeof(string)), (string)info.GetValue("message", typeof(string)),
                 (string[])info.GetValue("parameters", typeof(string[])))
        {
        }

        #region license exception

        /// <summary>
        /// The message embeds the sales contact constant and carries no parameters.
        /// </summary>
        public static ArsException InvalidLicenseException()
        {
            return new ArsException(
                ErrorCodes.NoLicense,
                string.Format(
                    "You cannot perform this action due to licensing issues." +
                    " Please contact our sales team {0}.", SalesTeamEmail));
        }

        /// <summary>
        /// Same contact text as the invalid-license case, but with its own code, so callers can
        /// tell the two cases apart.
        /// </summary>
        public static ArsException ExpiredLicenseException()
        {
            return new ArsException(
                ErrorCodes.LicenseExpired,
                string.Format(
                    "Your evaluation of ActiveReports 12 Server has expired so you cannot perform this action." +
                    " Please contact our sales team {0} to extend your evaluation.", SalesTeamEmail));
        }

        /// <summary>
        /// The raw message is both formatted in and kept as the only parameter. For example, "bad
        /// key" gives the message "Invalid license: bad key" and Parameters ["bad key"].
        /// </summary>
        public static ArsException LicenseException(string message)
        {
            return new ArsException(
                ErrorCodes.InvalidLicense,
                string.Format("Invalid license: {0}", message),
                message
            );
        }
        #endregion
    }
}
