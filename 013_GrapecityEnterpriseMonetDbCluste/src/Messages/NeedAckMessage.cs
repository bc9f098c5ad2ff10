using Newtonsoft.Json;
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Messages
{
    /// <summary>
    /// a package which is capable of receive feedback.
    /// </summary>
    internal abstract class NeedAckMessage
    {
        /// <summary>
        /// unique id for mark the package.
        /// </summary>
        public string ID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// a flag for indicating whether the sending task is a streaming one.
        /// Streaming task is rather easy to exceed the default dotnet timeout (100s).<br/>
        /// So we can prevent the task from ticking after the task launching is executed by the Ask or an AckEntity is coming.
        /// </summary>
        [JsonIgnore]
        public bool UseStreaming { get; set; }
    }

    /// <summary>
    /// Reply that acknowledges the NeedAckMessage whose ID matches.
    /// </summary>
    internal class AckMessage
    {
       public string ID { get; set; }
    }

    /// <summary>
    /// a wrapper for keep track of the execution of a message to a remote node.
    /// </summary>
    internal class AckPackage
    {
        /// <summary>
        /// package unique id, same as <seealso cref="NeedAckMessage.ID"/>
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// the sending package on the execution or feedback
        /// </summary>
        public NeedAckMessage Message { get; set; }

        /// <summary>
        /// not null means the message is sent out, or it may be an in-queue state which haven't invoke its sending action.
        /// </summary>
        public DateTime? Start { get; set; }

        /// <summary>
        /// any ack package must be followed by a corresponding package which put the Complete field<br />
        /// sender cannot complete old task more than once, so multithread exceptions are out of our issues
        /// </summary>
        public DateTime? Complete { get; set; }
    }
}
