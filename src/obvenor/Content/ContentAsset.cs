using System;

namespace obvenor.Content
{
    /// <summary>
    /// One downloaded content item as LocalContent keeps it on disk; Bytes stays null for videos.
    /// </summary>
    [Serializable]
    public struct ContentAsset
    {
        public string Id;
        public Config.ContentType Type;
        public string FilePath;
        public byte[] Bytes;
        public long FileTimestamp;
        public long MetaTimestamp;
        public string TargetUrl;
        public int ShowLimit;
        /// <summary>
        /// Unix seconds; zero means no expiry.
        /// </summary>
        public long ValidTo;
    }
}
