/*
 * Holds one user-defined action as a configuration node: a process, its arguments and working
 * directory, and the stage it runs in. Migration keeps the node as it is, and the node is always
 * serialized. Simplification copies every field, except that a blank or whitespace-only
 * description becomes null.
 */
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    public class CustomAction : IConfigNode
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string ExecutionStage { get; set; }

        public string Process { get; set; }

        public string WorkingDirectory { get; set; }

        public string Arguments { get; set; }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new CustomAction
            {
                Name = this.Name,
                Description = string.IsNullOrWhiteSpace(this.Description) ? null : this.Description,
                ExecutionStage = this.ExecutionStage,
                Process = this.Process,
                WorkingDirectory = this.WorkingDirectory,
                Arguments = this.Arguments
            };
        }
    }
}
