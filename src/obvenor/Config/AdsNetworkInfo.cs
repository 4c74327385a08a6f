/*
 * Holds one ads network entry from the configuration; its Weight decides the order networks are
 * served in.
 */
using obvenor.Utils;

namespace obvenor.Config
{
    public struct AdsNetworkInfo : IWeighted
    {
        public int Id { get; set; }
        public int TypeId { get; set; }
        public string NetworkName { get; set; }
        public string TypeName { get; set; }
        public double Weight { get; set; }
    }
}
