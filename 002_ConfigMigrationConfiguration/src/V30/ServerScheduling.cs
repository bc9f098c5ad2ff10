/*
 * Holds the server's scheduler engine setting. It has the same simplify, migrate and
 * needs-serialize calls as the larger nodes, and treats an Engine equal to the default as unset.
 */
using ConfigMigration.Configuration.V20;
using ExtendedXmlSerialization.ContentModel;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V30
{
    public class ServerScheduling : IConfigNode
    {
        private const string DefaultScheduleEngine = "InMemory";

        // Gets or sets the engine used for the scheduler. Default Value: 'InMemory'
        [DefaultValue(DefaultScheduleEngine)]
        public string Engine { get; set; } = DefaultScheduleEngine;

        /// <summary>
        /// Returns a new node and leaves this one unchanged. Engine becomes null only on an exact,
        /// case-sensitive match with the default.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            return new ServerScheduling { Engine = string.Equals(Engine, DefaultScheduleEngine) ? null : Engine };
        }

        /// <summary>
        /// Returns null for a null previous node. Otherwise it copies Engine, even when null, and
        /// returns this.
        /// </summary>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                var oldNode = (V20.ServerScheduling)prevNode;
                Engine = oldNode.Engine;
                return this;
            }

            return null;
        }

        public bool NeedSerialize(IConfigNode root) => !string.Equals(Engine, DefaultScheduleEngine);
    }
}
