/*
 * Reads and writes the exporter's settings as XML in EdiExporterSettings.xml beside the running
 * program. Each call opens the file anew, so a save is seen by the next read, and reading throws
 * when the file is missing.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Common.Configurations
{
    public static class ConfigurationManager
    {
        private static string SettingsPath { get => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EdiExporterSettings.xml"); }

        public static EdiExporterSettings GetEdiExporterSettings()
        {
            using (var Reader = new StreamReader(SettingsPath))
            {
                return (EdiExporterSettings)new XmlSerializer(typeof(EdiExporterSettings)).Deserialize(Reader);
            }
        }

        public static void SaveEdiExporterSettings(EdiExporterSettings Settings)
        {
            // StreamWriter creates the file or overwrites it whole, so the saved settings replace
            // everything that was there.
            using (var Writer = new StreamWriter(SettingsPath))
            {
                new XmlSerializer(typeof(EdiExporterSettings)).Serialize(Writer, Settings);
            }
        }
    }
}
