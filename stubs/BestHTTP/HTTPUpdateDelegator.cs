// Replacement of the BestHTTP library over System.Net.Http.HttpClient: the library's own updater object, which
// delivers the finished requests' callbacks once a frame on the main thread.
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Made on the first Send (and again if it was destroyed), on an object kept across level loads; the game never
    /// calls HTTPManager.OnUpdate itself.
    /// </summary>
    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        private static HTTPUpdateDelegator instance;

        internal static void CheckInstance()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
