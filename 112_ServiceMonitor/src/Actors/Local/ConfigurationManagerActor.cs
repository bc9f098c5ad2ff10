using System.Reflection;
using Akka.Actor;
using Newtonsoft.Json;
using Serilog;
using ServiceMonitor.Utils;
using SharedMessages.Actors.ErrorCode;
using SharedMessages.Actors.SerializationData;

namespace ServiceMonitor.Actors.Local
{
    /// <summary>
    /// Reads and writes this node's Cyravex.conf by colon-separated keys ("Services:Server:Urls").
    /// Settings travel as a JSON object of key and value.
    /// </summary>
    public class ConfigurationManagerActor : ReceiveActor
    {
        public ConfigurationManagerActor()
        {
            Receive<GetConfiguration>(msg => Sender.Tell(GetConfiguration(msg.ConfigNames)));
            Receive<SetConfiguration>(msg => Sender.Tell(SetConfiguration(msg.Configs)));
        }

        /// <summary>
        /// Without names, every key the monitor knows of (ConfigConstant) is read.
        /// </summary>
        public static Result<string> GetConfiguration(IList<string> names)
        {
            if (names == null || names.Count == 0)
            {
                names = typeof(ConfigConstant).GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Where(f => f.IsLiteral && f.FieldType == typeof(string))
                    .Select(f => (string)f.GetRawConstantValue())
                    .Distinct()
                    .ToList();
            }
            var values = new Dictionary<string, object>();
            try
            {
                foreach (var name in names)
                {
                    if (string.IsNullOrWhiteSpace(name)) continue;
                    values[name] = ConfigManager.GetConfig(name);
                }
                return new Result<string> { Data = JsonConvert.SerializeObject(values) };
            }
            catch (Exception e)
            {
                Log.Error(e, "Get configuration failed.");
                return new Result<string> { Success = false, Errors = { new ResultError { ErrorCode = ErrorCode.GetConfigFailed, ErrorMessage = e.Message } } };
            }
        }

        public static Result<bool> SetConfiguration(string configs)
        {
            try
            {
                var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(configs ?? "{}");
                if (values == null || values.Count == 0)
                {
                    return new Result<bool> { Success = false, Errors = { new ResultError { ErrorCode = ErrorCode.EmptyConfigName } } };
                }
                foreach (var pair in values)
                {
                    ConfigManager.SetConfig(pair.Key, pair.Value);
                }
                ConfigManager.SaveConfig();
                return new Result<bool> { Data = true };
            }
            catch (Exception e)
            {
                Log.Error(e, "Set configuration failed.");
                return new Result<bool> { Success = false, Data = false, Errors = { new ResultError { ErrorCode = ErrorCode.SetConfigFailed, ErrorMessage = e.Message } } };
            }
        }

        public static Props CreateProps(IServiceProvider serviceProvider) => Props.Create(() => new ConfigurationManagerActor());
    }
}
