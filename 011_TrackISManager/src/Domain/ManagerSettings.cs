using System;
using System.IO;
using System.Xml.Serialization;

namespace TrackIS.Manager.Domain
{
    /// <summary>
    /// The address of the aggregator service, kept in TrackIS.Manager.Config.xml next to the exe.
    /// </summary>
    public class ManagerSettings
    {
        static string fileName = "TrackIS.Manager.Config.xml";

        private string GetFilePath(string fileName)
        {
            // The path is resolved against the exe's folder, not the working directory, so the
            // file is found whatever folder the manager is started from.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        public void SaveSettings(Settings settings)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            // StreamWriter overwrites any existing file, so only the last saved settings are kept.
            using (TextWriter writer = new StreamWriter(GetFilePath(fileName)))
            {
                serializer.Serialize(writer, settings);
            }
        }

        public Settings LoadSettings()
        {
            string filePath = GetFilePath(fileName);
            if (!File.Exists(filePath))
            {
                var defaultSettings = new Settings { IP = "127.0.0.1", port = 8090 };
                SaveSettings(defaultSettings);
                return defaultSettings;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            using (TextReader reader = new StreamReader(filePath))
            {
                return (Settings)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// XmlSerializer needs this type public, with public members and a parameterless
        /// constructor.
        /// </summary>
        public class Settings
        {
            public string IP;
            public int port;
        }
    }
}
