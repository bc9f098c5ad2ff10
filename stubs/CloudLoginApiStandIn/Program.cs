// Stand-in for the DingTalk / WeChat Work server APIs: runs one of them on loopback until stopped.
// Usage: CloudLoginApiStandIn <dingtalk|wechat4work> <port> <directory.json>
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace CloudLoginApiStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: CloudLoginApiStandIn <dingtalk|wechat4work> <port> <directory.json>");
                return 2;
            }

            var directory = JsonConvert.DeserializeObject<StandInDirectory>(File.ReadAllText(args[2]));
            var port = int.Parse(args[1]);
            using LoopbackApiServer server = args[0].ToLowerInvariant() == "dingtalk"
                ? new DingTalkStandIn(directory, port)
                : new WeChat4WorkStandIn(directory, port);
            Console.WriteLine($"{args[0]} stand-in listening on {server.BaseAddress}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
            stop.Wait();
            return 0;
        }
    }
}
