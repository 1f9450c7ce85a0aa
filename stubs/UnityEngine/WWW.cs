// Stand-in for the Unity engine: WWW, WWWForm, AssetBundle and Caching. WWW does the request for
// real (HttpClient; file:// URLs read the file) and a coroutine yielding it waits until it is
// done. Asset bundles are not read from files: a bundle's assets are the ones the host part
// registered (Host.RegisterResource), found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();

        private readonly Task m_Task;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private AssetBundle m_AssetBundle;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_Task = Run(url, postData, headers);
        }

        private WWW(string url, AssetBundle bundle)
        {
            this.url = url;
            m_AssetBundle = bundle;
            m_Task = Task.CompletedTask;
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>Null when the request succeeded, else what went wrong.</summary>
        public string error { get { return isDone ? m_Error : null; } }
        public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public AssetBundle assetBundle { get { return m_AssetBundle; } }

        private async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
        }

        /// <summary>The bundle at url: done at once, holding the host part's registered assets.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            // The version and crc arguments are ignored here. Unity's method uses the version to
            // select a cached copy and checks the crc against the bundle.
            AssetBundle bundle = new AssetBundle();
            bundle.name = url;
            return new WWW(url, bundle);
        }

        /// <summary>
        /// This is empty in the stub. Unity's Dispose stops and frees a running request, but here
        /// the task keeps running.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class WWWForm
    {
        private readonly string m_Boundary = "----standin" + Guid.NewGuid().ToString("N");
        private readonly MemoryStream m_Body = new MemoryStream();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            string head = "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName +
                          "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
            byte[] headBytes = Encoding.UTF8.GetBytes(head);
            m_Body.Write(headBytes, 0, headBytes.Length);
            m_Body.Write(contents, 0, contents.Length);
            m_Body.Write(new byte[] { 13, 10 }, 0, 2);
        }

        /// <summary>The multipart body, closed by the final boundary.</summary>
        public byte[] data
        {
            get
            {
                byte[] tail = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
                MemoryStream all = new MemoryStream();
                m_Body.WriteTo(all);
                all.Write(tail, 0, tail.Length);
                return all.ToArray();
            }
        }

        public Hashtable headers
        {
            get
            {
                Hashtable h = new Hashtable();
                h["Content-Type"] = "multipart/form-data; boundary=\"" + m_Boundary + "\"";
                return h;
            }
        }
    }

    public sealed class AssetBundle : Object
    {
        internal AssetBundle() { }

        /// <summary>The asset of that name, as registered by the host part.</summary>
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest(Resources.Load(name, type));
        }

        /// <summary>
        /// This does nothing here. Unity frees the bundle and, when given true, also destroys the
        /// objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) : base(true) { this.asset = asset; }

        public Object asset { get; private set; }
    }

    public static class Caching
    {
        /// <summary>
        /// This is always true in the stub. In Unity it stays false until the cache is ready.
        /// </summary>
        public static bool ready { get { return true; } }
    }
}
