/*
 * Immutable key and value pair copied from the configuration metadata, both kept as strings.
 */
namespace obvenor.Config
{
    public struct MetadataEntry
    {
        public readonly string Key;
        public readonly string Value;

        public MetadataEntry(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
