/*
 * Shapes the settings XML: one connection string and a list of customers, each naming a watched
 * folder and an EDI type kept as plain text.
 */
using System.Collections.Generic;

namespace Common.Configurations
{
    public class EdiExporterSettings
    {
        public string ConnectionString { get; set; }
        public List<EdiCustomer> Customers { get; set; } = new List<EdiCustomer>();
    }

    public class EdiCustomer
    {
        public string Name { get; set; }
        public string Folder { get; set; }
        public string EdiType { get; set; }
    }
}
