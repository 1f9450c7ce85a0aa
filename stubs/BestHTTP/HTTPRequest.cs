// Replacement of the BestHTTP library over System.Net.Http.HttpClient: one request, sent on the thread pool, its
// callback delivered by HTTPManager.OnUpdate (which HTTPUpdateDelegator runs each frame).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
    /// <summary>
    /// Called once the request is done; response is null when no answer came (Exception then holds the cause).
    /// </summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        public Uri Uri { get; private set; }
        private readonly HTTPMethods methodType;
        private readonly bool isKeepAlive;
        private readonly OnRequestFinishedDelegate callback;
        private HTTPResponse response;

        public HTTPProxy Proxy { get; set; }
        public byte[] RawData { get; set; }

        /// <summary>
        /// When false, a request whose connection failed before any answer is sent once more.
        /// </summary>
        public bool DisableRetry { get; set; }

        public Exception Exception { get; private set; }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            this.methodType = methodType;
            this.isKeepAlive = isKeepAlive;
            this.callback = callback;
            // A POST is not resent unless the caller turns retry on.
            DisableRetry = true;
        }

        public HTTPRequest Send()
        {
            HTTPUpdateDelegator.CheckInstance();
            Task.Run(Run);
            return this;
        }

        private async Task Run()
        {
            int attempts = DisableRetry ? 1 : 2;
            for (int attempt = 1; attempt <= attempts; attempt++)
            {
                try
                {
                    using (var message = BuildMessage())
                    using (var answer = await HTTPManager.GetClient(Proxy).SendAsync(message).ConfigureAwait(false))
                    {
                        byte[] body = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        response = new HTTPResponse((int)answer.StatusCode, body);
                        Exception = null;
                    }
                    break;
                }
                catch (HttpRequestException ex)
                {
                    Exception = ex;
                }
                catch (Exception ex)
                {
                    // Timeouts and anything else are not retried.
                    Exception = ex;
                    break;
                }
            }
            HTTPManager.EnqueueFinished(this);
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(methodType.ToString().ToUpperInvariant()), Uri);
            message.Headers.ConnectionClose = !isKeepAlive;
            message.Content = new ByteArrayContent(RawData ?? new byte[0]);
            return message;
        }

        internal void CallCallback()
        {
            if (callback != null)
            {
                callback(this, response);
            }
        }
    }
}
