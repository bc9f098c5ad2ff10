namespace ConfigMigration
{
    /// <summary>
    /// Reads and writes the settings file of one release.
    /// </summary>
    public interface IConfigManager
    {
        /// <summary>
        /// Null when the file is not of this release.
        /// </summary>
        IConfigNode LoadConfig(string filePath);

        IConfigNode NewConfig();

        void SaveConfig(IConfigNode configModel, string filePath);
    }
}
