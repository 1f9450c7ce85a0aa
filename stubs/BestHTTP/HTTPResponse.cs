// Replacement of the BestHTTP library over System.Net.Http.HttpClient: the server's answer to one request.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; private set; }

        public byte[] Data { get; private set; }

        private string dataAsText;

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        /// <summary>
        /// The body decoded as UTF-8, decoded once on first read.
        /// </summary>
        public string DataAsText
        {
            get
            {
                if (dataAsText == null && Data != null)
                {
                    dataAsText = Encoding.UTF8.GetString(Data);
                }
                return dataAsText;
            }
        }
    }
}
