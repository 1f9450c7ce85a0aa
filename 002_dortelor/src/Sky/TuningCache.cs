/*
 * Manages the on-disk tuning cache under the persistent data path and the tuning signature sent
 * with each Sky request. The singleton Instance sets the cache path and restores the signature
 * from PlayerPrefs. PopulateLocalTuningCache unpacks the bundled tuning asset into per-section
 * JSON files when the cache is missing or its stored sha1 differs from the bundled one.
 * PreloadCachedTuningFromDisk then creates the tuning data object and reads the sections file, and
 * LoadCachedTuningFromDisk loads the section files into it. WriteTuningDocs saves downloaded
 * documents on a background thread, and ClearCache deletes the folder.
 */
using UnityEngine;
using System;

using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SportsData;
using dortelor.tech;

namespace Sky
{
    public class TuningCache
    {
        /// <summary>
        /// Section info that is passed to tuning data loads and saved as __sections.json.
        /// PreloadCachedTuningFromDisk replaces it with the saved copy.
        /// </summary>
        public TuningDBDocInfo tuningDBDocInfo = new TuningDBDocInfo();

        #region private fields

        private static TuningCache _instance = null;

        private static readonly string signatureKey = "SkyTuningSignature";
        private static readonly string cacheFilename = "SkyTuningCache";

        private static readonly string tuningKey = String.Empty;

        private static readonly string sectionsFilename = "__sections.json";

        private string tuningCacheBasePath;

        private ITuningData _tuningData = null;

        #endregion

        #region static fields

        /// <summary>
        /// Resources path of the bundled sha1 and tuning_cache text assets.
        /// </summary>
        public static readonly string LocalTuningCacheFilePath = "dortelor/tuning/" + cacheFilename + "/";
        /// <summary>
        /// Cleared only by ClearCache and never set back, so after a clear CacheTuningExists stays
        /// false for the rest of the process.
        /// </summary>
        private static bool tuningExists = true;

        #endregion

        public static TuningCache Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TuningCache();
                    // Init first, so the saved signature is found in the existing cache.
                    _instance.Init();
                    _instance.LoadSavedTuningSignature();
                }

