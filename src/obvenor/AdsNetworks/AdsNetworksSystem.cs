/*
 * Turns a flat list of per-type network entries into three things: the list of ad types, the
 * distinct network names, and one selection behaviour per type that is given only that type's
 * entries. Callers take the next network for a type, then report how it went by type name and
 * network name. Find maps those names back to the configured entry before the behaviour hears the
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using obvenor.Config;

namespace obvenor.AdsNetworks
{
    /// <summary>
    /// The configured ad networks grouped by ad type. Each type serves its networks through its own
    /// AdsShowBehaviourWeightIsPriorityAndSpecified: highest weight first, each repeated as often as
    /// the metadata key named after it says.
    /// </summary>
    public class AdsNetworksSystem
    {
        public struct SupportedAdsType
        {
            public int TypeId;
            public string TypeName;
        }

        public struct SupportedAdsNetwork
        {
            public string NetworkName;
        }

        public readonly SupportedAdsType[] SupportedAdsTypes;
        public readonly SupportedAdsNetwork[] SupportedAdsNetworks;

        private readonly AdsNetworkInfo[] _networks;
        private readonly Dictionary<string, IAdsShowBehaviour> _behaviours = new Dictionary<string, IAdsShowBehaviour>();

        public AdsNetworksSystem(AdsNetworkInfo[] networks)
        {
            _networks = networks;
            // The id is taken from the first entry of each name group, so entries (video, 3) and
            // (video, 4) give one type, video, with id 3.
            SupportedAdsTypes = networks.GroupBy(t => t.TypeName)
                .Select(g => new SupportedAdsType { TypeId = g.First().TypeId, TypeName = g.Key }).ToArray();
            SupportedAdsNetworks = networks.Select(t => t.NetworkName).Distinct()
                .Select(n => new SupportedAdsNetwork { NetworkName = n }).ToArray();

            foreach (var type in SupportedAdsTypes)
            {
                IAdsShowBehaviour behaviour = new AdsShowBehaviourWeightIsPriorityAndSpecified();
                behaviour.Initialize(networks.Where(t => t.TypeName == type.TypeName).ToArray());
                _behaviours[type.TypeName] = behaviour;
            }
        }

        /// <summary>
        /// Unlike SupportedAdsNetworks, this is not deduplicated: a network listed twice for the
        /// type appears twice, and an unknown type gives an empty sequence.
        /// </summary>
        public IEnumerable<SupportedAdsNetwork> GetSupportedAdsNetworksForType(string adType) =>
            _networks.Where(t => t.TypeName == adType).Select(t => new SupportedAdsNetwork { NetworkName = t.NetworkName });

        public SupportedAdsNetwork NextAdNetworkForType(int adTypeId) =>
            NextAdNetworkForType(SupportedAdsTypes.First(t => t.TypeId == adTypeId).TypeName);

        /// <summary>
        /// An unknown type name throws KeyNotFoundException from the dictionary.
        /// </summary>
        public SupportedAdsNetwork NextAdNetworkForType(string adTypeName) =>
            new SupportedAdsNetwork { NetworkName = _behaviours[adTypeName].Next().NetworkName };

        public void ReportAdNetworkSuccess(string adTypeName, string networkName) =>
            _behaviours[adTypeName].ReportNetworkSuccess(Find(adTypeName, networkName));

        public void ReportAdNetworkFail(string adTypeName, string networkName) =>
            _behaviours[adTypeName].ReportNetworkFail(Find(adTypeName, networkName));

        /// <summary>
        /// Throws InvalidOperationException when no entry matches both names.
        /// </summary>
        private AdsNetworkInfo Find(string adTypeName, string networkName) =>
            _networks.First(t => t.TypeName == adTypeName && t.NetworkName == networkName);
    }
}
