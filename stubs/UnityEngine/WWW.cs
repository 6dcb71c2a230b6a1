// Part of the stand-in for Unity's engine API (not Unity's code): WWW and WWWForm over a real HttpClient.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A real HTTP request started by the constructor (GET, or POST when postData is given). Each
    /// request is registered with Host.TrackRequest so Host.Frame can wait for it briefly.
    /// </summary>
    public sealed class WWW
    {
        internal static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// When set (e.g. "http://127.0.0.1:5123"), every request's scheme://host[:port] is replaced by
        /// it and the original host is sent in the X-Original-Host header (not a Unity member).
        /// </summary>
        public static string hostOverride;
        /// <summary>Seconds before a request is abandoned with the HttpClient's own error message.</summary>
        const float requestTimeout = 30f;
        public const string OriginalHostHeader = "X-Original-Host";

        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Texture2D m_Texture;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Hashtable headers)
        {
            string target = Redirect(url, out string originalHost);
            Task t = Task.Run(() => Send(target, originalHost, postData, headers));
            Host.TrackRequest(t);
        }

        /// <summary>The URL as it will be sent: with hostOverride set, its scheme://host[:port] replaced by
        /// it; originalHost is the replaced host[:port], or null when the URL was kept.</summary>
        public static string Redirect(string url, out string originalHost)
        {
            originalHost = null;
            string target = hostOverride;
            if (string.IsNullOrEmpty(target) || url == null) return url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) return url;
            originalHost = uri.Authority;
            return target.TrimEnd('/') + uri.PathAndQuery;
        }

        async Task Send(string target, string originalHost, byte[] postData, Hashtable headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                if (originalHost != null) request.Headers.TryAddWithoutValidation(OriginalHostHeader, originalHost);
                string contentType = null;
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string key = h.Key?.ToString(), value = h.Value?.ToString();
                        if (key == null) continue;
                        if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = value; continue; }
                        request.Headers.TryAddWithoutValidation(key, value);
                    }
                if (postData != null)
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                    request.Content = content;
                }
                using (var timeout = new CancellationTokenSource())
                {
                    timeout.CancelAfter(TimeSpan.FromSeconds(requestTimeout));
                    using (HttpResponseMessage response = await client.SendAsync(request, timeout.Token).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        m_Bytes = body ?? new byte[0];
                        if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        public bool isDone => m_Done;
        /// <summary>Null on success; "code reason" for a non-2xx status; the exception message on failure.</summary>
        public string error => m_Done ? m_Error : null;
        public int size => m_Done ? m_Bytes.Length : 0;

        public string text
        {
            get
            {
                if (!m_Done) return "";
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        /// <summary>A blank placeholder texture (sized from a PNG body when there is one).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D { name = "" };
                    if (m_Done) m_Texture.LoadImage(m_Bytes);
                }
                return m_Texture;
            }
        }

        public static string UnEscapeURL(string s) => s == null ? null : WebUtility.UrlDecode(s);
    }

    /// <summary>Fields sent as application/x-www-form-urlencoded (Uri.EscapeDataString, joined by &amp;).</summary>
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
