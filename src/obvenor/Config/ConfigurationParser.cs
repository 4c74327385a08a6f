/*
 * Converts the string fields of ConfigurationJson into a typed Configuration. Timestamps and
 * network fields are parsed strictly: any failure logs an error and returns false, leaving the out
 * object partly filled. Content fields are parsed leniently: a bad number is logged and the entry
 * is kept with that field and any later ones left at 0. Metadata pairs are copied as they are.
 */
using System;
using System.Globalization;
using obvenor.Utils;

namespace obvenor.Config
{
    public static class ConfigurationParser
    {
        /// <summary>
        /// Matching is exact and case-sensitive; any other string, including null, gives Unknown.
        /// </summary>
        private static ContentType ParseContentType(string typeString)
        {
            switch (typeString)
            {
                case "image": return ContentType.Image;
                case "gif": return ContentType.Gif;
                case "video": return ContentType.Video;
                default: return ContentType.Unknown;
            }
        }
        
        public static bool Parse(ConfigurationJson json, out Configuration configuration)
        {
            // Created before any parsing so the out parameter is set even when a false return
            // comes part way through.
            configuration = new Configuration
            {
                ApplicationKey = json.app_id
            };

            try
            {
                // long.Parse throws on null, empty, non-numeric or out-of-range text; any of these
                // makes the whole parse return false.
                configuration.ConfigurationTimestamp = long.Parse(json.config_ts);
                configuration.AdsNetworksTimestamp = long.Parse(json.adn_ts);
                configuration.ContentTimestamp = long.Parse(json.cdn_ts);
                configuration.MetadataTimestamp = long.Parse(json.meta_ts);
            }
            catch (Exception ex)
            {
                Logger.Error($"timestamps parser error: {ex.Message}");
                return false;
            }

            configuration.AdsNetworks = new AdsNetworkInfo[json.networks.Length];
            for (int i = 0; i < json.networks.Length; i++)
            {
                AdsNetworkInfo adsNetwork = new AdsNetworkInfo();
                try
                {
                    // A bad field in any single network aborts the whole parse rather than
                    // skipping that network.
                    adsNetwork.Id = int.Parse(json.networks[i].network_id);
                    adsNetwork.TypeId = int.Parse(json.networks[i].type_id);
                    // The config writes the weight with a point, whatever the device's culture.
                    adsNetwork.Weight = double.Parse(json.networks[i].weight, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    Logger.Error($"ads network parser error: {ex.Message}");
                    return false;
                }

                // Copied without checks; the show behaviour uses NetworkName as a metadata key for
                // the repeat count.
                adsNetwork.NetworkName = json.networks[i].network_iid;
                adsNetwork.TypeName = json.networks[i].type_iid;
                
                configuration.AdsNetworks[i] = adsNetwork;
            }

            // When there is no content list, Content stays null, and ContentManager then clears
            // every locally stored asset.
            if (json.content != null)
            {
                configuration.Content = new ContentEntry[json.content.Length];
                for (int i = 0; i < json.content.Length; i++)
                {
                    configuration.Content[i] = new ContentEntry
                    {
                        Name = json.content[i].name,
                        Type = ParseContentType(json.content[i].type),
                        FilePath = json.content[i].file,
                        Url = json.content[i].url,
                    };

                    try
                    {
                        // Absent fields keep the struct default of 0: a ValidTo of 0 is treated as
                        // no expiry, and a Limit of 0 becomes a show counter of 0.
                        if (json.content[i].validto != null)
                        {
                            configuration.Content[i].ValidTo = long.Parse(json.content[i].validto);
                        }
                        if (json.content[i].limit != null)
                        {
                            configuration.Content[i].Limit = int.Parse(json.content[i].limit);
                        }
                        if (json.content[i].metats != null)
                        {
                            configuration.Content[i].MetaTimestamp = long.Parse(json.content[i].metats);
                        }
                        if (json.content[i].filets != null)
                        {
                            configuration.Content[i].FileTimestamp = long.Parse(json.content[i].filets);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The entry is kept. Fields parsed before the failing one keep their
                        // values; for example, a bad limit leaves ValidTo set and Limit,
                        // MetaTimestamp and FileTimestamp at 0.
                        Logger.Error("content parse error: " + ex.Message);
                    }
                }
            }
            
            // Each pair is copied in order; duplicate keys are kept as separate entries.
            configuration.Metadata = new MetadataEntry[json.meta.Length];

            for (int i = 0; i < json.meta.Length; i++)
            {
                configuration.Metadata[i] = new MetadataEntry(json.meta[i].key, json.meta[i].value);
            }

            return true;
        }
    }
}
