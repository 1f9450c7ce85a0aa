using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tests.Game
{
    /// <summary>
    /// Objects a test puts in the scene (as a scene or prefab would hold them), destroyed after the
    /// test, when the screen gets its first size back.
    /// </summary>
    public abstract class TechScene : IDisposable
    {
        private readonly List<Object> _made = new List<Object>();

        protected GameObject Make(string name, GameObject parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            else _made.Add(go);
            return go;
        }

        /// <summary>A component with its serialized fields set before its Awake, as a scene loads it.</summary>
        protected T Scripted<T>(GameObject go, Action<T> fields) where T : Component
        {
            bool active = go.activeSelf;
            go.SetActive(false);
            T c = go.AddComponent<T>();
            fields(c);
            go.SetActive(active);
            return c;
        }

        protected GameObject Prefab(string name)
        {
            var go = SceneBuild.Prefab("Tests/" + name);
            _made.Add(go);
            return go;
        }

        protected static void Step(int frames = 1, float dt = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Host.Step(dt);
        }

        public virtual void Dispose()
        {
            foreach (Object o in _made)
            {
                if (o != null) Object.Destroy(o);
            }
            Host.SetScreenSize(1024, 768);
            Host.Step();
        }
    }

    /// <summary>
    /// One booted game for a test class (an xunit class fixture has one constructor), stepped two
    /// frames more so that the objects the boot made have had their Start.
    /// </summary>
    public sealed class BootedGame : IDisposable
    {
        public readonly GameBoot Boot = new GameBoot();

        public BootedGame()
        {
            GameBoot.Step(2);
        }

        public void Dispose()
        {
            Boot.Dispose();
        }
    }
}
