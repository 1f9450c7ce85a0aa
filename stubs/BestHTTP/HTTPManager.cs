// Replacement of the BestHTTP library over System.Net.Http.HttpClient: the shared clients and the main-thread
// delivery of finished requests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace BestHTTP
{
    /// <summary>
    /// Requests run on the thread pool; a finished request waits in a queue until OnUpdate is called, and its
    /// callback then runs on the thread calling OnUpdate (in the game, once a frame on the main thread).
    /// </summary>
    public static class HTTPManager
    {
        /// <summary>
        /// Time allowed for one request, as the library's default request timeout.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);

        private static readonly ConcurrentQueue<HTTPRequest> finished = new ConcurrentQueue<HTTPRequest>();
        private static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

        /// <summary>
        /// One client per proxy address (an empty key for direct requests), kept for the life of the process.
        /// </summary>
        internal static HttpClient GetClient(HTTPProxy proxy)
        {
            string key = proxy != null && proxy.Address != null ? proxy.Address.ToString() : string.Empty;
            lock (clients)
            {
                HttpClient client;
                if (!clients.TryGetValue(key, out client))
                {
                    var handler = new HttpClientHandler();
                    if (key.Length > 0)
                    {
                        handler.Proxy = new WebProxy(proxy.Address);
                        handler.UseProxy = true;
                    }
                    else
                    {
                        handler.UseProxy = false;
                    }
                    client = new HttpClient(handler);
                    client.Timeout = RequestTimeout;
                    clients[key] = client;
                }
                return client;
            }
        }

        internal static void EnqueueFinished(HTTPRequest request)
        {
            finished.Enqueue(request);
        }

        /// <summary>
        /// Delivers the callbacks of every request finished so far, on the calling thread. A callback that throws
        /// is logged and the rest are still delivered.
        /// </summary>
        public static void OnUpdate()
        {
            HTTPRequest request;
            while (finished.TryDequeue(out request))
            {
                try
                {
                    request.CallCallback();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("BestHTTP: callback of " + request.Uri + " threw: " + ex);
                }
            }
        }
    }
}
