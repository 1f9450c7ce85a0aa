/*
 * Tests of asset loading and the console's Jira panel share one booted game through the BootedGame
 * class fixture. Each test instance loads the Tests/Badge prefab in its constructor and destroys
 * it in Dispose, stepping a frame so Unity's deferred Destroy runs before the next test.
 * DynamicAssetLoader is checked against screen changes, AssetBundleLoader against a bundle whose
 * asset must be the same object as that prefab, and the Jira panel is drawn through GuiDriver so
 * IMGUI buttons can be pressed.
 */
using System;
using System.Reflection;
using dalnevex.soccer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Game
{
    /// <summary>Assets loaded with the screens and from bundles, and the console's Jira panel, in the booted game.</summary>
    public class TechAssetsTests : IClassFixture<BootedGame>, IDisposable
    {
        private readonly GameBoot _boot;
        /// <summary>
        /// Kept so the asset loaded from the bundle can be compared by identity with this prefab.
        /// </summary>
        private readonly GameObject _badge;

        public TechAssetsTests(BootedGame booted)
        {
            _boot = booted.Boot;
            _badge = SceneBuild.Prefab("Tests/Badge");
        }

        public void Dispose()
        {
            Object.Destroy(_badge);
            // Object.Destroy only takes effect at the end of a frame, so one step makes the badge
            // gone before the next test runs.
            GameBoot.Step();
        }

        [Fact]
        public void DynamicAssetLoaderLoadsWithItsScreenAndReleasesWhenItLeaves()
        {
            var sandbox = new GameObject("Root_Sandbox");
            sandbox.AddComponent<UIScreen>();
            var holder = SceneBuild.Child(sandbox, "Badges");
            // The holder is deactivated before the loader is added so assetPaths is set before its
            // Awake; reactivating it then runs Awake with the path in place.
            holder.SetActive(false);
            SceneBuild.Set(holder.AddComponent<DynamicAssetLoader>(), "assetPaths", new[] { "Tests/Badge" });
            holder.SetActive(true);
            var other = new GameObject("Root_PlayerInfo");
            other.AddComponent<UIScreen>();
            var screens = (ScreenManager)ScreenManager.Instance;
            bool bound = false;
            // BindLoadedScreens runs as a coroutine and only signals through the callback, so the
            // test steps frames until the flag flips.
            screens.StartCoroutine(screens.BindLoadedScreens(() => bound = true));
            Assert.True(GameBoot.StepUntil(() => bound));
            // Binding alone does not instantiate the badge; it appears only once its screen is
            // shown.
            Assert.Null(holder.transform.Find("Badge"));

            screens.ShowScreen(Scenes.Sandbox);
            Assert.True(GameBoot.StepUntil(() => !screens.IsInTransition));
            Assert.NotNull(holder.transform.Find("Badge"));

            screens.ShowScreen(Scenes.PlayerInfo);
            Assert.True(GameBoot.StepUntil(() => !screens.IsInTransition));
            // One extra frame is stepped after the transition before the badge is checked as
            // released.
            GameBoot.Step();
            Assert.Null(holder.transform.Find("Badge"));
            Object.Destroy(sandbox);
            Object.Destroy(other);
        }

        [Fact]
        public void AssetBundleLoaderLoadsABundleAndItsAssets()
        {
            var loader = new AssetBundleLoader();
            // A sentinel other than null is needed because the callback passes null on success.
            string error = "pending";
            loader.LoadBundleAsync("file:///bundles/badges", 1, 0, e => error = e);
            Assert.True(GameBoot.StepUntil(() => error != "pending"));
            Assert.Null(error);
            Object asset = null;
            loader.LoadAssetAsync("Tests/Badge", typeof(GameObject), a => asset = a);
            Assert.True(GameBoot.StepUntil(() => asset != null));
            Assert.Same(_badge, asset);
            loader.UnloadBundle();
            loader.LoadAssetAsync("Tests/Badge", typeof(GameObject), a => asset = a);
            // asset still held the badge from the earlier load, so Null here shows the callback
            // ran at once with null after the bundle was unloaded.
            Assert.Null(asset);
        }

        /// <summary>
        /// OnGUI calls Draw every GUI event, so tests can run a tab's IMGUI drawing and press its
        /// buttons; Draw must be set before the first frame or the call throws.
        /// </summary>
        private sealed class GuiDriver : MonoBehaviour
        {
            public Action Draw;
            private void OnGUI() { Draw(); }
        }

        [Fact]
        public void JiraPanelPostsOnlyWhereTheTuningPointsIt()
        {
            var console = new GameObject("Console").AddComponent<InGameConsole>();
            var tab = new ConsoleVisualsTab(console, 10, 25);
            // The panel is private, so its response field is read by reflection; an empty string
            // means no request was made.
            var jira = typeof(ConsoleVisualsTab).GetField("jiraInterface", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab);
            Func<string> response = () => (string)jira.GetType().GetField("response", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(jira);
            var gui = new GameObject("ConsoleGUI").AddComponent<GuiDriver>();
            gui.Draw = tab.DrawTab;
            Host.PressGUIButton("Post Issue to Jira");
            GameBoot.Step(10);
            Assert.Equal(string.Empty, response());      // no Jira login in the shipped tuning: no panel

            var display = _boot.Game.tuning.clientdisplay;
            display.JiraLoginName = "qa";
            // The URL points at the local server so a post has somewhere to go.
            display.JiraUrl = SkyConfig.skyHost.TrimEnd('/') + "/jira/issue/";
            Host.PressGUIButton("Post Issue to Jira");
            Assert.True(GameBoot.StepUntil(() => response() != string.Empty));
            Assert.StartsWith("40", response());           // the local server knows no Jira
            // Both fields are reset because the tuning belongs to the booted game shared by every
            // test in this class.
            display.JiraLoginName = display.JiraUrl = null;
            Object.Destroy(gui.gameObject);
        }
    }
}
