/*
 * Describes one configuration entry of a notification channel. The parameterless constructor
 * leaves every property at its default, while the full constructor sets the value type to Text and
 * the restriction to Mandatory when those arguments are omitted.
 */
namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    public class NotificationChannelSetting
    {
        public NotificationChannelSetting()
        {

        }

        public NotificationChannelSetting(string name, string displayName, string description, ChannelConfigurationValueType valueType = ChannelConfigurationValueType.Text, ChannelConfigurationRestriction restricion = ChannelConfigurationRestriction.Mandatory)
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
            ValueType = valueType;
            Restriction = restricion;
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }


        public ChannelConfigurationValueType ValueType { get; set; }

        public ChannelConfigurationRestriction Restriction { get; set; }
    }
}
