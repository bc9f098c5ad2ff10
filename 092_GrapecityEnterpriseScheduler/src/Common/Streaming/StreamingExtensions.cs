/*
 * Provides the shared actor-streaming and JSON helpers. PushTo spawns a short-lived child
 * streaming actor for each call, hands it a completion source along with the payload and target,
 * and awaits that source; cancellation also completes it. The Serialize and Deserialize extensions
 * all build their serializer through CreateSerializer, so every caller shares the same settings
 * and converters. ChangeTypeAsync converts a value to another type by writing it as JSON into an
 * in-memory pipe while a second task reads the JSON back as the target type.
 */
using Akka.Actor;
using Akka.Streams.Util;
using Akka.Util;
using Akka.Util.Internal;
using Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming
{
    internal static class StreamingExtensions
    {
        /// <summary>
        /// Counter shared by all callers; Interlocked keeps suffixes distinct across threads so two
        /// concurrent PushTo calls never ask the same context for the same child name, e.g.
        /// "streaming-sender$$1" then "streaming-sender$$2".
        /// </summary>
        private static long _tempNumber;
        /// <summary>
        /// Get next temp actor name.
        /// </summary>
        /// <returns>The next temp name.</returns>
        private static string GetNextTempName() => "$$" + Interlocked.Increment(ref _tempNumber);
        /// <summary>
        /// Release  temp name
        /// </summary>
        private static void ReleaseTempName() => Interlocked.Decrement(ref _tempNumber);

        /// <summary>
        /// <para>Sends the specified message to the given recipient. 
        /// After sent, channel to this stream will be closed while the recipient receive the message.</para>
        /// </summary>
        /// <typeparam name="S"></typeparam>
        /// <param name="context">The actor context.</param>
        /// <param name="recipient">The recipient.</param>
        /// <param name="payload">The message.</param>
        /// <param name="token"></param>
        /// <param name="sender">The sender</param>
        public static async Task PushTo<S>(this IActorContext context, IActorRef recipient, S payload, CancellationToken token, IActorRef sender = null)
        {
            // Declared before the lambda that captures it. The lambda reads the variable when it
            // runs, so it sees the actor assigned by ActorOf below.
            var streamActor = default(IActorRef);
            // RunContinuationsAsynchronously keeps the awaiting code from running inline on
            // whichever thread completes the source, such as an actor thread.
            var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action finishStream = () => streamActor.Tell(PoisonPill.Instance);
            var registrations = new List<CancellationTokenRegistration>();
            // Tokens that can never be cancelled need no registration, so the list stays empty for
            // CancellationToken.None.
            if (token.CanBeCanceled)
            {
                // TrySetCanceled is used because the streaming actor may already have completed
                // the source; a second completion attempt is then simply ignored.
                registrations.Add(token.Register(() => result.TrySetCanceled()));
            }
            try
            {
                // The child actor receives the completion source and the stop callback, so the
                // only way back to this method is through result. WaitForResponse is false here,
                // and the optional sender is passed on.
                streamActor = context.ActorOf(
                    Props.Create(() => new StreamingActor<S, bool>(result, new StreamingInfo<S>()
                    {
                        Payload = payload,
                        Target = recipient
                    }, finishStream, null, new StreamingMode()
                    {
                        WaitForResponse = false,
                        Sender = sender
                    })),
                    $"streaming-sender{GetNextTempName()}");
                await result.Task.ConfigureAwait(false);
            }
            finally
            {
                // Disposing the registrations stops the cancel callback from firing on a
                // completion source that is no longer awaited. This runs on success, cancellation
                // and failure alike.
                for (int i = 0; i < registrations.Count; i++)
                {
                    registrations[i].Dispose();
                }
            }
        }
        /// <summary>
        /// <para>Sends the specified message to the given recipient, with an implicit sender. 
        /// After sent, channel to this stream will be closed while the recipient receive the message.</para>
        /// </summary>
        /// <typeparam name="S"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="context">The actor context.</param>
        /// <param name="recipient">The recipient.</param>
        /// <param name="payload">The message.</param>
        /// <param name="twoWay">Whether need reply.</param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static async Task<T> PushTo<S, T>(this IActorContext context, IActorRef recipient, S payload, bool twoWay, CancellationToken token)
        {
            // Rejects identical payload and reply types before any actor is created; PushTo<int,
            // int> throws at once.
            if(typeof(S) == typeof(T))
            {
                throw new InvalidOperationException("Type S and T cannot be the same");
            }
            var streamActor = default(IActorRef);
            // Typed as T so whatever the streaming actor sets becomes the return value of this
            // call.
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action finish = () => streamActor.Tell(PoisonPill.Instance);
            var registrations = new List<CancellationTokenRegistration>();
            if (token.CanBeCanceled)
            {
                registrations.Add(token.Register(() => result.TrySetCanceled()));
            }
            try
            {
                // Same child-actor pattern as the one-way overload, but WaitForResponse is true
                // and twoWay is forwarded, and no explicit sender is given.
                streamActor = context.ActorOf(
                    Props.Create(() => new StreamingActor<S, T>(result, new StreamingInfo<S>()
                    {
                        Payload = payload,
                        Target = recipient
                    }, finish, null, new StreamingMode()
                    {
                        WaitForResponse = true,
                        TwoWay = twoWay
                    })),
                    $"streaming-sender{GetNextTempName()}");
                return await result.Task.ConfigureAwait(false);
            }
            finally
            {
                for (int i = 0; i < registrations.Count; i++)
                {
                    registrations[i].Dispose();
                }
            }
        }
        /// <summary>
        /// Finds the provider reachable from a tell target. A selection is resolved through its
        /// anchor ref, and an internal ref supplies its own provider. Anything else falls back to
        /// the actor cell current on this thread, and the result is null when there is none.
        /// </summary>
        internal static IActorRefProvider ResolveProvider(ICanTell self)
        {
            return self switch
            {
                ActorSelection sel => ResolveProvider(sel.Anchor),
                IInternalActorRef @ref => @ref.Provider,
                _ => Akka.Actor.Internal.InternalCurrentActorCellKeeper.Current == null ? null : Akka.Actor.Internal.InternalCurrentActorCellKeeper.Current.SystemImpl.Provider
            };
        }
        /// <summary>
        /// Serialization and deserialization must use matching settings. Objects carry reference
        /// ids so shared and cyclic references survive a round trip. Null and default-valued
        /// members are omitted and restored from the type's defaults on read. Unknown JSON members
        /// are skipped. Type names are embedded only when handleTypeName is true.
        /// </summary>
        private static JsonSerializer CreateSerializer(bool handleTypeName = false)
        {
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                TypeNameHandling = handleTypeName ? TypeNameHandling.All : TypeNameHandling.None,
                Converters = new List<JsonConverter>()
                {
                    new ClaimConverter(),
                    new TaskTypeConverter(),
                    new TaskProcessorRegistryConverter(),
                    new TaskRunnerRegistryConverter()
                }

            });
        }
        /// <summary>
        /// Writes from the stream's current position. leaveOpen keeps the caller's stream usable
        /// after the writers are disposed.
        /// </summary>
        public static void Serialize<T>(this Stream stream, T obj, bool handleTypeName = false)
        {
            using (var writer = new StreamWriter(stream, leaveOpen: true))
            using (var jsonWriter = new JsonTextWriter(writer))
            {
                var ser = CreateSerializer(handleTypeName);
                ser.Serialize(jsonWriter, obj);
                // Pushes buffered text through both writers into the stream before they are
                // disposed.
                jsonWriter.Flush();
            }
        }
        public static void Serialize(this Stream stream, object obj, bool handleTypeName = false)
        {
            using (var writer = new StreamWriter(stream, leaveOpen: true))
            using (var jsonWriter = new JsonTextWriter(writer))
            {
                var ser = CreateSerializer(handleTypeName);
                ser.Serialize(jsonWriter, obj);
                jsonWriter.Flush();
            }
        }
        /// <summary>
        /// Reads one JSON value from the current position. handleTypeName must match the value used
        /// when writing, or embedded type names are not honoured.
        /// </summary>
        public static T Deserialize<T>(this Stream stream, bool handleTypeName = false)
        {
            using (var reader = new StreamReader(stream, leaveOpen: true))
            using (var jsonReader = new JsonTextReader(reader))
            {
                var ser = CreateSerializer(handleTypeName);
                return ser.Deserialize<T>(jsonReader);
            }
        }
        public static object Deserialize(this Stream stream, Type type, bool handleTypeName = false)
        {
            using (var reader = new StreamReader(stream, leaveOpen: true))
            using (var jsonReader = new JsonTextReader(reader))
            {
                var ser = CreateSerializer(handleTypeName);
                return ser.Deserialize(jsonReader, type);
            }
        }
        /// <summary>
        /// Converts by JSON round trip: source is written as JSON and read back as T, so only
        /// members that serialize and map by name carry over. For example, a source property whose
        /// value is null is omitted and stays at T's default.
        /// </summary>
        public static async Task<T> ChangeTypeAsync<S, T>(S source)
        {
            var taskCompletion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            var pipe = new Pipe();
            // Writer and reader run on separate pool threads because the pipe applies
            // backpressure. A lone thread that wrote everything before reading could block once
            // the pipe's buffer filled.
            var writeTask = Task.Run(() =>
            {
                Exception exception = null;
                try
                {
                    using (var writerStream = pipe.Writer.AsStream())
                    {
                        writerStream.Serialize(source);
                    }
                }
                catch (Exception e)
                {
                    // Records the failure as the overall result. Passing it to Complete makes the
                    // reader's stream fail instead of waiting for more data.
                    taskCompletion.TrySetException(e);
                    exception = e;
                }
                finally
                {
                    // Completing the writer signals end of data, which lets the reader finish its
                    // last token.
                    pipe.Writer.Complete(exception);
                }
            });
            var readTask = Task.Run(() =>
            {
                Exception exception = null;
                try
                {
                    using (var readerStream = pipe.Reader.AsStream())
                    {
                        var result = readerStream.Deserialize<T>();
                        // TrySetResult loses to an exception the writer already recorded, so a
                        // failed write is never reported as success.
                        taskCompletion.TrySetResult(result);
                    }
                }
                catch (Exception e)
                {
                    taskCompletion.TrySetException(e);
                    exception = e;
                }
                finally
                {
                    // Completing the reader tells a writer still pushing data that no one is
                    // consuming it.
                    pipe.Reader.Complete(exception);
                }
            });
            // Both sides are awaited before the result is read, so neither task outlives the call.
            await Task.WhenAll(writeTask, readTask).ConfigureAwait(false);
            return await taskCompletion.Task.ConfigureAwait(false);
        }
        /// <summary>
        /// Untyped counterpart of the generic conversion, for callers that hold the target Type
        /// only at runtime. It uses the same pipe and task arrangement.
        /// </summary>
        public static async Task<object> ChangeTypeAsync(this object source, Type targetType)
        {
            var taskCompletion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            var pipe = new Pipe();
            var writeTask = Task.Run(() =>
            {
                Exception exception = null;
                try
                {
                    using (var writerStream = pipe.Writer.AsStream())
                    {
                        writerStream.Serialize(source);
                    }
                }
                catch (Exception e)
                {
                    taskCompletion.TrySetException(e);
                    exception = e;
                }
                finally
                {
                    pipe.Writer.Complete(exception);
                }
            });
            var readTask = Task.Run(() =>
            {
                Exception exception = null;
                try
                {
                    using (var readerStream = pipe.Reader.AsStream())
                    {
                        // Uses the default settings without type names, so the shape of the result
                        // comes from targetType alone.
                        var result = readerStream.Deserialize(targetType);
                        taskCompletion.TrySetResult(result);
                    }
                }
                catch (Exception e)
                {
                    taskCompletion.TrySetException(e);
                    exception = e;
                }
                finally
                {
                    pipe.Reader.Complete(exception);
                }
            });
            await Task.WhenAll(writeTask, readTask).ConfigureAwait(false);
            return await taskCompletion.Task.ConfigureAwait(false);
        }
    }
}
