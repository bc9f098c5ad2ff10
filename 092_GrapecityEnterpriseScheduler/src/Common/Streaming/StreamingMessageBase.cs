using System;
using Akka.Actor;
using Akka.Streams;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    #region define streaming actors' interaction

    // |-----requester------|   |-----receiver-------|   start
    //                               PrepareForRequestStreamingMessage
    //                               RequestStreamingAckMessage
    // SourceRef.Source.runWith  ->  StreamRefs.SinkRef<string>()
    // RequestStreamingCompleteMessage
    // |--------------------|   |--------------------|   when streaming has finished

    #endregion 
    #region ActorSelection <-> ActorRef

    // source:       |--> RequestActor <: StreamingRequestActorBase  --> PrepareForRequestStreamingMessage
    // connection:   |--> ChannelActor <: StreamingChannelActorBase  --> ask RequestActor then response to ActorSelection
    // actorSelection: this.Context.ActorSelection(actorId)

    internal class PrepareForRequestStreamingMessage
    {
        /// <summary>
        /// The actor the stream is meant for, which may differ from the actor that sent the
        /// message.
        /// </summary>
        public IActorRef Recipient { get; set; }

        /// <summary>
        /// A stream reference of raw byte chunks, which the receiver materializes to pull the data.
        /// </summary>
        public ISourceRef<byte[]> SourceRef { get; set; }

        public StreamingMode Mode { get; set; }
    }

    /// <summary>
    /// It carries no data; arrival alone signals that the receiver is ready.
    /// </summary>
    internal class RequestStreamingAckMessage
    {
    }

    /// <summary>
    /// It carries no data and is sent by the requester once streaming has finished.
    /// </summary>
    internal class RequestStreamingCompleteMessage
    {
    }

    internal class AsyncFailedMessage
    {
        public Exception Failure { get; set; }

        /// <summary>
        /// Step names the stage that failed, so the failure can be reported against that stage.
        /// </summary>
        public string Step { get; set; }
    }
    #endregion
}
