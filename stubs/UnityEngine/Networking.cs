// Stand-in for UnityEngine.Networking's UnityWebRequest: no network; local file paths and file:// URLs are read,
// a texture download gives a blank placeholder texture named after the file.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        internal Texture2D tex;
        public Texture2D texture => tex;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public string url { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; }
        public UnityWebRequest(string url) { this.url = url; downloadHandler = new DownloadHandler(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            op.onActivate = Fetch;
            Engine.pendingOps.Add(op);
            return op;
        }

        void Fetch()
        {
            var path = url != null && url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            if (string.IsNullOrEmpty(path) || path.Contains("://") || !File.Exists(path))
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
                return;
            }
            downloadHandler.bytes = File.ReadAllBytes(path);
            if (downloadHandler is DownloadHandlerTexture t) t.tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
            result = Result.Success;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }
}
