/*
 * Brings the local asset cache in line with the configured content. Process first prunes cached
 * assets that are not in the configuration. For each entry it then either downloads it (when it is
 * missing or has a newer file timestamp), updates only its metadata (when it has a newer meta
 * timestamp), or leaves it alone. Downloaded assets are saved as they arrive. OnContentDownloaded
 * fires once every download has reported, or straight away when nothing needs fetching, and also
 * sets IsReady.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using obvenor.Config;
using obvenor.Utils;

namespace obvenor.Content
{
    public class ContentManager
    {
        private readonly ContentEntry[] _content;
        private readonly ContentDownloader _downloader;
        private readonly LocalContent _localContent;
        private int _assetsToDownloadCount;

        public event Action OnContentDownloaded = delegate { };
        
        public bool IsReady { get; private set; }

        public ContentManager(ContentEntry[] content)
        {
            _content = content;
            _downloader = new ContentDownloader();
            _localContent = new LocalContent();

            // Added in the constructor, so IsReady is already true when handlers attached later
            // run.
            OnContentDownloaded += () =>
            {
                IsReady = true;
            };
        }

        public void Process()
        {
            // Pruning runs before the null check, so a null content list empties the whole cache.
            _localContent.UpdateAssetsExistance(_content);

            if (_content == null)
            {
                OnContentDownloaded?.Invoke();
                return;
            }
            
            var assetsToProcess = new List<ContentEntry>();

            foreach (var entry in _content)
            {
                try
                {
                    // First throws when no cached asset matches, and the catch then queues the
                    // entry. For example, config file timestamp 5 against cached 3 means a
                    // download; equal file timestamps with meta 7 against 6 mean a metadata update
                    // only.
                    var asset = _localContent.Assets.First(t => t.Id == entry.Name);
                    if (entry.FileTimestamp > asset.FileTimestamp)
                    {
                        assetsToProcess.Add(entry);
                    }
                    else if (entry.MetaTimestamp > asset.MetaTimestamp)
                    {
                        _localContent.UpdateAssetMetadata(entry);
                    }
                }
                catch
                {
                    assetsToProcess.Add(entry);
                }
            }

            if (assetsToProcess.Count > 0)
            {
                // Set before any DownloadAsset call because video assets complete synchronously
                // inside it and already decrement the count.
                _assetsToDownloadCount = assetsToProcess.Count;
                Utils.Logger.Info("Downloading " + assetsToProcess.Count);
                _downloader.OnAssetDownloadCompleted += OnAssetDownloadCompleted;

                foreach (var asset in assetsToProcess)
                {
                    _downloader.DownloadAsset(asset);
                }
            }
            else
            {
                OnContentDownloaded?.Invoke();
            }
        }

        private void OnAssetDownloadCompleted(ContentAsset asset, bool success)
        {
            if (success)
            {
                _localContent.SaveAsset(asset);
            }

            // Failures count down too, so completion still fires when some downloads fail; with 3
            // queued and 1 failing, the third callback brings the count to 0.
            _assetsToDownloadCount--;
            if (_assetsToDownloadCount == 0)
                OnContentDownloaded?.Invoke();
        }

        public bool GetAsset(string id, out ContentAsset asset)
        {
            return _localContent.GetAsset(id, out asset);
        }

        public IEnumerable<ContentAsset> GetAllAssets()
        {
            return _localContent.GetAllAssets();
        }
    }
}
