// Stand-in for UnityEngine.Networking's UnityWebRequest as src uses it: local files only (file:// or a path), read at once; a PNG body decodes into a Texture2D.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string error { get; internal set; }
        internal virtual void Received() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Received() { texture = Png.Decode(data); if (texture == null) error = "Failed to decode the image"; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        /// <summary>
        /// This constructor attaches a plain DownloadHandler, whereas Unity's
        /// UnityWebRequest(string) attaches no download handler.
        /// </summary>
        public UnityWebRequest(string url) { this.url = url; downloadHandler = new DownloadHandler(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = url ?? "";
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(path.Substring(7));
            if (path.Contains("://")) { result = Result.ConnectionError; error = "Cannot connect to destination host"; }
            else if (!File.Exists(path)) { result = Result.ConnectionError; error = "Cannot connect to destination host"; responseCode = 0; }
            else
            {
                downloadHandler.data = File.ReadAllBytes(path);
                downloadHandler.Received();
                responseCode = 200;
                if (downloadHandler.error != null) { result = Result.DataProcessingError; error = downloadHandler.error; }
                else result = Result.Success;
            }
            isDone = true;
            return new UnityWebRequestAsyncOperation { webRequest = this, isDone = true, progress = 1f };
        }
        /// <summary>
        /// The body is empty, whereas Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }

    // Non-interlaced 8-bit greyscale, grey+alpha, RGB and RGBA PNGs.
    static class Png
    {
        static uint BE(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
        public static Texture2D Decode(byte[] png)
        {
            if (png == null || png.Length < 8 || png[0] != 0x89 || png[1] != 'P') return null;
            int w = 0, h = 0, depth = 0, type = 0, interlace = 0;
            var idat = new MemoryStream();
            for (int o = 8; o + 8 <= png.Length;)
            {
                int len = (int)BE(png, o); string t = System.Text.Encoding.ASCII.GetString(png, o + 4, 4);
                if (t == "IHDR") { w = (int)BE(png, o + 8); h = (int)BE(png, o + 12); depth = png[o + 16]; type = png[o + 17]; interlace = png[o + 20]; }
                else if (t == "IDAT") idat.Write(png, o + 8, len);
                else if (t == "IEND") break;
                o += 12 + len;
            }
            int ch = type switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
            if (w <= 0 || h <= 0 || depth != 8 || ch == 0 || interlace != 0) return null;
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] d = raw.ToArray();
            int stride = w * ch;
            if (d.Length < (stride + 1) * h) return null;
            var cur = new byte[stride]; var prev = new byte[stride];
            var tex = new Texture2D(w, h);
            for (int y = 0; y < h; y++)
            {
                int f = d[y * (stride + 1)], s = y * (stride + 1) + 1;
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0, x = d[s + i];
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    cur[i] = (byte)(f switch { 1 => x + a, 2 => x + b, 3 => x + ((a + b) >> 1), 4 => x + (pa <= pb && pa <= pc ? a : pb <= pc ? b : c), _ => x });
                }
                for (int i = 0; i < w; i++)
                {
                    int k = i * ch;
                    Color32 col = ch switch
                    {
                        1 => new Color32(cur[k], cur[k], cur[k], 255),
                        2 => new Color32(cur[k], cur[k], cur[k], cur[k + 1]),
                        3 => new Color32(cur[k], cur[k + 1], cur[k + 2], 255),
                        _ => new Color32(cur[k], cur[k + 1], cur[k + 2], cur[k + 3]),
                    };
                    tex.SetPixel(i, h - 1 - y, col);
                }
                (cur, prev) = (prev, cur);
            }
            return tex;
        }
    }
}
