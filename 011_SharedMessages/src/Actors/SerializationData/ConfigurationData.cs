/*
 * Declares two empty sealed nested classes that carry no data; only their type distinguishes them.
 */
namespace SharedMessages.Actors.SerializationData {
    public class ConfigurationData {
        public sealed class GetConfigurationData {
        }

        public sealed class SetConfigurationData {
        }
    }
}
