namespace Common.Configurations
{
    public class EdiExporterSettings
    {
        public string ConnectionString { get; set; }
    }
}
