using ExtendedXmlSerializer;
using ExtendedXmlSerializer.Configuration;
using ExtendedXmlSerializer.ExtensionModel.Content;
using ExtendedXmlSerializer.ExtensionModel.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ConfigMigration.Configuration.V50
{
    public class ConfigManager : IConfigManager
    {
        /// <summary>
        /// Any read or parse failure, such as a missing file or bad XML, is printed and turned into
        /// null; callers must check for null.
        /// </summary>
        public IConfigNode LoadConfig(string filePath)
        {
            try
            {
                var serializer = new ConfigurationContainer().Create();
                using (StreamReader sr = new StreamReader(filePath))
                {
                    return serializer.Deserialize<SystemConfig>(sr);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        public IConfigNode NewConfig()
        {
            return new SystemConfig();
        }

        public void SaveConfig(IConfigNode configModel, string filePath)
        {
            // Capacity on List is ignored so the serializer does not write an extra value for
            // every list in the model.
            var serializer = new ConfigurationContainer()
                .UseOptimizedNamespaces().Ignore(typeof(List<>).GetProperty("Capacity"))
                .Create();

            // The result is indented with two spaces and uses the platform newline.
            var res = serializer.Serialize(new XmlWriterSettings
            {
                NewLineChars = Environment.NewLine,
                Indent = true,
                IndentChars = "  ",
                Encoding = Encoding.UTF8,
                DoNotEscapeUriAttributes = true,
            },
                 configModel
                
            );

            // Replaces the whole file. If serializing throws, the file is left untouched.
            File.WriteAllText(filePath, res);
        }
    }
}
