/*
 * Declares a sealed attribute that can go on any target, at most once per element and not
 * inherited, and exposes its four constructor strings as read-only properties.
 */
using System;

namespace GrapeCity.Enterprise.Server.Semantic
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
    public sealed class MigrationInfoAttribute : Attribute
    {
        public MigrationInfoAttribute(string releaseVersion, string solutionName, string projectName, string fileName)
        {
            // The parameter names differ from the property names: releaseVersion is stored as
            // Product and fileName as CodeFile.
            Product = releaseVersion;
            Solution = solutionName;
            Project = projectName;
            CodeFile = fileName;
        }

        public string Product { get; }

        public string Solution { get; }

        public string Project { get; }

        public string CodeFile { get; }
    }
}
