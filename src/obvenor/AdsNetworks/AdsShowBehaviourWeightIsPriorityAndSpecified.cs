using System.Collections.Generic;
using System.Linq;
using obvenor.Config;

namespace obvenor.AdsNetworks
{
    /// <summary>
    /// Serves networks from highest weight down, repeating each one as many times as its metadata
    /// count says before moving to the next.
    /// </summary>
    public class AdsShowBehaviourWeightIsPriorityAndSpecified : IAdsShowBehaviour
    {
        private AdsNetworkInfo[] _networks;
        private int _currentNetworkLeft;
        private Stack<AdsNetworkInfo> _networksStacks;

        public void Initialize(AdsNetworkInfo[] networks)
        {
            // Sorted ascending because the stack constructor pushes items in this order, so the
            // highest weight ends on top and is served first.
            _networks = networks.OrderBy(t => t.Weight).ToArray();
            GenerateStackIfNeed();
        }

        public void ReportNetworkSuccess(AdsNetworkInfo network)
        {
        }

        public void ReportNetworkFail(AdsNetworkInfo network)
        {
            // A failure drops the current network at once, even with repeats left, and loads the
            // next network's count.
            _networksStacks.Pop();
            StackUpdated();
            GenerateStackIfNeed();
        }

        /// <summary>
        /// Counts one use of the top network; when its count is spent it pops and recurses,
        /// refilling the stack once it runs empty.
        /// </summary>
        public AdsNetworkInfo Next()
        {
            GenerateStackIfNeed();

            if (_currentNetworkLeft > 0)
            {
                _currentNetworkLeft--;
                return _networksStacks.Peek();
            }
            
            // A metadata count of zero or less makes this pop straight away, so such a network is
            // skipped. If every network has such a count, popping would only refill the stack and
            // recurse forever, so the top one is served instead.
            if (_networks.All(t => RepeatCount(t) <= 0))
                return _networksStacks.Peek();
            _networksStacks.Pop();
            StackUpdated();
            return Next();
        }

        private void GenerateStackIfNeed()
        {
            if (_networksStacks == null || _networksStacks.Count == 0)
            {
                // Stack is rebuilt from the full sorted list whenever it empties, so selection
                // cycles forever.
                _networksStacks = new Stack<AdsNetworkInfo>(_networks);
                StackUpdated();
            }
        }

        private void StackUpdated()
        {
            if (_networksStacks.Count > 0)
            {
                _currentNetworkLeft = RepeatCount(_networksStacks.Peek());
            }
        }

        // Repeat count comes from a metadata key equal to the network name; without the key each
        // network is served once per cycle.
        private static int RepeatCount(AdsNetworkInfo network)
        {
            return Obvenor.HasMetadataKey(network.NetworkName)
                ? Obvenor.GetMetadataValue(network.NetworkName, 0)
                : 1;
        }
    }
}
