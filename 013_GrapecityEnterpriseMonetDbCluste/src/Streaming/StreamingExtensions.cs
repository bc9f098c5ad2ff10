/*
 * Starts short-lived child actors that push files, delete files or stream a payload to a recipient
 * actor, and turns each actor's outcome into an awaitable task. Each helper builds a
 * TaskCompletionSource and passes it to the child actor, along with a callback that stops that
 * actor. It ties cancellation of the token to the source, awaits it, and then disposes the token
 * registrations. File pushes also go through a process-wide semaphore whose size is read once from
 * FileTransportConfig. Child actor names get distinct suffixes from a shared counter, and the JSON
 * helpers read and write streams with one set of serializer settings and a binder that limits
 * which types a $type may name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Util;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming;

internal static class StreamingExtensions
{
    /// <summary>
    /// Shared by every caller in the process; each increment yields a new suffix, so child actor
    /// names under one context do not clash.
    /// </summary>
    private static long _tempNumber;
    /// <summary>
    /// Built lazily by EnterConcurrencyRegion and null until the first file push.
    /// </summary>
    private static SemaphoreSlim _semaphore;

    private static string GetNextTempName()
    {
        // Example: the first call raises the counter to 1 and returns "$$B".
        var temp = Interlocked.Increment(ref _tempNumber);
        return "$$" + Base64Encode(temp);
    }

    // Akka.Util.Base64Encoding is internal since Akka 1.5; same actor-name-safe alphabet.
    private const string Base64Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+~";

    /// <summary>
    /// Emits the value six bits at a time, lowest bits first, as one Base64Chars character per
    /// group, and at least one character because of the do-while (0 gives "A"). Example: 64 gives
    /// index 0 and then index 1, so "AB".
    /// </summary>
    private static string Base64Encode(long value)
    {
        var sb = new System.Text.StringBuilder();
        var next = value;
        do
        {
            sb.Append(Base64Chars[(int)(next & 63)]);
            next >>= 6;
        } while (next != 0);
        return sb.ToString();
    }

    private static void ReleaseTempName()
    {
        Interlocked.Decrement(ref _tempNumber);
    }

    /// <summary>
    /// Double-checked locking means only the first caller reads the configuration through the actor
    /// system's dependency-injection provider, and every later actor system in the process shares
    /// that size. A cancelled token makes WaitAsync throw before a slot is taken, so callers have
    /// nothing to release in that case.
    /// </summary>
    private static async Task EnterConcurrencyRegion(ActorSystem system, CancellationToken token)
    {
        if (_semaphore == null)
        {
            lock (typeof(StreamingExtensions))
            {
                if (_semaphore == null)
                {
                    InitSemaphore(Akka.DependencyInjection.ServiceProvider.For(system).Provider.GetRequiredService<IOptions<FileTransportConfig>>().Value);
                }
            }
        }

        await _semaphore.WaitAsync(token);
    }

    /// <summary>
    /// Must pair with a completed EnterConcurrencyRegion; PushFilesTo does this in its finally
    /// block.
    /// </summary>
    private static void ExitConcurrencyRegion()
    {
        _semaphore.Release();
    }

    private static void InitSemaphore(FileTransportConfig config)
    {
        // A missing config, a missing level or -1 gives 1024 slots; any other level is clamped to
        // 4..1024, so 2 gives 4, 50 gives 50 and 5000 gives 1024.
        if (config == null || !config.ConcurrencyLevel.HasValue || config.ConcurrencyLevel == -1)
        {
            _semaphore = new SemaphoreSlim(1024, 1024);
        }
        else
        {
            var level = Math.Max(4, Math.Min(config.ConcurrencyLevel.Value, 1024));
            _semaphore = new SemaphoreSlim(level, level);
        }
    }

    /// <summary>
    /// Has a FileStreamingActor with Delete set act on the transport id for the recipient, and
    /// waits for it to finish; the string array it reports is dropped. A cancelled token ends the
    /// wait with a TaskCanceledException.
    /// </summary>
    public static async Task DeleteFilesFrom(this IActorContext context, IActorRef recipient, string transportId,
        CancellationToken token)
    {
        if (string.IsNullOrEmpty(transportId))
        {
            throw new ArgumentNullException(nameof(transportId));
        }

        IActorRef streamActor = null;
        // The lambda reads streamActor when it runs, so it stops the child created below even
        // though the variable is still null here.
        Action endCallback = () => context.Stop(streamActor);

        var result = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);

        var ctrList = new List<CancellationTokenRegistration>();
        if (token.CanBeCanceled)
        {
            // TrySetCanceled makes the await below throw; if the actor has already set a result,
            // it does nothing.
            ctrList.Add(token.Register(() => result.TrySetCanceled()));
        }

        streamActor = context.ActorOf(Props.Create(() => new FileStreamingActor(result, new FileStreamingInfo
        {
            TransportId = transportId,
            Target = recipient,
            Delete = true
        }, endCallback, null)), $"file-delete-sender{GetNextTempName()}");

        try
        {
            await result.Task.ConfigureAwait(false);
        }
        finally
        {
            // Disposing on every exit detaches the completion source from the token.
            for (var i = 0; i < ctrList.Count; i++)
            {
                ctrList[i].Dispose();
            }
        }
    }

    /// <summary>
    /// Every path is checked before a concurrency slot is taken, so a missing file throws
    /// FileNotFoundException naming the first missing path and takes no slot. Returns the string
    /// array that the FileStreamingActor puts into the completion source.
    /// </summary>
    public static async Task<string[]> PushFilesTo(this IActorContext context, IActorRef recipient, string transportId,
        string[] filePaths, CancellationToken token)
    {
        if (filePaths == null || filePaths.Length == 0)
        {
            throw new ArgumentNullException(nameof(filePaths));
        }

        if (string.IsNullOrEmpty(transportId))
        {
            throw new ArgumentNullException(nameof(transportId));
        }

        var notFound = filePaths.FirstOrDefault(f => !File.Exists(f));
        if (notFound != null) throw new FileNotFoundException("Can't find the file to push", notFound);

        // Taken before the try, so a cancelled wait never reaches the Release in finally.
        await EnterConcurrencyRegion(context.System, token).ConfigureAwait(false);

        IActorRef streamActor = null;
        Action endCallback = () => context.Stop(streamActor);

        var result = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);

        var ctrList = new List<CancellationTokenRegistration>();
        if (token.CanBeCanceled)
        {
            ctrList.Add(token.Register(() => result.TrySetCanceled()));
        }

        streamActor = context.ActorOf(Props.Create(() => new FileStreamingActor(result, new FileStreamingInfo
        {
            FilePaths = filePaths,
            TransportId = transportId,
            Target = recipient,
        }, endCallback, null)), $"file-transport-sender{GetNextTempName()}");

        try
        {
            return await result.Task.ConfigureAwait(false);
        }
        finally
        {
            for (var i = 0; i < ctrList.Count; i++)
            {
                ctrList[i].Dispose();
            }

            // Releases the slot on success, failure or cancellation alike, after the registrations
            // are gone.
            ExitConcurrencyRegion();
        }
    }

    /// <summary>
    /// Streams one payload through a StreamingActor with WaitForResponse false, and completes when
    /// the actor sets the bool source. A given sender travels in the StreamingMode; otherwise it is
    /// null.
    /// </summary>
    public static async Task PushTo<S>(this IActorContext context, IActorRef recipient, S payload,
        CancellationToken token, IActorRef sender = null)
    {
        IActorRef streamActor = null;
        Action endCallback = () => context.Stop(streamActor);

        var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        var ctrList = new List<CancellationTokenRegistration>();
        if (token.CanBeCanceled)
        {
            ctrList.Add(token.Register(() => result.TrySetCanceled()));
        }

        streamActor = context.ActorOf(Props.Create(() => new
                StreamingActor<S, bool>(result, new StreamingInfo<S>
                {
                    Payload = payload,
                    Target = recipient
                }, endCallback, null,
                new StreamingMode { WaitForResponse = false, Sender = sender })),
            $"streaming-sender{GetNextTempName()}"
        );

        try
        {
            await result.Task.ConfigureAwait(false);
        }
        finally
        {
            for (var i = 0; i < ctrList.Count; i++)
            {
                ctrList[i].Dispose();
            }
        }
    }

    /// <summary>
    /// With type names on, JSON carries $type and object references are kept with $id/$ref; default
    /// and null values are left out, so the reader must use the same settings. A $type is read only
    /// when it names a cluster type (see ClusterTypesBinder).
    /// </summary>
    private static JsonSerializer CreateSerializer(bool handleTypeName = false)
    {
        // Settings are built anew on each call; the binder is only consulted when type names are
        // written or read, that is, with handleTypeName true.
        return JsonSerializer.Create(new JsonSerializerSettings
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            NullValueHandling = NullValueHandling.Ignore,
            //配置-可以省略
            DefaultValueHandling = DefaultValueHandling.Ignore, //序列化时【省略】属性值是其类型默认值的字段
            MissingMemberHandling = MissingMemberHandling.Ignore,
            //反序列化时,Json中包含类,但是类里面没有,则【忽略】之.
            ObjectCreationHandling = ObjectCreationHandling.Replace, //每次都强制【新创建】get列表.不会累加
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            TypeNameHandling = handleTypeName ? TypeNameHandling.All : TypeNameHandling.None,
            SerializationBinder = ClusterTypesBinder.Instance
        });
    }

    /// <summary>
    /// Writes type names as the default binder does, and reads one only when it names a type of the
    /// cluster's own assemblies, or an array, generic collection or plain value of such types.
    /// </summary>
    private sealed class ClusterTypesBinder : DefaultSerializationBinder
    {
        public static readonly ClusterTypesBinder Instance = new ClusterTypesBinder();

        public override Type BindToType(string assemblyName, string typeName)
        {
            // The base binder resolves the name first and the result is then vetted; a rejected
            // type fails deserialization with JsonSerializationException.
            var type = base.BindToType(assemblyName, typeName);
            if (!IsClusterType(type))
            {
                throw new JsonSerializationException($"Type '{typeName}, {assemblyName}' is not a cluster type.");
            }
            return type;
        }

        private static bool IsClusterType(Type type)
        {
            // Arrays are judged by their element type, so int[] passes.
            if (type.IsArray)
            {
                return IsClusterType(type.GetElementType());
            }
            // A generic type passes when its definition is a System.Collections.Generic type,
            // Nullable<> or a cluster type, and every type argument passes; so List<int> and Guid?
            // pass, while Tuple<int> fails.
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                return (definition.Namespace == "System.Collections.Generic" || definition == typeof(Nullable<>) || IsClusterAssembly(definition))
                    && type.GetGenericArguments().All(IsClusterType);
            }
            // Non-generic types pass if they are primitives, enums, object, string, decimal, the
            // date and time types, Guid, or types from cluster assemblies.
            return type.IsPrimitive || type.IsEnum || type == typeof(object) || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid)
                || IsClusterAssembly(type);
        }

        // The cluster's assemblies, the ones that may stream payloads through these helpers.
        private static bool IsClusterAssembly(Type type)
        {
            // The first prefix is matched ignoring case, the second exactly.
            var name = type.Assembly.GetName().Name;
            return name.StartsWith("Grapecity.Enterprise.MonetDb.Cluster.", StringComparison.OrdinalIgnoreCase)
                || name.StartsWith("Belrovan.MonetDb.Cluster.", StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// The writer is created with leaveOpen true, so disposing it leaves the caller's stream open,
    /// and Flush pushes the buffered JSON into the stream before disposal. Type names are written
    /// only when handleTypeName is true, and Deserialize must be called with the same flag to read
    /// them back.
    /// </summary>
    public static void Serialize<T>(this Stream stream, T obj, bool handleTypeName = false)
    {
        using var streamWriter = new StreamWriter(stream, null, -1, true);
        using var jsonTextWriter = new JsonTextWriter(streamWriter);
        CreateSerializer(handleTypeName).Serialize(jsonTextWriter, obj);
        jsonTextWriter.Flush();
    }

    /// <summary>
    /// Same steps as the generic overload, for callers that only hold an object.
    /// </summary>
    public static void Serialize(this Stream stream, object obj, bool handleTypeName = false)
    {
        using var streamWriter = new StreamWriter(stream, null, -1, true);
        using var jsonTextWriter = new JsonTextWriter(streamWriter);
        CreateSerializer(handleTypeName).Serialize(jsonTextWriter, obj);
        jsonTextWriter.Flush();
    }

    /// <summary>
    /// Reads one JSON value with the same settings; the reader detects a byte order mark and leaves
    /// the stream open. With handleTypeName true, a $type picks the concrete type, within what
    /// ClusterTypesBinder accepts.
    /// </summary>
    public static T Deserialize<T>(this Stream stream, bool handleTypeName = false)
    {
        using var streamReader = new StreamReader(stream, null, true, -1, true);
        using var jsonTextReader = new JsonTextReader(streamReader);
        return CreateSerializer(handleTypeName).Deserialize<T>(jsonTextReader);
    }

    /// <summary>
    /// Non-generic form that takes the target type at run time.
    /// </summary>
    public static object Deserialize(this Stream stream, Type type, bool handleTypeName = false)
    {
        using var streamReader = new StreamReader(stream, null, true, -1, true);
        using var jsonTextReader = new JsonTextReader(streamReader);
        return CreateSerializer(handleTypeName).Deserialize(jsonTextReader, type);
    }
}
