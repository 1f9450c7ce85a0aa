// Replacement of the BestHTTP library over System.Net.Http.HttpClient: the server's answer to one request.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; private set; }

        private readonly byte[] data;

        private string dataAsText;

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            this.data = data;
        }

        /// <summary>
        /// The body decoded as UTF-8, decoded once on first read.
        /// </summary>
        public string DataAsText
        {
            get
            {
                if (dataAsText == null && data != null)
                {
                    dataAsText = Encoding.UTF8.GetString(data);
                }
                return dataAsText;
            }
        }
    }
}
