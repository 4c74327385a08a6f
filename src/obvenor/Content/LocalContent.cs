/*
 * Persists the list of content assets in a single binary file under
 * Application.persistentDataPath. The constructor loads the file, keeping an empty list if the
 * file is missing or unreadable. Saving, metadata updates and pruning each rewrite the whole file
 * from the in-memory list. Reading goes through a binder that limits which types can be built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine;

namespace obvenor.Content
{
    public class LocalContent
    {
        /// <summary>
        /// The in-memory list is the source of truth; the file mirrors it after each change, and a
        /// successful load replaces it wholesale.
        /// </summary>
        private List<ContentAsset> _assets;
        private readonly BinaryFormatter _formatter;

        /// <summary>
        /// Limits what the formatter may build while reading the file to the asset list and
        /// obvenor types from the asset assembly.
        /// </summary>
        private sealed class AssetsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for names it cannot resolve; either that or a
                // disallowed type throws, which aborts deserialization, and LoadLocalFiles catches
                // the exception.
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type != null && IsAllowed(type))
                {
                    return type;
                }

                throw new SerializationException("Unexpected type in assets file: " + typeName);
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, unwrapping nested arrays one level at a
                // time.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                // Passes only List<ContentAsset> itself, or types from ContentAsset's assembly
                // whose namespace starts with "obvenor".
                return type == typeof(List<ContentAsset>)
                       || (type.Assembly == typeof(ContentAsset).Assembly
                           && type.Namespace != null
                           && type.Namespace.StartsWith("obvenor"));
            }
        }

        public LocalContent()
        {
            _assets = new List<ContentAsset>();
            // The binder must be in place before LoadLocalFiles, which reads through this
            // formatter.
            _formatter = new BinaryFormatter { Binder = new AssetsBinder() };
            
            LoadLocalFiles();

            foreach (var asset in _assets)
            {
                Utils.Logger.Info("Asset id: " + asset.Id);
                Utils.Logger.Info("Asset type: " + asset.Type);
                Utils.Logger.Info("Asset file path: " + asset.FilePath);
                Utils.Logger.Info("Asset bytes count: " + (asset.Bytes == null ? 0 : asset.Bytes.Length));
                Utils.Logger.Info("Asset timestamp: " + asset.FileTimestamp);
                Utils.Logger.Info("Asset target url: " + asset.TargetUrl);
                Utils.Logger.Info("Asset show limit: " + asset.ShowLimit);
            }
        }

        /// <summary>
        /// Exposes the live list, so it sees later changes, and changing the list while it is being
        /// enumerated throws.
        /// </summary>
        public IEnumerable<ContentAsset> Assets => _assets;

        private string FilePath => Application.persistentDataPath + "/ObvenorData.dat";
        
        /// <summary>
        /// Replaces the asset with the same Id or appends a new one, so this path keeps one asset
        /// per Id; it then rewrites the file.
        /// </summary>
        public void SaveAsset(ContentAsset asset)
        {
            Utils.Logger.Info("Saving: " + asset.Id);
            int index = _assets.FindIndex(t => t.Id == asset.Id);

            if (index >= 0)
            {
                _assets[index] = asset;
            }
            else
            {
                _assets.Add(asset);
            }
            
            Save();
        }

        /// <summary>
        /// Returns the first asset whose Id matches; on a miss it logs an error and gives back a
        /// default asset.
        /// </summary>
        public bool GetAsset(string id, out ContentAsset asset)
        {
            foreach (var a in _assets)
            {
                if (a.Id == id)
                {
                    asset = a;
                    return true;
                }
            }
            
            Utils.Logger.Error("Couldn't find an asset: " + id);
            asset = new ContentAsset();
            return false;
        }

        public ContentAsset[] GetAllAssets()
        {
            // Returns a snapshot, so later changes to the list do not affect the caller.
            return _assets.ToArray();
        }

        /// <summary>
        /// Updates only the first asset with a matching Id, keeping its Bytes and Id, and writes
        /// the file only when a match is found.
        /// </summary>
        public void UpdateAssetMetadata(Config.ContentEntry entry)
        {
            for (int i = 0; i < _assets.Count; i++)
            {
                if (_assets[i].Id == entry.Name)
                {
                    var asset = _assets[i];
                    asset.Type = entry.Type;
                    asset.FilePath = entry.FilePath;
                    asset.FileTimestamp = entry.FileTimestamp;
                    asset.MetaTimestamp = entry.MetaTimestamp;
                    asset.TargetUrl = entry.Url;
                    asset.ShowLimit = entry.Limit;
                    asset.ValidTo = entry.ValidTo;
                    _assets[i] = asset;
                    Save();
                    break;
                }
            }
        }

        public void UpdateAssetsExistance(IEnumerable<Config.ContentEntry> content)
        {
            if (content == null)
            {
                _assets.Clear();
            }
            else
            {
                // Materialized once so the content is not re-enumerated for every cached asset.
                var configContent = content as Config.ContentEntry[] ?? content.ToArray();
                // Walks backwards so RemoveAt does not shift items that have not been checked yet:
                // for assets [a, b, c] and config [b], it removes c, keeps b, then removes a.
                for (int i = _assets.Count - 1; i >= 0; i--)
                {
                    if (configContent.All(t => t.Name != _assets[i].Id))
                    {
                        _assets.RemoveAt(i);
                    }
                }
            }
            
            // Writes the file even when nothing was removed.
            Save();
        }

        private void Save()
        {
            // FileMode.Create truncates any existing file, so every save writes the full list.
            using (Stream stream = new FileStream(FilePath, FileMode.Create))
            {
                _formatter.Serialize(stream, _assets);
            }
        }

        private void LoadLocalFiles()
        {
            if (File.Exists(FilePath))
            {
                using (Stream stream = new FileStream(FilePath, FileMode.Open))
                {
                    try
                    {
                        // If the root object is not a List<ContentAsset>, the cast yields null,
                        // the error is logged and the list stays empty.
                        var loadedAssets = _formatter.Deserialize(stream) as List<ContentAsset>;
                        if (loadedAssets != null)
                        {
                            _assets = loadedAssets;
                            Utils.Logger.Info($"Loaded {_assets.Count} assets from {FilePath}");
                        }
                        else
                        {
                            Utils.Logger.Error("Couldn't load assets from " + FilePath);
                        }
                    }
                    catch (Exception)
                    {
                        // Any read failure, including a type the binder rejects, leaves the empty
                        // list from the constructor.
                        Utils.Logger.Error("Couldn't load assets from " + FilePath);
                    }
                }
            }
        }
    }
}
