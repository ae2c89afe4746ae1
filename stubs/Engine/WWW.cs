// Stand-in for the Unity engine (4.x API): WWW, AssetBundle, TextAsset and Resources.
// WWW really reads file:// URLs and plain paths, and really sends HTTP GET and POST, on a background
// thread. Asset bundles use a stand-in format, not Unity's: a first line "TextAsset" followed by the
// asset's raw bytes, or a first line "GameObject" followed by its component type names, one a line.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private volatile bool m_isDone;
        private volatile int m_doneFrame;
        private volatile float m_progress;
        private byte[] m_bytes;
        private string m_error;
        private AssetBundle m_assetBundle;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Task.Run(() => Load(postData));
        }

        public string url { get; private set; }

        // As in the player, a result shows at the next frame, never within the frame that asked.
        public bool isDone { get { return m_isDone && EngineLoop.frameCount > m_doneFrame; } }

        public float progress { get { return m_progress; } }

        public string error { get { return isDone ? m_error : null; } }

        public byte[] bytes { get { return isDone ? m_bytes : null; } }

        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_assetBundle == null && bytes != null)
                {
                    m_assetBundle = new AssetBundle { mainAsset = AssetBundle.LoadAsset(bytes) };
                }
                return m_assetBundle;
            }
        }

        private void Load(byte[] postData)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    LoadHttp(postData);
                }
                else
                {
                    m_bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
                }
            }
            catch (Exception e)
            {
                m_error = (e.InnerException ?? e).Message;
            }
            m_progress = 1f;
            m_doneFrame = EngineLoop.frameCount;
            m_isDone = true;
        }

        private void LoadHttp(byte[] postData)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            using (HttpResponseMessage response = s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token).Result)
            {
                long? length = response.Content.Headers.ContentLength;
                MemoryStream body = new MemoryStream();
                using (Stream stream = response.Content.ReadAsStreamAsync().Result)
                {
                    byte[] buffer = new byte[16384];
                    int read;
                    while ((read = stream.ReadAsync(buffer, 0, buffer.Length, m_cancel.Token).Result) > 0)
                    {
                        body.Write(buffer, 0, read);
                        if (length > 0)
                        {
                            m_progress = Math.Min(0.99f, body.Length / (float)length);
                        }
                    }
                }
                m_bytes = body.ToArray();
                if (!response.IsSuccessStatusCode)
                {
                    m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        public void Dispose()
        {
            m_cancel.Cancel();
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public class AssetBundle : Object
    {
        public Object mainAsset;

        // Reads the stand-in bundle format described at the top of this file.
        internal static Object LoadAsset(byte[] data)
        {
            int lineEnd = Array.IndexOf(data, (byte)'\n');
            string kind = Encoding.UTF8.GetString(data, 0, lineEnd < 0 ? data.Length : lineEnd).Trim();
            if (kind == "TextAsset")
            {
                byte[] content = new byte[lineEnd < 0 ? 0 : data.Length - lineEnd - 1];
                Array.Copy(data, data.Length - content.Length, content, 0, content.Length);
                return new TextAsset { bytes = content };
            }
            if (kind == "GameObject")
            {
                GameObject asset = new GameObject("asset", false);
                string[] lines = Encoding.UTF8.GetString(data).Split('\n');
                for (int i = 1; i < lines.Length; i++)
                {
                    if (lines[i].Trim().Length > 0)
                    {
                        asset.AddComponent(lines[i].Trim());
                    }
                }
                return asset;
            }
            Debug.LogError("not an asset bundle");
            return null;
        }
    }

    public static class Resources
    {
        // Loads Application.dataPath + "/Resources/" + path, in the stand-in bundle format.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            if (!File.Exists(file))
            {
                return null;
            }
            Object asset = AssetBundle.LoadAsset(File.ReadAllBytes(file));
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
