/*
 * Tests of the debug tools run on TechScene, so every root object they make is destroyed after
 * each test. The debug menu test builds two submenus whose entries read and write local variables
 * through setter and getter closures, then presses IMGUI buttons by their labels and steps a frame
 * after each so the menu draws and applies the change. The other tests call DebugCommandExecutor
 * with command strings, look up pose decorators by clip and prefab name, and check that an
 * InGameConsole removes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>The debug tools: the debug menu, the command executor, pose decorators, the console.</summary>
    public class TechDebugTests : TechScene
    {
        [Fact]
        public void DebugMenuDrawsItsEntriesAndAppliesWhatIsPressed()
        {
            // Scripted sets the serialized fields before Awake, so the menu starts visible with no
            // platform settings and registers itself as the menu GetDebugMenu returns.
            var menu = Scripted<GUIDebugMenu>(Make("Menu"), m => { m.PlatformSettingsList = new List<GUIDebugMenuDisplaySettings>(); m.InitiallyVisible = true; });
            Assert.Same(menu, GUIDebugMenu.GetDebugMenu());
            var root = menu.GetRootMenu();
            var tools = new GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition.CreateForSubmenu("Tools", menu, root));
            menu.AddMenu(root, tools);
            bool flag = false;
            LogType level = LogType.Log;
            Color tint = Color.red;
            // Each entry gets a setter that receives the boxed new value and a getter that returns
            // the current one, so the menu itself holds no copy of the flag.
            var flagItem = GUIDebugMenuItemDefinition.CreateForObject("Flag", menu, tools, v => flag = (bool)v, e => flag);
            // The false..true range lets the bool entry toggle between its two values.
            flagItem.minimumValue = false;
            flagItem.maximumValue = true;
            tools.AddEntry(new GUIDebugMenuEntryValueType<bool>(flagItem));
            tools.AddEntry(new GUIDebugMenuEntryValueType<LogType>(GUIDebugMenuItemDefinition.CreateForObject("Level", menu, tools, v => level = (LogType)v, e => level)));
            tools.AddEntry(GUIDebugMenuEntryColor.Create("Tint", menu, tools, v => tint = (Color)v, e => tint));
            var numbers = new GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition.CreateForSubmenu("Numbers", menu, root));
            menu.AddMenu(root, numbers);
            float speed = 2f;
            var speedItem = GUIDebugMenuItemDefinition.CreateForObject("Speed", menu, numbers, v => speed = (float)v, e => speed);
            speedItem.minimumValue = 0f;
            speedItem.maximumValue = 10f;
            numbers.AddEntry(new GUIDebugMenuEntryValueType<float>(speedItem));

            Host.PressGUIButton("Debug");
            Step();
            Assert.True(menu.GetExpanded());
            Host.PressGUIButton("+ Tools");
            Step();
            Assert.Same(tools, menu.GetActiveSubmenu());
            // A value entry's label is its name, a newline and the value in capitals, so the
            // flag's button reads Flag and FALSE until pressed.
            Host.PressGUIButton("Flag" + Environment.NewLine + "FALSE");
            Step();
            Assert.True(flag);
            Host.PressGUIButton("Log");
            Step();
            // Pressing the entry moves the LogType to its next value: Log is 3 and Exception is 4
            // in Unity's enum.
            Assert.Equal(LogType.Exception, level);
            Step();
            // A frame with nothing pressed leaves the colour untouched.
            Assert.Equal(Color.red, tint);
            // A drag moves the first slider drawn: the colour's alpha, then the number along its range.
            Host.DragGUISlider(0.5f);
            Step();
            // Only the alpha moves, from 1 to the dragged 0.5, while red, green and blue keep
            // their values.
            Assert.Equal(new Color(1f, 0f, 0f, 0.5f), tint);
            Host.PressGUIButton("- Tools");
            Step();
            // Pressing the open submenu's minus button closes it, leaving none active.
            Assert.Null(menu.GetActiveSubmenu());
            Host.PressGUIButton("+ Numbers");
            Step();
            Host.DragGUISlider(0.25f);
            Step();
            // A drag of 0.25 along the 0..10 range gives 0.25 × 10 = 2.5, replacing the starting
            // 2.
            Assert.Equal(2.5f, speed);
        }

        [Fact]
        public void DebugCommandExecutorRunsStaticMethodsWithOneArgument()
        {
            int code;
            // A command is an optional assembly and a colon, a type-qualified static method, an
            // optional comma and single argument, and a closing semicolon; success returns the
            // result with code 0.
            Assert.Equal(4f, DebugCommandExecutor.Execute("UnityEngine:UnityEngine.Mathf.Sqrt, 16;", out code));
            Assert.Equal(0, code);
            Assert.Equal("English", DebugCommandExecutor.Execute("dortelor.tech.PlatformSettings.GetLanguage;", out code));
            // The argument may follow the comma without a space.
            Assert.Equal("Team_ExhibitionTeam_A", DebugCommandExecutor.Execute("dalnevex.soccer.ExhibitionTeamHelper.BuildExhibitionTeamID,A;", out code));
            // Without the closing semicolon nothing runs: the result is null and the code is -1.
            Assert.Null(DebugCommandExecutor.Execute("dortelor.tech.PlatformSettings.GetLanguage", out code));
            Assert.Equal(-1, code);
            // An unknown method gives the same null result and -1 code.
            Assert.Null(DebugCommandExecutor.Execute("dortelor.tech.PlatformSettings.NoSuchMethod;", out code));
            Assert.Equal(-1, code);
        }

        [Fact]
        public void PoseDecoratorManagerFindsDecoratorsByPoseAndName()
        {
            var hat = Prefab("Hat");
            var pose = new PoseDecoratorManager.PoseDecorator { decoPrefab = hat, attachmentBone = "head_JNT", poses = new[] { new AnimationClip { name = "Celebrate" } } };
            var manager = Scripted<PoseDecoratorManager>(Make("Decorators"), m => m.PoseDecorators = new[] { pose });
            Assert.Same(manager, PoseDecoratorManager.instance);
            // Decorators are matched by the names of their pose clips, so only the decorator
            // listing Celebrate is found, and Idle finds none.
            Assert.Same(pose, Assert.Single(manager.getDecoratorsForPose("Celebrate")));
            Assert.Empty(manager.getDecoratorsForPose("Idle"));
            // Lookup by decoration name matches the prefab loaded as Hat; an unknown name returns
            // null.
            Assert.Equal("head_JNT", manager.getDecoratorForDecoName("Hat").attachmentBone);
            Assert.Null(manager.getDecoratorForDecoName("Cap"));
        }

        [Fact]
        public void InGameConsoleRemovesItselfAndTheLogHandlerOnWake()
        {
            var seen = new List<string>();
#pragma warning disable CS0618
            // The legacy log callback is obsolete, so its warning is silenced only around this
            // call.
            Application.RegisterLogCallback((c, s, t) => seen.Add(c));
#pragma warning restore CS0618
            var console = Make("Console").AddComponent<InGameConsole>();
            Step();
            // Unity's == treats a destroyed object as null, so this checks that the console
            // destroyed itself after a frame.
            Assert.True(console == null);
            Debug.Log("after the console");
            // The callback registered before the console no longer receives logs, so the console
            // took the log handler away with it.
            Assert.Empty(seen);
        }
    }
}
