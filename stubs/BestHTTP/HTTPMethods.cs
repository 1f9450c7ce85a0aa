// Replacement of the BestHTTP library over System.Net.Http.HttpClient: the request methods the game uses.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Post
    }
}
