/*
 * Tests of the tech utilities on TechScene, which destroys their root objects after each test and
 * puts the screen back to 1024×768. The object pool is followed through creation, growth up to
 * maxSize, recycling and clearing; the object cache through reference counts and
 * least-recently-used eviction with a destroy callback. TextureManager is rebuilt from scratch to
 * check its pooled textures, the mesh and texture serializers are round-tripped through byte
 * buffers sized by their own calculators, and the key chain, platform settings and boot are
 * checked against files, PlayerPrefs and screen size.
 */
using System.Collections.Generic;
using System.IO;
using dortelor.tech;
using dortelor.tech.ObjectPool;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>The tech utilities: pools, caches, textures, serializers, key chain, platform settings.</summary>
    public class TechTests : TechScene
    {
        [Fact]
        public void ObjectPoolCreatesSpawnsGrowsRecyclesAndClears()
        {
            var prefab = Prefab("Item").AddComponent<RotationBehaviour>();
            int spawned = 0, recycled = 0;
            // The pool starts with requestedPoolSize 2 idle items and may hold up to maxSize 4;
            // the callbacks count each spawn and recycle.
            ObjectPool.CreatePool(prefab, new ObjectPool.LifetimeRules
            {
                requestedPoolSize = 2, maxSize = 4, spawnAsActive = true,
                prefabOnSpawn = c => spawned++, prefabOnRecycle = c => recycled++
            });
            // Count reports idle items, two right after creation.
            Assert.Equal(2, ObjectPool.Count(prefab));

            var a = prefab.Spawn();
            prefab.Spawn();
            var c3 = prefab.Spawn();                  // empty: grows by one
            Assert.Equal("Item(PoolItem3)", c3.name);
            Assert.True(a.gameObject.activeSelf);
            // FillPool returns true when it added items, here growing from three to the maximum of
            // four.
            Assert.True(ObjectPool.FillPool(prefab));  // grows to maxSize 4 and says so
            Assert.NotNull(prefab.Spawn());
            Assert.Null(prefab.Spawn());              // at maxSize
            // Four spawns succeeded, a, the second, c3 and the one after filling; the null spawn
            // at the limit is not counted.
            Assert.Equal(4, spawned);

            a.Recycle();
            Assert.False(a.gameObject.activeSelf);
            // All four items were out, so recycling a leaves exactly one idle.
            Assert.Equal(1, ObjectPool.Count(prefab));
            ObjectPool.RecycleAll(prefab);
            Assert.Equal(4, ObjectPool.Count(prefab));
            // RecycleAll returns the other three, so the four idle items were recycled one plus
            // three times.
            Assert.Equal(4, recycled);

            // Below maxSize, a pool whose idle items were all destroyed grows instead of running out.
            var other = Prefab("Other").AddComponent<RotationBehaviour>();
            ObjectPool.CreatePool(other, new ObjectPool.LifetimeRules { requestedPoolSize = 1, maxSize = 2 });
            var idle = other.Spawn();
            idle.Recycle();
            // The destroy is deferred, so a step follows before the pool is asked again.
            Object.Destroy(idle.gameObject);
            Step();
            // The pool's only idle item is gone but it is still below maxSize 2, so Spawn makes a
            // new item.
            Assert.NotNull(other.Spawn());

            ObjectPool.Clear();
            Step();
            Assert.False(ObjectPool.Exists(prefab));
            // Clear destroys the pooled objects after the step, so a compares equal to null
            // through Unity's ==.
            Assert.True(a == null);
        }

        [Fact]
        public void ObjectCacheCountsReferencesAndEvictsTheLeastRecentlyUsed()
        {
            var destroyed = new List<string>();
            // The cache holds at most two entries and calls the callback with each texture it
            // destroys.
            var cache = new ObjectCache<string, Texture2D>(2, t => destroyed.Add(t.name));
            cache.AddWithRef("a", new Texture2D(2, 2) { name = "a" });
            Assert.Equal("a", cache.Get("a").name);   // two references
            cache.Remove("a");
            cache.ForceRemove("a");                   // last reference: destroyed
            Assert.Equal(new[] { "a" }, destroyed);
            Assert.Null(cache.Get("a"));

            cache.Add("b", new Texture2D(2, 2) { name = "b" });
            cache.Add("c", new Texture2D(2, 2) { name = "c" });
            // The Get makes b more recently used than c; the Remove that follows does not take b
            // out of the cache.
            cache.Get("b");
            cache.Remove("b");
            cache.Add("d", new Texture2D(2, 2) { name = "d" });   // c is the least recently used
            // Adding d over the capacity of 2 evicts c, the least recently used, and destroys it.
            Assert.Equal(new[] { "a", "c" }, destroyed);
            // The predicate gets each key and object; it matches b, which is removed and
            // destroyed.
            Assert.True(cache.FindAndRemoveObject("b", (name, t) => t.name == (string)name));
            Assert.Equal(new[] { "a", "c", "b" }, destroyed);
        }

        [Fact]
        public void TextureManagerPoolsRenderTexturesAndMakesTextures()
        {
            // The singleton is cleared by reflection so Create builds a new TextureManager with
            // these parameters.
            typeof(TextureManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Host.SetScreenSize(1024, 768);
            // A scale of 1 keeps the screen at 1024×768 for the sizes below.
            PlatformSettings.SetDefaultScreenDim(1f, null);
            var dims = new[] { new TextureManager.TextureDim(64, 32), new TextureManager.TextureDim(128, 64), new TextureManager.TextureDim(256, 128) };
            TextureManager.Create(new TextureManager.InitParams(dims, 24, 3));
            TextureManager tm = TextureManager.Instance;
            Assert.Equal(24, tm.GetInitParams().GetDepthBufferPrecision());
            Assert.Equal(4, tm.GetInitParams().GetAntiAliasing());

            var rt = tm.GetTexture<RenderTexture>(TextureManager.TextureSize.Small);
            // At this screen size Small yields a 128-wide texture, the second of the three dims.
            Assert.Equal(128, rt.width);
            Assert.Equal(24, rt.depth);
            // A second Small render texture cannot be had until the first is released, and the
            // released one is handed out again.
            Assert.Null(tm.GetTexture<RenderTexture>(TextureManager.TextureSize.Small));
            Assert.True(tm.ReleaseTexture(rt));
            Assert.Same(rt, tm.GetTexture<RenderTexture>(TextureManager.TextureSize.Small));

            var tex = tm.GetTexture<Texture2D>(TextureManager.TextureSize.Large);
            Assert.Equal(256, tex.width);
            // The manager maps a texture it handed out back to its size.
            Assert.Equal(TextureManager.TextureSize.Large, tm.GetTextureSize(tex));
            int free, capacity;
            tm.GetUsageAndCapacity(TextureManager.TextureType.TwoDimensional, TextureManager.TextureSize.Large, out free, out capacity);
            Assert.Equal(3, free);
            Assert.True(tm.ReleaseTexture(tex));
            // A texture already released cannot be released a second time, so the call returns
            // false.
            Assert.False(tm.ReleaseTexture(tex));
        }

        [Fact]
        public void MeshSerializerRoundTripsAMesh()
        {
            var mesh = new MeshSerializer.LightweightMesh
            {
                vertices = new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 1), new Vector3(0, 4, -1) },
                normals = new[] { Vector3.up, Vector3.forward, Vector3.left },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1) },
                triangles = new[] { 0, 1, 2 }
            };
            // The buffer is sized exactly by CalculateSizeInBytes with the same flag passed to
            // WriteMesh.
            var bytes = new byte[MeshSerializer.CalculateSizeInBytes(mesh, false)];
            MeshSerializer.WriteMesh(mesh, bytes, false);

            BinaryRW buf;
            ushort verts, tris, poses;
            MeshSerializer.Format format;
            // ReadHeader returns a reader positioned after the header plus the counts and a format
            // whose flags show normals and UVs were written.
            Assert.True(MeshSerializer.ReadHeader(bytes, out buf, out verts, out tris, out poses, out format));
            Assert.Equal(MeshSerializer.Format.Default | MeshSerializer.Format.Normals | MeshSerializer.Format.UVs, format);
            var read = new MeshSerializer.LightweightMesh
            {
                vertices = new Vector3[verts], normals = new Vector3[verts], uv = new Vector2[verts], triangles = new int[tris * 3]
            };
            Assert.True(MeshSerializer.ReadMesh(buf, format, read));
            // The reader ends exactly at the buffer's end, so the size calculation and the writer
            // agree.
            Assert.Equal(bytes.Length, buf.Position);
            for (int i = 0; i < 3; i++)
            {
                // Values are compared within small tolerances, looser for normals, while the
                // triangle indices must match exactly.
                Assert.True(Vector3.Distance(mesh.vertices[i], read.vertices[i]) < 0.001f);
                Assert.True(Vector3.Distance(mesh.normals[i], read.normals[i]) < 0.01f);
                Assert.True(Vector2.Distance(mesh.uv[i], read.uv[i]) < 0.001f);
            }
            Assert.Equal(mesh.triangles, read.triangles);
        }

        [Fact]
        public void TextureSerializerRoundTripsPixels()
        {
            var tex = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            tex.SetPixel(3, 1, new Color(1f, 0.5f, 0f, 1f));
            var bytes = new byte[TextureSerializer.CalculateSizeInBytes(tex)];
            TextureSerializer.WriteTexture(tex, bytes);

            var copy = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            // The texture read is named ReadMesh; it returns true when the target's size fits the
            // data.
            Assert.True(TextureSerializer.ReadMesh(bytes, copy));
            Assert.Equal(tex.GetPixels32(0), copy.GetPixels32(0));
            // A 2×2 target cannot hold the 4×2 data, so the read returns false.
            Assert.False(TextureSerializer.ReadMesh(bytes, new Texture2D(2, 2, TextureFormat.RGBA32, false)));
        }

        [Fact]
        public void KeyChainKeepsValuesInSkySav()
        {
            var keyChain = tech.KeyChain.Instance;
            // The key chain is deleted first so the test starts from an empty store.
            keyChain.DeleteKeyChain();
            keyChain.AddString("install", "abc");
            keyChain.AddJSON("team", new JObject { ["id"] = "T1" });
            // The save file resolves to sky.sav under persistentDataPath and holds a JSON object,
            // which the next line parses directly.
            Assert.Equal(Path.Combine(Application.persistentDataPath, "sky.sav"), Path.GetFullPath(tech.KeyChainConstants.SKY_SAV_FILENAME));
            Assert.Equal("abc", (string)JObject.Parse(File.ReadAllText(tech.KeyChainConstants.SKY_SAV_FILENAME))["install"]);
            Assert.Equal("T1", (string)keyChain.FindJSON("team")["id"]);
            keyChain.RemoveItem("install");
            Assert.Null(keyChain.FindString("install"));
            // Removing a key that is already gone does not throw and leaves the other entries as
            // they were.
            keyChain.RemoveItem("install");
            Assert.Equal("T1", (string)keyChain.FindJSON("team")["id"]);
        }

        [Fact]
        public void PlatformSettingsScaleTheScreenAndReadTheDevice()
        {
            Host.SetScreenSize(2560, 1600);
            // The saved width is deleted so the scale, not a stored size, decides the screen.
            PlayerPrefs.DeleteKey(PlatformSettings.DEFAULT_SCREEN_WIDTH_PREF_KEY);
            bool warned = false;
            // A scale of 0.5 on 2560×1600 gives 1280×800, and the warning callback is invoked.
            PlatformSettings.SetDefaultScreenDim(0.5f, () => warned = true);
            Assert.True(warned);
            Assert.Equal(1280, Screen.width);
            Assert.Equal(800, Screen.height);
            // 1280 wide counts as SD quality.
            Assert.Equal(PlatformSettings.DisplayQuality.SD, PlatformSettings.GetDisplayQuality());
            PlatformSettings.SetDefaultScreenDim(1f, null);       // the current size is kept
            Assert.Equal(1280, Screen.width);

            PlayerPrefs.SetInt(PlatformSettings.DEFAULT_SCREEN_WIDTH_PREF_KEY, 2048);
            PlayerPrefs.SetInt(PlatformSettings.DEFAULT_SCREEN_HEIGHT_PREF_KEY, 1536);
            PlatformSettings.SetDefaultScreenDim(0.5f, null);     // saved sizes win over the scale
            Assert.Equal(2048, Screen.width);
            // The saved 2048 width counts as HD quality.
            Assert.Equal(PlatformSettings.DisplayQuality.HD, PlatformSettings.GetDisplayQuality());
            PlayerPrefs.DeleteKey(PlatformSettings.DEFAULT_SCREEN_WIDTH_PREF_KEY);
            PlayerPrefs.DeleteKey(PlatformSettings.DEFAULT_SCREEN_HEIGHT_PREF_KEY);

            Assert.Equal("English", PlatformSettings.GetLanguage());
            Assert.False(PlatformSettings.GetProxySettings().enabled);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, PlatformSettings.DeviceIDs["android_uid"]);
            // The screen and default size are put back so later tests start from 1024×768.
            Host.SetScreenSize(1024, 768);
            PlatformSettings.SetDefaultScreenDim(1f, null);
        }

        [Fact]
        public void TheBootSetsTheFrameRateAndScalesTheScreenHidingTheCameraForAFrame()
        {
            Host.SetScreenSize(2000, 1080);
            using (new GameBoot(true, false))
            {
                var camera = GameObject.Find("Root_Boot").transform.Find("Camera").gameObject;
                // The boot halves 2000×1080 to 1000×540 while GetNativeWidth still reports the
                // original 2000.
                Assert.Equal(1000, Screen.width);
                Assert.Equal(540, Screen.height);
                Assert.Equal(2000, PlatformSettings.GetNativeWidth());
                Assert.Equal(30, Application.targetFrameRate);
                // A fixed timestep of 0.02 seconds means 50 physics steps per second, alongside a
                // target of 30 rendered frames.
                Assert.Equal(0.02f, Time.fixedDeltaTime);
                // The boot camera is hidden while the screen is rescaled and is active again after
                // two stepped frames.
                Assert.False(camera.activeSelf);
                Step(2);
                Assert.True(camera.activeSelf);
            }
        }
    }
}
