/*
 * Declares three message kinds, numbered 0, 1 and 2 in declaration order.
 */
namespace GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts
{
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "GeneralContracts.cs")]
    public enum MessageType
    {
        /// <summary>
        /// Value 0, so an unset MessageType reads as Message.
        /// </summary>
        Message,
        Warning,
        Error
    }
}
