/*
 * Builds a CrossPromoData from a content asset and raises OnFinishedParsing with it. Image bytes
 * are decoded into a texture, and a decode failure raises the event with null. Videos pass through
 * without decoding. Other content types raise no event.
 */
using System;
using UnityEngine;
using obvenor.Content;
using obvenor.Utils;

namespace obvenor.CrossPromo
{
    public class CrossPromoDataParser
    {
        public event Action<CrossPromoData> OnFinishedParsing = delegate { }; 
        
        public void Parse(ContentAsset asset)
        {
            switch (asset.Type)
            {
                case Config.ContentType.Image:
                {
                    // The 1×1 size is a placeholder; LoadImage resizes the texture to the decoded
                    // image.
                    var texture2D = new Texture2D(1, 1);

                    if (texture2D.LoadImage(asset.Bytes))
                    {
                        var data = new CrossPromoData(asset) {StaticFrame = texture2D};
                        OnFinishedParsing?.Invoke(data);
                    }
                    else
                    {
                        Utils.Logger.Error("Couldn't extract a texture from asset");
                        OnFinishedParsing?.Invoke(null);
                    }
                    break;
                }
                
                case Config.ContentType.Video:
                {
                    // Constructing the data can reset the stored show counter when the asset has
                    // newer timestamps.
                    var data = new CrossPromoData(asset);
                    OnFinishedParsing?.Invoke(data);
                    break;
                }
            }
        }
    }
}
