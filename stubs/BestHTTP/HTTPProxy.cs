// Replacement of the BestHTTP library over System.Net.Http.HttpClient: an HTTP proxy the request goes through.
using System;

namespace BestHTTP
{
    public class HTTPProxy
    {
        internal Uri Address { get; private set; }

        public HTTPProxy(Uri address)
        {
            Address = address;
        }
    }
}