                return _instance;
            }

            private set { }
        }

        /// <summary>
        /// Must run before anything that uses tuningCachePath; Instance calls it on creation.
        /// </summary>
        public void Init()
        {
            tuningCacheBasePath = Application.persistentDataPath + "/" + cacheFilename + "/";
        }

        #region Properties

        public TuningSignature tuningSignature { get; private set; }

        private string tuningCachePath
        {
            get { return tuningCacheBasePath; }
        }

        public ITuningData tuningData
        {
            get
            {
                return _tuningData;
            }
            private set
            {
                _tuningData = value;
            }
        }

        #endregion

        /// <summary>
        /// Both overloads set the in-memory signature and store its JSON in PlayerPrefs for
        /// LoadSavedTuningSignature. This overload serializes the object; the JObject overload
        /// stores the JObject text as given.
        /// </summary>
        public void UpdateTuningSignature(TuningSignature signature)
        {
            tuningSignature = signature;
            PlayerPrefs.SetString(signatureKey, JsonConvert.SerializeObject(signature));
        }

        public void UpdateTuningSignature(JObject signature)
        {
            tuningSignature = TuningSignature.Create(signature);
            PlayerPrefs.SetString(signatureKey, signature.ToString());
        }

        #region loading and saving

        /// <summary>
        /// When the cache folder exists but no signature was saved, tuningSignature stays null.
        /// When the folder is missing, it becomes an empty TuningSignature.
        /// </summary>
        private void LoadSavedTuningSignature()
        {
            if (CacheTuningExists())
            {
                string json = PlayerPrefs.GetString(signatureKey);
                if (json != String.Empty)
                {
                    tuningSignature = JsonConvert.DeserializeObject<TuningSignature>(json);
                }
            }
            else
            {
                tuningSignature = new TuningSignature();
            }
        }

        /// <summary>
        /// The disk writes run on a background thread, and callback is then queued back to the main
        /// thread.
        /// </summary>
        private void AsyncSaveCacheToDisk(JObject getTuningResults, TuningDBDocInfo tuningDBDocInfo, Action callback)
        {
            Loom.RunAsync(() => {

                SaveCacheToDisk(getTuningResults, tuningDBDocInfo);

                Loom.QueueOnMainThread(() =>
                {
                    callback();
                });
            });
        }

        /// <summary>
        /// getTuningResults must contain a "docs" object; each of its properties is written to a
        /// file named after its key.
        /// </summary>
        private void SaveCacheToDisk(JObject getTuningResults, TuningDBDocInfo tuningDBDocInfo)
        {
            var path = tuningCachePath;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            JsonSerializer serializer = JsonSerializer.Create(SerializerSettings.WriterSettings);
            JObject docsObj = (JObject)getTuningResults["docs"];

            foreach (var doc in docsObj)
            {
                using (StreamWriter sw = new StreamWriter(path + "/" + doc.Key + ".json"))
                using (JsonTextWriter writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, doc.Value);
                }
            }

            // tuningData is assigned only in PreloadCachedTuningFromDisk, so that must run first.
            // The sections file is rewritten only when LoadDocs returns true.
            if (tuningData.LoadDocs(docsObj, tuningDBDocInfo))
            {
                var sectionsTuningPath = tuningCachePath + sectionsFilename;
                File.WriteAllText(sectionsTuningPath, JsonConvert.SerializeObject(tuningDBDocInfo));
            }
        }

        /// <summary>
        /// Returns true when the sha1.txt copy in the cache folder matches the bundled sha1 asset.
        /// Otherwise it writes the bundled bytes there and returns false, which requires the cache
        /// folder to exist.
        /// </summary>
        public bool UpdateLocalTuningCacheHashToken()
        {
            var replacedExisting = false;
            var sha1TokenResourceFilename = LocalTuningCacheFilePath + "sha1";
            var copyLocation = tuningCacheBasePath + "sha1.txt";
            var sha1TextAsset = UnityEngine.Object.Instantiate(Resources.Load<TextAsset>(sha1TokenResourceFilename)) as TextAsset;

            if (File.Exists(copyLocation))
            {
                var localSha1 = File.ReadAllText(copyLocation);
                replacedExisting = sha1TextAsset.text == localSha1;
            }

            if (!replacedExisting)
            {
                File.WriteAllBytes(copyLocation, sha1TextAsset.bytes);
            }

            UnityEngine.Object.Destroy(sha1TextAsset);

            return replacedExisting;
        }

        public void PopulateLocalTuningCache()
        {
            // When the cache folder is missing, short-circuiting skips the sha1 check and the
            // bundle is unpacked. Otherwise the bundle is unpacked only when the stored sha1 does
            // not match. A missing tuning_cache asset leaves the created folder empty.
            if (!CacheTuningExists() || !UpdateLocalTuningCacheHashToken())
            {
                var path = tuningCachePath;

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                var localTuningTextAsset = Resources.Load<TextAsset>(LocalTuningCacheFilePath + "tuning_cache");
                if (localTuningTextAsset != null)
                {
                    var clonedTuningTextAsset = UnityEngine.Object.Instantiate(localTuningTextAsset) as TextAsset;

                    var bytes = clonedTuningTextAsset.bytes;
                    // TuningCacheLoader opens each file with Create, so a section file left from an
                    // earlier unpack, for example when the sha1 changed, is overwritten.
                    TuningCacheLoader.Load(bytes, this.tuningCacheBasePath, Debug.Assert);

                    UnityEngine.Object.Destroy(clonedTuningTextAsset);
                }
            }
        }

        public bool CacheTuningExists()
        {
            return tuningExists && Directory.Exists(tuningCachePath);
        }

        public bool PreloadCachedTuningFromDisk()
        {
            // Always replaces tuningData with a new TuningData, even when the method returns false
            // because the cache is missing.
            tuningData = new SportsData.TuningData();

            if (CacheTuningExists())
            {
                var settings = SkySerializer.ReaderSettings;
                var path = tuningCachePath;
                this.tuningDBDocInfo = null;

                var sectionsTuningPath = path + sectionsFilename;
                if (File.Exists(sectionsTuningPath))
                {
                    this.tuningDBDocInfo = JsonConvert.DeserializeObject<TuningDBDocInfo>(File.ReadAllText(sectionsTuningPath), settings);
                }

                // A missing sections file, or one that deserializes to null, falls back to a new
                // TuningDBDocInfo.
                if (this.tuningDBDocInfo == null)
                {
                    this.tuningDBDocInfo = new TuningDBDocInfo();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Relies on PreloadCachedTuningFromDisk having set tuningData. It returns true whenever
        /// the cache folder exists, even if Load returns false, and rewrites the sections file only
        /// when Load returns true.
        /// </summary>
        public bool LoadCachedTuningFromDisk()
        {
            if (CacheTuningExists())
            {
                if (tuningData.Load(tuningCachePath, this.tuningDBDocInfo))
                {
                    var sectionsTuningPath = tuningCachePath + sectionsFilename;
                    File.WriteAllText(sectionsTuningPath, JsonConvert.SerializeObject(this.tuningDBDocInfo));
                }

                return true;
            }

            return false;
        }

        private void _ClearCache()
        {
            tuningSignature = new TuningSignature();
            ClearCache();
        }

        /// <summary>
        /// Static, so it builds the path itself instead of using the instance field. Clearing
        /// tuningExists first makes CacheTuningExists false even if the delete fails, and any
        /// exception from the delete is discarded.
        /// </summary>
        public static void ClearCache()
        {
            tuningExists = false;
            try
            {
                var path = Application.persistentDataPath + "/" + cacheFilename + "/";

                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception)
            { }
        }

        private static Document __AOT_Hint()
        {
            var d = new Document();
            return d;
        }
        #endregion

        /// <summary>
        /// Saves against the current tuningDBDocInfo instance; LoadDocs receives that instance, and
        /// the sections file is written from it.
        /// </summary>
        public void WriteTuningDocs(JObject getTuningResults, Action callback)
        {
            AsyncSaveCacheToDisk(getTuningResults, tuningDBDocInfo, callback);
        }
    }
}
