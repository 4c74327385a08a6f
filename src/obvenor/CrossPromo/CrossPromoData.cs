/*
 * Wraps a cross-promo content asset with per-asset state kept in PlayerPrefs under keys built from
 * the asset Id: a remaining show counter and the last file and meta timestamps seen. Creating an
 * instance resets the counter to the asset's ShowLimit when the asset is new or its timestamps are
 * newer. Every instance for the same Id shares that stored state.
 */
using System;
using UnityEngine;
using obvenor.Content;
using obvenor.Utils;

namespace obvenor.CrossPromo
{
    public class CrossPromoGif
    {
        public int Width;
        public int Height;
        public Frame[] Frames;
        
        [Serializable]
        public struct Frame
        {
            public Texture2D Texture;
            public float Duration;
        }
    }

    public class CrossPromoData
    {
        public ContentAsset VideoAsset;
        public Texture2D StaticFrame;

        public CrossPromoData(ContentAsset videoAsset)
        {
            VideoAsset = videoAsset;

            // Example: a stored file timestamp of 100 and an asset timestamp of 120 reset the
            // counter to ShowLimit and store 120; equal non-zero timestamps keep the counter as it
            // is.
            if (VideoAsset.FileTimestamp > FileTimestamp || VideoAsset.MetaTimestamp > MetaTimestamp ||
                FileTimestamp == 0 || MetaTimestamp == 0)
            {
                ShowCounter = VideoAsset.ShowLimit;
                FileTimestamp = VideoAsset.FileTimestamp;
                MetaTimestamp = VideoAsset.MetaTimestamp;
            }
        }

        private string PrefId => VideoAsset.Id;

        public int ShowCounter
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so an asset never set up counts as
            // having no shows left.
            get => PlayerPrefs.GetInt("ShowCounter_" + PrefId);
            set => PlayerPrefs.SetInt("ShowCounter_" + PrefId, value);
        }

        private long FileTimestamp
        {
            get
            {
                // Kept as strings because PlayerPrefs has no long setter; a missing or unparsable
                // value reads as 0, which forces a reset in the constructor.
                if (long.TryParse( PlayerPrefs.GetString("FileTimestamp_" + PrefId), out var result))
                {
                    return result;
                }

                return 0;
            }
            set => PlayerPrefs.SetString("FileTimestamp_" + PrefId, value.ToString());
        }

        private long MetaTimestamp
        {
            get
            {
                if (long.TryParse( PlayerPrefs.GetString("MetaTimestamp_" + PrefId), out var result))
                {
                    return result;
                }

                return 0;
            }
            set => PlayerPrefs.SetString("MetaTimestamp_" + PrefId, value.ToString());
        }
    }
}
