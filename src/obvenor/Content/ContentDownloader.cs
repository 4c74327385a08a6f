/*
 * Turns configuration content entries into ContentAsset values. Video entries complete at once
 * without any bytes. Other entries are downloaded through the shared data downloader, using the
 * entry name as the data id, and are matched back through the pending list when their completion
 * arrives. Each outcome is raised on OnAssetDownloadCompleted with a success flag.
 */
using System;
using System.Collections.Generic;

namespace obvenor.Content
{
    public class ContentDownloader
    {
        /// <summary>
        /// For videos this is raised synchronously inside DownloadAsset, so handlers must be
        /// attached before the call.
        /// </summary>
        public event Action<ContentAsset, bool> OnAssetDownloadCompleted = delegate { };

        private readonly List<Config.ContentEntry> _downloadingContent = new List<Config.ContentEntry>();

        public ContentDownloader()
        {
            // Subscribed once per instance; from then on the handler receives every download of
            // the shared downloader.
            Obvenor.DataDownloader.OnDataDownloadCompleted += OnDownloadedData;
        }

        public void DownloadAsset(Config.ContentEntry info)
        {
            // Video entries carry only their FilePath and metadata; Bytes stays null.
            if (info.Type == Config.ContentType.Video)
            {
                ContentAsset asset = CreateContentAsset(info, null);
                OnAssetDownloadCompleted?.Invoke(asset, true);
            }
            else
            {
                // The entry stays on this list until its download ends.
                _downloadingContent.Add(info);
                Obvenor.DataDownloader.Download(info.Name, Obvenor.GetUrlFromFilePath(info.FilePath));
            }
        }

        /// <summary>
        /// Receives every shared download, including the config; only this downloader's own
        /// entries count as content completions.
        /// </summary>
        private void OnDownloadedData(MonoBehaviours.ObvenorDataDownloader.DownloadedData downloadedData)
        {
            // The entry leaves the list here, so a later download of the same name gets its own,
            // newer entry.
            int index = _downloadingContent.FindIndex(t => t.Name == downloadedData.DataId);
            // Completions whose id is not pending here, such as the config download, are ignored.
            if (index < 0)
                return;
            var entry = _downloadingContent[index];
            _downloadingContent.RemoveAt(index);

            if (downloadedData.Success)
            {
                Utils.Logger.Info("Downloaded " + downloadedData.Data.Length + " bytes");

                try
                {
                    var asset = CreateContentAsset(entry, downloadedData.Data);
                    OnAssetDownloadCompleted?.Invoke(asset, true);
                }
                catch
                {
                    // A failure reports a default asset with no Id, so listeners can count the
                    // failure but cannot tell which entry it was.
                    OnAssetDownloadCompleted?.Invoke(new ContentAsset(), false);
                }
            }
            else
            {
                Utils.Logger.Error("Failed while downloading file");
                OnAssetDownloadCompleted?.Invoke(new ContentAsset(), false);
            }
        }

        /// <summary>
        /// Copies the entry's fields across, with Name becoming Id, Limit becoming ShowLimit and
        /// Url becoming TargetUrl.
        /// </summary>
        private ContentAsset CreateContentAsset(Config.ContentEntry entry, byte[] data)
        {
            ContentAsset asset = new ContentAsset
            {
                Id = entry.Name,
                Type = entry.Type,
                FilePath = entry.FilePath,
                Bytes = data,
                FileTimestamp = entry.FileTimestamp,
                MetaTimestamp = entry.MetaTimestamp,
                TargetUrl = entry.Url,
                ShowLimit = entry.Limit,
                ValidTo = entry.ValidTo
            };
            
            return asset;
        }
    }
}
