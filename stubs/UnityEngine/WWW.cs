// Stand-in for the Unity engine's WWW (no Unity runs here): reads files (path or file://) and http(s) URLs on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        volatile bool m_done;
        byte[] m_bytes;
        string m_error;

        public string url { get; private set; }
        /// <summary>True once the request finished (a coroutine yielding this WWW resumes then).</summary>
        public bool isDone { get { return m_done; } }
        /// <summary>Null on success, else the error text.</summary>
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done && m_bytes != null ? m_bytes : new byte[0]; } }

        /// <summary>The image's size read from a PNG header (1x1 otherwise); pixels are not decoded.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                int w = 1, h = 1;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                {
                    w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                }
                return new Texture2D(w, h) { name = Path.GetFileNameWithoutExtension(url) };
            }
        }

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                Task.Run(() => Fetch(url));
            else
                ReadFile(url);
        }

        void ReadFile(string path)
        {
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                path = Uri.UnescapeDataString(path.Substring("file://".Length));
            try { m_bytes = File.ReadAllBytes(path); }
            catch (Exception e) { m_error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + path : e.Message; }
            m_done = true;
        }

        async Task Fetch(string u)
        {
            try
            {
                using (HttpResponseMessage r = await s_http.GetAsync(u))
                {
                    m_bytes = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e) { m_error = e.Message; }
            m_done = true;
        }

        public void Dispose() { }
    }
}
