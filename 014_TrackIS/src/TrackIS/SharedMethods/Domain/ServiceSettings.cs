/*
 * Reads and writes the service configuration as XML in a file in the application folder.
 * LoadSettings builds and saves defaults when the file is missing. Otherwise it deserializes the
 * file and, if the file has no SAPSettings section, moves the SAP credentials and polling flag out
 * of TPVKTLSettings into a new SAPSettings and saves again. SaveSettings overwrites the whole
 * file. The nested classes use public fields so that XmlSerializer maps each field to an element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TrackIS.SharedMethods.Domain
{
    public class ServiceSettings
    {

        // Define the file name and settings path
        static string fileName = "TrackIS.Service.Config.xml";

        // Get the file path for settings
        private string GetFilePath(string fileName)
        {
            // BaseDirectory is the application's folder, so the file location does not depend on
            // the working directory.
            string appFolder = AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(appFolder, fileName);
        }

        public void SaveSettings(Settings settings)
        {
            string filePath = GetFilePath(fileName);
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));

            // StreamWriter creates or truncates the file, so the new XML fully replaces the old;
            // I/O and serialization errors reach the caller.
            using (TextWriter writer = new StreamWriter(filePath))
            {
                serializer.Serialize(writer, settings);
            }
        }

        public Settings LoadSettings()
        {
            string filePath = GetFilePath(fileName);


            if (!File.Exists(filePath))
            {
                // Create default settings if the file doesn't exist
                var defaultSettings = new Settings
                {
                    SQLConnectionString = "Server=server/instance;Uid=username;Pwd=password;Database=DatabaseName",
                    DefaultServiceIP = "127.0.0.1",
                    DefaultServiceCommandPort = 8090,
                    AutomaticProcessStart = false,
                    LogClientMessages = true,
                    RunInProduction = false,
                    TPVKTLSettings = new BRISALIO_KTL_Settings(),
                    SAPSettings = new SAP_Settings(),
                    SwaggerSettings = new Swagger_Settings()
                };

                // Saving the defaults leaves a file that can be edited before the next start.
                SaveSettings(defaultSettings);
                return defaultSettings;
            }
            else
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                Settings settings = null;

                using (TextReader reader = new StreamReader(filePath))
                {
                    // Malformed XML makes Deserialize throw InvalidOperationException, which is
                    // not caught here.
                    settings = (Settings)serializer.Deserialize(reader);
                }

                // XmlSerializer leaves SAPSettings null when its element is absent, and that is
                // what triggers this step. The step reads TPVKTLSettings, so a file that lacks
                // both sections throws NullReferenceException here.
                if(settings.SAPSettings == null)
                {
                    settings.SAPSettings = new SAP_Settings();
                    settings.SAPSettings.sapUsername = settings.TPVKTLSettings.sapUsername;
                    settings.SAPSettings.sapPassword = settings.TPVKTLSettings.sapPassword;
                    settings.SAPSettings.sapBookingRequestPoolingEnabled = settings.TPVKTLSettings.sapBookingRequestPoolingEnabled;
                    settings.TPVKTLSettings.sapUsername = "";
                    settings.TPVKTLSettings.sapPassword = "";
                    settings.TPVKTLSettings.sapBookingRequestPoolingEnabled = false;

                    // Saving right after clearing the old fields means the next load finds
                    // SAPSettings and skips this step.
                    SaveSettings(settings);
                }

                return settings;
            }
        }

        /// <summary>
        /// Elements absent from the file leave these fields null, 0 or false, because none of them
        /// has an initializer.
        /// </summary>
        public class Settings
        {
            public string SQLConnectionString;
            public string DefaultServiceIP;
            public int DefaultServiceCommandPort;
            public bool AutomaticProcessStart;
            public bool LogClientMessages;
            public bool RunInProduction;
            public BRISALIO_KTL_Settings TPVKTLSettings;
            public SAP_Settings SAPSettings;
            public Swagger_Settings SwaggerSettings;
        }

        public class BRISALIO_KTL_Settings
        {
            public bool sapBookingRequestPoolingEnabled = false;
            public string sapUsername = "";
            public string sapPassword = "";
            public string miroNorConnectionString = "";
            public string KTLPLCIP = "";
            public string RobotPLCIP = "";
        }

        public class SAP_Settings
        {
            public bool sapBookingRequestPoolingEnabled = false;
            public string sapUsername = "";
            public string sapPassword = "";

        }

        [XmlRoot("SwaggerSettings")]
        public class Swagger_Settings
        {
            [XmlElement("AllowedControllers")]
            public AllowedControllers allowedControllers;

            public Swagger_Settings()
            {
                allowedControllers = new AllowedControllers();
            }

            public class AllowedControllers
            {
                /// <summary>
                /// XmlElement on the list writes each entry as a repeated controller element
                /// directly inside AllowedControllers, with no extra wrapper. The constructor keeps
                /// an absent list empty, not null.
                /// </summary>
                [XmlElement("controller")]
                public List<string> AllowedSwaggerControllers { get; set; }

                public AllowedControllers()
                {
                    AllowedSwaggerControllers = new List<string>();
                }
            }
        }
    }
}
