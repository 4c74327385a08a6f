/*
 * Downloads URLs with UnityWebRequest in coroutines on this component. Each result, tagged with
 * the caller's data id, is broadcast to every OnDataDownloadCompleted subscriber. Listeners tell
 * their own results apart by the id.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using obvenor.Utils;

namespace obvenor.MonoBehaviours
{
    public class ObvenorDataDownloader : MonoBehaviour
    {
        public struct DownloadedData
        {
            public string DataId;
            /// <summary>
            /// Null when the download fails.
            /// </summary>
            public byte[] Data;
            public bool Success;

            public DownloadedData(string dataId, byte[] data, bool success)
            {
                DataId = dataId;
                Data = data;
                Success = success;
            }
        }

        public event Action<DownloadedData> OnDataDownloadCompleted = delegate { };

        public void Download(string dataId, string url)
        {
            // The coroutine belongs to this component, so it stops if the GameObject is
            // deactivated or destroyed, and then no completion is raised.
            StartCoroutine(GetData(dataId, url));
        }

        private IEnumerator GetData(string dataId, string url)
        {
            Utils.Logger.Info("Downloading from: " + url);
            var www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            // Network failures and HTTP error statuses both report failure with null data.
            if (www.isNetworkError || www.isHttpError)
            {
                Utils.Logger.Error("error occurred while downloading: " + www.error);
                OnDataDownloadCompleted(new DownloadedData(dataId, null, false));
            }
            else
            {
                // Handlers run synchronously here, before the request is disposed.
                OnDataDownloadCompleted(new DownloadedData(dataId, www.downloadHandler.data, true));
            }
            // The listeners have had the data; this releases the request and its native buffers.
            www.Dispose();
        }
    }
}
