// Stand-in for the Unity engine: WWW downloads over real HTTP (GET, form POST; the standard http_proxy setting applies), WWWForm and AssetBundle.
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class AssetBundle : Object { }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }

    public sealed class WWW : IWaitable
    {
        static HttpClient client;
        static string clientProxy;

        // http_proxy is read for each request (a test points it at a server started on any port); the client is
        // made again when it changed.
        static HttpClient Client()
        {
            string proxy = System.Environment.GetEnvironmentVariable("http_proxy") ?? "";
            if (client == null || proxy != clientProxy)
            {
                HttpClientHandler handler = new HttpClientHandler();
                if (proxy != "") handler.Proxy = new WebProxy(proxy);
                client = new HttpClient(handler) { Timeout = System.TimeSpan.FromSeconds(10) };
                clientProxy = proxy;
            }
            return client;
        }

        readonly string url;
        bool done;
        byte[] data = new byte[0];
        string failure;

        // The request runs to its end at once, as if the network answered within the frame, so runs repeat
        // exactly; a coroutine that yields this goes on at its next step.
        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
            }
            catch (System.Exception e) { Finish(null, e.Message); return; }
            Task.Run(() => Fetch(request)).Wait();
        }

        async Task Fetch(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await Client().SendAsync(request).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (System.Exception e) { Finish(null, e.GetBaseException().Message); }
        }

        void Finish(byte[] body, string error)
        {
            data = body ?? new byte[0];
            failure = error;
            done = true;
        }

        bool IWaitable.keepWaiting { get { return !done; } }

        public bool isDone { get { return done; } }

        // Null when the request succeeded; otherwise the HTTP status or the failure's message.
        public string error { get { return failure; } }

        public byte[] bytes { get { return data; } }

        public string text { get { return TextAsset.Decode(data); } }

        // A texture sized from the downloaded PNG/JPEG header (8x8 when the bytes are no image), named after the file.
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8);
                t.LoadImage(data);
                t.name = FileName();
                return t;
            }
        }

        public AudioClip audioClip { get { return new AudioClip(FileName(), 0f); } }

        string FileName()
        {
            string name = url;
            int q = name.IndexOf('?');
            if (q >= 0) name = name.Substring(0, q);
            name = name.Substring(name.LastIndexOf('/') + 1);
            return System.IO.Path.GetFileNameWithoutExtension(name);
        }

        // Downloads here are never asset bundles.
        public AssetBundle assetBundle { get { return null; } }

        // Form-URL encoding: UTF-8, '+' for a space.
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }
}
