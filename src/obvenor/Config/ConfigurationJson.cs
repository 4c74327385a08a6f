using System;

namespace obvenor.Config
{
    /// <summary>
    /// The configuration file as JsonUtility reads it: every value is a string that
    /// ConfigurationParser converts. content may be absent.
    /// </summary>
    [Serializable]
    public class ConfigurationJson
    {
        public string app_id;
        public string config_ts;
        public string adn_ts;
        public string cdn_ts;
        public string meta_ts;
        public NetworkJson[] networks;
        public ContentJson[] content;
        public MetaJson[] meta;

        /// <summary>
        /// One network for one ad type, e.g. network_iid "unity_ads", type_iid "video".
        /// </summary>
        [Serializable]
        public class NetworkJson
        {
            public string network_id;
            public string type_id;
            public string weight;
            public string network_iid;
            public string type_iid;
        }

        [Serializable]
        public class ContentJson
        {
            public string name;
            public string type;
            public string file;
            public string url;
            public string validto;
            public string limit;
            public string metats;
            public string filets;
        }

        [Serializable]
        public class MetaJson
        {
            public string key;
            public string value;
        }
    }
}
