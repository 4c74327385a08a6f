/*
 * Typed configuration that ConfigurationParser fills from the string fields of ConfigurationJson,
 * with timestamps as longs; Content stays null when the JSON has no content list.
 */
namespace obvenor.Config
{
    public class Configuration
    {
        public string ApplicationKey { get; set; }
        public long ConfigurationTimestamp { get; set; }
        public long AdsNetworksTimestamp { get; set; }
        public long ContentTimestamp { get; set; }
        public long MetadataTimestamp { get; set; }
        public AdsNetworkInfo[] AdsNetworks { get; set; }
        public ContentEntry[] Content { get; set; }
        public MetadataEntry[] Metadata { get; set; }
    }
}
