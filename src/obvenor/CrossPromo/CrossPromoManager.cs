/*
 * Chooses one cross-promo video from the fed assets. Candidates have an Id starting with
 * "crosspromo_", are of type Video, have shows left and have not expired. A matching static image
 * is attached as the static frame when one exists. Each GetPromoData call uses up one show. A
 * click zeroes the counters of every known promo asset that shares the clicked target URL.
 * OnInitialized fires after each feed, whether or not a promo was chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using obvenor.Content;
using obvenor.Utils;

namespace obvenor.CrossPromo
{
    public class CrossPromoManager
    {
        public event Action OnInitialized = delegate { };

        /// <summary>
        /// Appended to on every FeedWithAssets call and never cleared; CrossPromoAdClicked searches
        /// it.
        /// </summary>
        private readonly List<ContentAsset> _assets = new List<ContentAsset>();

        private CrossPromoData _currentPromoData;

        public bool Ready => _currentPromoData != null;

        public void FeedWithAssets(IEnumerable<ContentAsset> assets)
        {
            var valid = new List<ContentAsset>();
            var assetsArray = assets as ContentAsset[] ?? assets.ToArray();

            foreach (var asset in assetsArray)
            {
                if (asset.Id.StartsWith("crosspromo_") && asset.Type == Config.ContentType.Video)
                {
                    _assets.Add(asset);

                    // Construction happens before the check, so assets with newer timestamps have
                    // their counter reset to ShowLimit first.
                    var data = new CrossPromoData(asset);
                    if (data.ShowCounter > 0)
                    {
                        // A ValidTo of 0 means no expiry; otherwise it is compared against
                        // TimeUtils.NowSeconds().
                        if (data.VideoAsset.ValidTo == 0 || TimeUtils.NowSeconds() < data.VideoAsset.ValidTo)
                        {
                            valid.Add(asset);
                        }
                    }
                }
            }

            // When nothing is valid, _currentPromoData keeps whatever an earlier feed set.
            if (valid.Count > 0)
            {
                _currentPromoData = new CrossPromoData(valid.RandomItem());

                // Example: "crosspromo_abc" looks for "crosspromostatic_abc".
                string idToFind = "crosspromostatic_" + _currentPromoData.VideoAsset.Id.Substring(
                    "crosspromo_".Length);

                if (assetsArray.Any(t => t.Id == idToFind))
                {
                    var staticAsset = assetsArray.First(t => t.Id == idToFind);
                    if (staticAsset.Type == Config.ContentType.Image)
                    {
                        var texture2D = new Texture2D(1, 1);
                        // If decoding fails, StaticFrame stays null and the video promo is still
                        // served.
                        if (texture2D.LoadImage(staticAsset.Bytes))
                        {
                            _currentPromoData.StaticFrame = texture2D;
                        }
                    }
                }
            }

            OnInitialized?.Invoke();
        }

        public CrossPromoData GetPromoData()
        {
            if (_currentPromoData != null)
            {
                // Each call counts as one show; the counter is checked only when FeedWithAssets
                // selects a promo.
                _currentPromoData.ShowCounter--;
            }

            return _currentPromoData;
        }

        public void CrossPromoAdClicked(CrossPromoData crossPromoData)
        {
            if (crossPromoData != null)
            {
                // Every promo asset with the same target URL gets a counter of 0, so none of them
                // is picked on the next feed unless newer timestamps reset it.
                var assets = _assets.Where(t => t.TargetUrl == crossPromoData.VideoAsset.TargetUrl);
                foreach (var asset in assets)
                {
                    var assetData = new CrossPromoData(asset);
                    assetData.ShowCounter = 0;
                }
            }
            else
            {
                Utils.Logger.Error("Cross Promo Data in CrossPromoAdClicked function is null");
            }
        }
    }
}
