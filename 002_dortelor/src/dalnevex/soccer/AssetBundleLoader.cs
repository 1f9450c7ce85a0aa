/*
 * Holds at most one Unity AssetBundle and reports results through callbacks rather than return
 * values. LoadBundleAsync downloads the bundle or reads it from the cache in a coroutine,
 * LoadAssetAsync then pulls named assets from it, and UnloadBundle releases it. The single bundle
 * field is the state all three share, so asset loads only work after the bundle callback has
 * reported a null error.
 */
using System.Collections;
using UnityEngine;

namespace dalnevex.soccer
{
    public class AssetBundleLoader
    {
        /// <summary>
        /// Stays null until a download succeeds, and becomes null again after UnloadBundle.
        /// </summary>
        AssetBundle mAssetBundle = null;

        public delegate void LoadBundleCallback(string error);

        public delegate void LoadAssetCallback(UnityEngine.Object asset);

        public AssetBundleLoader()
        {
        }

        public void LoadBundleAsync(string url, int version, uint crc, LoadBundleCallback callback)
        {
            if (null == mAssetBundle)
            {
                CoroutineManager.StartCoroutine(_LoadAssetBundleAsync(url, version, crc, callback));
            }
            else
            {
                // When a bundle is already held, the callback fires at once with a null error, and
                // the given url, version and crc are ignored.
                callback(null);
            }
        }

        public void LoadAssetAsync(string name, System.Type type, LoadAssetCallback callback)
        {
            if (null != mAssetBundle)
            {
                CoroutineManager.StartCoroutine(_LoadAssetAsync(name, type, callback));
            }
            else
            {
                // Without a loaded bundle, the callback gets null, the same value a missing asset
                // would give.
                callback(null);
            }
        }

        public void UnloadBundle(bool unloadAllLoadedObjects = false)
        {
            if (null != mAssetBundle)
            {
                mAssetBundle.Unload(unloadAllLoadedObjects);
                // Clearing the field lets a later LoadBundleAsync fetch the bundle again.
                mAssetBundle = null;
            }
        }

        IEnumerator _LoadAssetBundleAsync(string url, int version, uint crc, LoadBundleCallback callback)
        {
            // Wait for the Caching system to be ready
            while (!Caching.ready)
            {
                yield return null;
            }

            string error;

            // Load the AssetBundle file from Cache if it exists with the same version or download and store it in the cache
            using (WWW www = WWW.LoadFromCacheOrDownload(url, version, crc))
            {
                // Wait for the download to complete
                yield return www;

                error = www.error;

                if (error != null)
                {
                    Debug.Log("WWW download had an error:" + error);
                }
                else
                {
                    mAssetBundle = www.assetBundle;
                }
            }

            // A null error here means mAssetBundle was set inside the using block before the
            // request was disposed.
            callback(error);
        }

        IEnumerator _LoadAssetAsync(string name, System.Type type, LoadAssetCallback callback)
        {
            AssetBundleRequest request = mAssetBundle.LoadAsync(name, type);
            yield return request;

            callback(request.asset);
        }
    }
}
