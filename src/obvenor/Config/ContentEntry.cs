/*
 * One content item from the configuration; numeric fields are 0 when the JSON omits them.
 */
namespace obvenor.Config
{
    public struct ContentEntry
    {
        public string Name { get; set; }
        public ContentType Type { get; set; }
        public string FilePath { get; set; }
        public long ValidTo { get; set; }
        public int Limit { get; set; }
        public string Url { get; set; }
        public long MetaTimestamp { get; set; }
        public long FileTimestamp { get; set; }
    }
}
