// Stand-in for UnityEngine.Networking: UnityWebRequest.Get over HttpClient (file:// read from disk); the result is seen on the frame after sending.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task m_Task;
        internal int m_Frame;

        /// <summary>Done from the next frame on; the request is waited for then, so frames stay deterministic.</summary>
        public override bool isDone
        {
            get
            {
                if (Time.frameCount <= m_Frame) return false;
                m_Task.Wait();
                return true;
            }
        }
    }

    public partial class UnityWebRequest
    {
        /// <summary>
        /// Requests here fail after 15 seconds, whereas UnityWebRequest's timeout defaults to 0,
        /// which means no timeout.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };
        /// <summary>Nothing native to release here.</summary>
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest() =>
            new UnityWebRequestAsyncOperation { m_Task = Task.Run(Fetch), m_Frame = Time.frameCount };

        async Task Fetch()
        {
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    downloadHandler.data = File.ReadAllBytes(new Uri(url).LocalPath);
                    responseCode = 200;
                }
                else
                {
                    using var resp = await s_Http.GetAsync(url);
                    responseCode = (long)resp.StatusCode;
                    downloadHandler.data = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) { isHttpError = true; error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Cannot connect to destination host" : e.Message;
            }
            isDone = true;
        }
    }
}
