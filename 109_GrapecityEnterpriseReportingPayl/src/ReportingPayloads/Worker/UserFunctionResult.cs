/*
 * Result of a compilation. There is an overall success flag and one entry per message, each with a
 * Severity written as its enum name and a position given by line and character number.
 */
using System.Text.Json.Serialization;

namespace ReportingPayloads.Worker
{
    public class UserFunctionResult
    {
        public bool Succeeded { get; set; }

        public CompilationResult[] CompilationInfos { get; set; }
    }

    public class CompilationResult
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Severity Severity { get; set; }
        public string Message { get; set; }
        public int LineNumber { get; set; }
        public int CharacterNumber { get; set; }
    }
}
